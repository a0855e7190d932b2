/*
 * Exercises the Lists client end to end against the local HTTP server that the StandIn collection
 * fixture starts. The tests create, read, update, list, empty, merge and delete lists, and check
 * both the client's own properties and what a later read returns. Most tests write through one
 * client and verify through another built by the Read helper. Several tests call an operation
 * twice on one client and then use Single, which shows that ReturnData is replaced on each call
 * rather than added to. Lists stay on the shared server between tests, so each assertion relies
 * only on ids that its own test created.
 */
using System.Linq;
using Xunit;
using ZenteRio.Lists;
using static ZenteRio.Tests.StandInFixture;
using Status = ZenteRio.ListContacts.ListContacts.StatusValues;

namespace ZenteRio.Tests
{
    /// <summary>
    /// Joining the StandIn collection shares one server instance with TransactionalTests. The
    /// assembly-level setting turns off parallel runs, so both classes touch that server's state
    /// one test at a time.
    /// </summary>
    [Collection("StandIn")]
    public class ListsTests
    {
        /// <summary>
        /// Every client gets the fixture's URL and credentials. A null listId leaves ListId unset,
        /// and ChecksReturnTheirMessageWithoutCalling shows that operations needing an id reject
        /// this before any request.
        /// </summary>
        private static Lists.Lists Client(int? listId = null)
        {
            return new Lists.Lists { URL = Url, Username = User, Password = Pass, ListId = listId };
        }

        /// <summary>
        /// Reads a list through a separate client, so assertions see what the server stored rather
        /// than what the writing client still holds. It indexes ReturnData[0], so it throws if the
        /// list no longer exists.
        /// </summary>
        private static Lists.Lists Read(int listId)
        {
            Lists.Lists reader = Client(listId);
            reader.GetList();
            return reader.ReturnData[0];
        }

        [Fact]
        public void CreateListReturnsTheNewList()
        {
            Lists.Lists list = Client();
            list.ListName = "Newsletter";
            list.ListOwnerEmail = "owner@example.com";
            list.ListCompanyPostalCode = "10115";

            // CreateList returns the raw reply text, which contains an item field, while the
            // parsed list is put in ReturnData.
            string reply = list.CreateList();

            Assert.Contains("\"item\"", reply);
            Assert.Equal("OK", list.TransactionStatus);
            Lists.Lists created = list.ReturnData.Single();
            Assert.True(created.ListId > 0);
            Assert.Equal("Newsletter", created.ListName);
            Assert.Equal("owner@example.com", created.ListOwnerEmail);
            Assert.False(string.IsNullOrEmpty(created.Hash));
            // The postal code is checked through a fresh read rather than the create reply, which
            // proves it was sent and stored.
            Assert.Equal("10115", Read(created.ListId.Value).ListCompanyPostalCode);

            // A second create with the same name succeeds and gets a larger id, so list names need
            // not be unique and new ids grow.
            list.CreateList();
            Assert.True(list.ReturnData.Single().ListId > created.ListId);
        }

        [Fact]
        public void UpdateListChangesItsFields()
        {
            int id = NewList("Before");
            Lists.Lists update = Client(id);
            update.ListName = "After";
            update.ListCompanyState = "Ohio";
            update.ListCompanyCountry = "US";
            update.ListCompanyMobile = "555-0100";
            update.ListCompanyPostalCode = "43004";
            // Both flags are set to YES so they can be told apart on the read from
            // SendUnsubscribeConfirmation, which is left unset and reads back as NO.
            update.ListNotifyOwnerOnEmailSubscribe = Lists.Lists.YesNoValue.YES;
            update.ListAskForEmailUnsubscribeReason = Lists.Lists.YesNoValue.YES;

            update.UpdateList();

            Assert.Equal("After", update.ReturnData.Single().ListName);
            Lists.Lists read = Read(id);
            Assert.Equal("After", read.ListName);
            Assert.Equal("Ohio", read.ListCompanyState);
            Assert.Equal("US", read.ListCompanyCountry);
            Assert.Equal("555-0100", read.ListCompanyMobile);
            Assert.Equal("43004", read.ListCompanyPostalCode);
            Assert.Equal(Lists.Lists.YesNoValue.YES, read.ListNotifyOwnerOnEmailSubscribe);
            Assert.Equal(Lists.Lists.YesNoValue.YES, read.ListAskForEmailUnsubscribeReason);
            Assert.Equal(Lists.Lists.YesNoValue.NO, read.SendUnsubscribeConfirmation);

            // Reusing the client for a second update checks that it still targets the same ListId.
            // It also checks that ReturnData was replaced, because Single would throw on two
            // items.
            update.ListName = "Again";
            update.UpdateList();
            Assert.Equal("Again", update.ReturnData.Single().ListName);
        }

        [Fact]
        public void GetListReadsTheListWithItsContactCounts()
        {
            int id = NewList("Counted");
            // Contact 1 subscribed and contact 2 unconfirmed give the expected counts: 2 e-mail
            // contacts, 1 active, 1 unconfirmed and 0 by SMS.
            Subscribe(id, 1, Status.subscribed);
            Subscribe(id, 2, Status.unconfirmed);

            Lists.Lists reader = Client(id);
            reader.GetList();
            reader.GetList();
            Lists.Lists read = reader.ReturnData.Single();
            Assert.Equal("OK", reader.TransactionStatus);

            Assert.Equal(id, read.ListId);
            Assert.Equal("Counted", read.ListName);
            Assert.Equal(1, read.CustomerID);
            Assert.Equal(2, read.EmailContacts);
            Assert.Equal(1, read.EmailActiveContacts);
            Assert.Equal(1, read.EmailContactsUnconfirmed);
            Assert.Equal(0, read.SMSContacts);
            // The list item's own TransactionStatus reads Successful while the client's status
            // reads OK, so the two fields hold different words.
            Assert.Equal("Successful", read.TransactionStatus);
        }

        [Fact]
        public void ListListsPagesAndOrders()
        {
            int first = NewList("Ordered A");
            int second = NewList("Ordered B");
            Lists.Lists lister = Client();
            lister.Limit = 2;
            lister.Page = 1;
            // With id descending as the first order key, Limit 2 on page 1 yields the two lists
            // just created, newest first: second, then first.
            lister.OrderBy.Add("id", Lists.Lists.OrderDirection.DESC);
            lister.OrderBy.Add("name", Lists.Lists.OrderDirection.ASC);

            lister.ListLists();
            lister.ListLists();

            Assert.Equal("OK", lister.TransactionStatus);
            Assert.Equal(new int?[] { second, first }, lister.ReturnData.Select(l => l.ListId));
            // A notify flag that was never set on a listed list parses as NO.
            Assert.Equal(Lists.Lists.YesNoValue.NO, lister.ReturnData[0].ListNotifyOwnerOnEmailSubscribe);
        }

        [Fact]
        public void DeleteListRemovesIt()
        {
            int id = NewList("Doomed");
            Lists.Lists deleter = Client(id);

            // Deletion is confirmed through a new client. Its GetList reply carries the 404 code
            // and message, and its ReturnData stays empty instead of holding an error item.
            deleter.DeleteList();

            Assert.Equal("OK", deleter.TransactionStatus);
            Lists.Lists reader = Client(id);
            string reply = reader.GetList();
            Assert.Contains("\"code\":404", reply);
            Assert.Contains("List not found", reply);
            Assert.Empty(reader.ReturnData);
        }

        [Fact]
        public void EmptyListRemovesEverySubscription()
        {
            int id = NewList("Emptied");
            Subscribe(id, 1, Status.subscribed);
            Subscribe(id, 2, Status.subscribed);

            Lists.Lists emptier = Client(id);
            // Emptying removes both subscriptions, so a fresh read reports 0 e-mail contacts.
            emptier.EmptyList();

            Assert.Equal("OK", emptier.TransactionStatus);
            Assert.Equal(0, Read(id).EmailContacts);
        }

        [Fact]
        public void MergeListMovesSubscriptionsIntoTheOtherList()
        {
            int from = NewList("Merge from");
            int into = NewList("Merge into");
            Subscribe(from, 1, Status.subscribed);
            Subscribe(from, 3, Status.subscribed);
            Subscribe(into, 2, Status.subscribed);

            Lists.Lists merger = Client();
            // MergeList takes the source and target ids as arguments, so the client needs no
            // ListId. Contacts 1 and 3 join contact 2 in the target, which leaves the source at 0
            // and the target at 3 active.
            merger.MergeList(from, into);

            Assert.Equal("OK", merger.TransactionStatus);
            Assert.Equal(0, Read(from).EmailContacts);
            Assert.Equal(3, Read(into).EmailActiveContacts);
            int other = NewList("Merge other");
            Subscribe(other, 4, Status.subscribed);
            // A second merge into the same target adds contact 4 and brings the target to 4, so a
            // merge adds to the subscriptions already there.
            merger.MergeList(other, into);
            Assert.Equal(4, Read(into).EmailActiveContacts);
        }

        [Fact]
        public void ChecksReturnTheirMessageWithoutCalling()
        {
            // Each check returns its message string instead of a server reply. The first case
            // lacks both URL and credentials yet reports the URL, so URL is tested first, and an
            // empty Username fails the same way as a missing one.
            Assert.Equal("URL Required.", new Lists.Lists { ListName = "x" }.CreateList());
            Assert.Equal("Username and Password are required.", new Lists.Lists { URL = Url, Username = "", Password = Pass }.ListLists());
            Assert.Equal("A list id must be provided.", Client().GetList());
            // Without an id UpdateList reports the id, and with id 1 but no name it reports the
            // name, so the id is checked first.
            Assert.Equal("List ID required.", Client().UpdateList());
            Assert.Equal("List name required.", Client(1).UpdateList());
            Assert.Equal("A list id must be supplied", Client().DeleteList());
            // Each null argument to MergeList gets its own message.
            Assert.Equal("A from list id must be supplied", Client().MergeList(null, 1));
            Assert.Equal("A to list id must be supplied", Client().MergeList(1, null));
        }

        [Fact]
        public void WrongPasswordIsRefusedByTheService()
        {
            // The list is created with the right password, so the only fault is the wrong password
            // on the delete. The 401 reply sets TransactionStatus to Unauthorized.
            Lists.Lists deleter = new Lists.Lists { URL = Url, Username = User, Password = "wrong", ListId = NewList("Kept") };

            string reply = deleter.DeleteList();

            Assert.Equal("Unauthorized", deleter.TransactionStatus);
            Assert.Contains("\"code\":401", reply);
        }
    }
}
