using System.IO;
using System.Linq;
using Xunit;
using static ZenteRio.Tests.StandInFixture;
using Status = ZenteRio.ListContacts.ListContacts.StatusValues;

namespace ZenteRio.Tests
{
    [Collection("StandIn")]
    public class ContactsTests
    {
        /// <summary>
        /// The id may be null so that the local checks can be tested without one.
        /// </summary>
        private static Contacts.Contacts Contact(int? id)
        {
            return new Contacts.Contacts { URL = Url, Username = User, Password = Pass, ContactID = id };
        }

        /// <summary>
        /// With contactId left null, the client works on the whole list, for showing, exporting or
        /// bulk calls.
        /// </summary>
        private static ListContacts.ListContacts Subscriptions(int? listId, int? contactId = null)
        {
            return new ListContacts.ListContacts { URL = Url, Username = User, Password = Pass, ListID = listId, ContactID = contactId };
        }

        /// <summary>
        /// Single fails the test unless exactly one subscription row came back, so this reads the
        /// pair and also checks that it is unique.
        /// </summary>
        private static ListContacts.ListContacts ReadSubscription(int listId, int contactId)
        {
            ListContacts.ListContacts reader = Subscriptions(listId, contactId);
            reader.GetListSubscription();
            return reader.ReturnData.Single();
        }

        [Fact]
        public void GetContactReadsALoadedContact()
        {
            Contacts.Contacts reader = Contact(1);

            reader.GetContact();

            Contacts.Contacts contact = reader.ReturnData.Single();
            Assert.Equal(1, contact.ContactID);
            Assert.Equal("Ana", contact.ContactName);
            Assert.Equal("ana.reyes@example.com", contact.ContactEmail);
            Assert.Equal(Properties.StatusValues.on, contact.Status);
            Assert.Equal(Properties.Gender.female, contact.Gender);
            Assert.Equal(Properties.MaritalStatus.single, contact.MaritalStatus);
            Assert.Equal(Properties.EmailFormat.html, contact.EmailFormat);
            Assert.Equal(Properties.EmailStatus.none, contact.EmailStatus);

            // A second call on the same client must still give exactly one row. This pins that
            // ReturnData is replaced on each call rather than added to.
            reader.GetContact();
            Assert.Equal(1, reader.ReturnData.Single().ContactID);
        }

        [Fact]
        public void UpdateContactChangesItsFields()
        {
            Contacts.Contacts update = Contact(4);
            update.ContactCompanyName = "Levi & Co";
            update.ContactLastName = "Levi-Cohen";
            update.Gender = Properties.Gender.male;
            update.Status = Properties.StatusValues.suppressed;
            // The birth date is sent as a plain integer and must come back unchanged.
            update.ContactDOB = 631152000;

            update.UpdateContact();

            Assert.Equal("Levi & Co", update.ReturnData.Single().ContactCompanyName);
            // The same client is updated again. The fields set for the first update are still on
            // it, so they are sent again along with the title.
            update.ContactTitle = "Dr";
            update.UpdateContact();
            Assert.Equal("Dr", update.ReturnData.Single().ContactTitle);
            Contacts.Contacts reader = Contact(4);
            reader.GetContact();
            Contacts.Contacts contact = reader.ReturnData.Single();
            Assert.Equal("Levi-Cohen", contact.ContactLastName);
            Assert.Equal(Properties.Gender.male, contact.Gender);
            Assert.Equal(Properties.StatusValues.suppressed, contact.Status);
            Assert.Equal(631152000, contact.ContactDOB);
            // The first name was never set on the update client. This checks that an update leaves
            // unset fields as they were.
            Assert.Equal("Dana", contact.ContactName);
        }

        [Fact]
        public void UnknownContactIdReturnsTheServiceError()
        {
            Contacts.Contacts update = Contact(999);
            update.ContactName = "Nobody";

            update.UpdateContact();

            // The service error comes back as one row whose TransactionStatusCode is the HTTP code
            // as a string, not as an exception.
            Assert.Equal("404", update.ReturnData.Single().TransactionStatusCode);
            Assert.Equal("Contact not found", update.ReturnData[0].TransactionStatus);
            Contacts.Contacts reader = Contact(999);
            reader.GetContact();
            Assert.Equal("Contact not found", reader.ReturnData.Single().TransactionStatus);
        }

        [Fact]
        public void CreateListSubscriptionSubscribesAContact()
        {
            // A fresh list starts with its counters at zero, so the counts of 1 below come from
            // this one subscription.
            int list = NewList("Subscribed");
            ListContacts.ListContacts subscribe = Subscriptions(list, 1);
            subscribe.EmailStatus = Status.subscribed;
            subscribe.MobileStatus = Status.unconfirmed;

            subscribe.CreateListSubscription();

            Assert.Equal("Subscription created", subscribe.ReturnData.Single().TransactionStatus);
            ListContacts.ListContacts read = ReadSubscription(list, 1);
            Assert.Equal(Status.subscribed, read.EmailStatus);
            Assert.Equal(Status.unconfirmed, read.MobileStatus);
            // The counters are kept per channel: the subscribed email status counts as active, and
            // the unconfirmed mobile status counts as SMS unconfirmed.
            Lists.Lists reader = new Lists.Lists { URL = Url, Username = User, Password = Pass, ListId = list };
            reader.GetList();
            Assert.Equal(1, reader.ReturnData[0].EmailActiveContacts);
            Assert.Equal(1, reader.ReturnData[0].SMSContactsUnconfirmed);
        }

        [Fact]
        public void UnsubscribeContactUnsubscribesBothChannels()
        {
            int list = NewList("Unsubscribed");
            // Subscribe sets only the email status (the read test below sees mobile as NA), so the
            // mobile channel starts unset here.
            Subscribe(list, 2, Status.subscribed);

            ListContacts.ListContacts unsubscribe = Subscriptions(list, 2);
            // No status is set on this client, yet both channels are expected to end up
            // unsubscribed, each with an unsubscribe date.
            unsubscribe.UnsubscribeContact();

            Assert.Equal("Subscription updated", unsubscribe.ReturnData.Single().TransactionStatus);
            ListContacts.ListContacts read = ReadSubscription(list, 2);
            Assert.Equal(Status.unsubscribed, read.EmailStatus);
            Assert.Equal(Status.unsubscribed, read.MobileStatus);
            Assert.True(read.EmailUnsubscribeDate > 0);
            Assert.True(read.MobileUnsubscribeDate > 0);
        }

        [Fact]
        public void GetListSubscriptionReadsOneSubscription()
        {
            int list = NewList("Read subscription");
            Subscribe(list, 3, Status.confirmed);

            ListContacts.ListContacts read = ReadSubscription(list, 3);

            Assert.Equal("Success", read.TransactionStatus);
            Assert.Equal(list, read.ListID);
            Assert.Equal(3, read.ContactID);
            Assert.Equal(Status.confirmed, read.EmailStatus);
            // The mobile status was never set, so it reads as NA. With no unsubscribe, the email
            // unsubscribe date stays 0.
            Assert.Equal(Status.NA, read.MobileStatus);
            Assert.True(read.CreateDate > 0);
            Assert.True(read.DateOptIn > 0);
            Assert.Equal(0, read.EmailUnsubscribeDate);
        }

        [Fact]
        public void ShowListSubscriptionsFiltersAndOrders()
        {
            int list = NewList("Shown");
            Subscribe(list, 1, Status.subscribed);
            Subscribe(list, 2, Status.unconfirmed);
            Subscribe(list, 3, Status.subscribed);

            ListContacts.ListContacts show = Subscriptions(list);
            // The filter keeps contacts 1 and 3, and sorting by contact_id descending gives 3, 1.
            // The email_status key would only break ties, and here there are none.
            show.Filters.Add("email_status", "subscribed");
            show.OrderBy.Add("contact_id", ListContacts.ListContacts.OrderDirection.DESC);
            show.OrderBy.Add("email_status", ListContacts.ListContacts.OrderDirection.ASC);
            show.ShowListSubscriptions();

            Assert.Equal(new int?[] { 3, 1 }, show.ReturnData.Select(s => s.ContactID));
            Assert.All(show.ReturnData, s => Assert.Equal(Status.subscribed, s.EmailStatus));

            // Paging is one-based: Count 1 with Page 2 must return contact 2, the second of the
            // three rows added as 1, 2, 3.
            ListContacts.ListContacts page = Subscriptions(list);
            page.Count = 1;
            page.Page = 2;
            page.ShowListSubscriptions();
            Assert.Equal(2, page.ReturnData.Single().ContactID);
        }

        [Fact]
        public void BulkListSubscriptionsSubscribesTheWholeBatch()
        {
            int list = NewList("Bulk");
            ListContacts.ListContacts bulk = Subscriptions(list);
            // An extra path is added after the base URL. The assertions below pass only if the
            // bulk call still works with it.
            bulk.URL = Url + "/ignored/path";
            bulk.ContactsBatch.Add(new ListContacts.ListContacts { ListID = list, ContactID = 1, EmailStatus = Status.subscribed });
            bulk.ContactsBatch.Add(new ListContacts.ListContacts { ListID = list, ContactID = 2, MobileStatus = Status.subscribed });

            string reply = bulk.bulkListSubscriptions();

            Assert.StartsWith("<response>", reply);
            // Split gives one more piece than there are matches, so Length - 1 counts the
            // "Subscription created" entries: one per batch item, two here.
            Assert.Equal(2, reply.Split("Subscription created").Length - 1);
            Assert.Equal(Status.subscribed, ReadSubscription(list, 1).EmailStatus);
            Assert.Equal(Status.subscribed, ReadSubscription(list, 2).MobileStatus);
        }

        [Fact]
        public void SubscriptionFileExportsTheList()
        {
            int list = NewList("Exported");
            Subscribe(list, 1, Status.subscribed);
            Subscribe(list, 2, Status.unsubscribed);
            // The client has no list id; the list to export is passed as the argument instead.
            ListContacts.ListContacts export = Subscriptions(null);

            export.getBridarioContactSubscriptionFile(list);

            string[] lines = File.ReadAllLines(export.subscriptionsFilePath);
            Assert.Equal("contact_id,contact_unique_id,list_id,cmapping_email_status", lines[0]);
            // The unsubscribed contact is exported too, with its status. After the header comes
            // one line per subscription, and contact_unique_id comes from the preloaded contacts.
            Assert.Equal(new[] { "1,C-0001," + list + ",subscribed", "2,C-0002," + list + ",unsubscribed" }, lines.Skip(1));
        }

        [Fact]
        public void ChecksReturnTheirMessageWithoutCalling()
        {
            // Each case leaves out one required input and expects that check's message back as the
            // return value. The strings are matched exactly.
            Assert.Equal("A contact id must be supplied", Contact(null).GetContact());
            Assert.Equal("A contact id must be supplied", Contact(null).UpdateContact());
            // Both ids are set and only the URL is missing, so the URL check is the one that
            // fails.
            Assert.Equal("URL required.", new ListContacts.ListContacts { ListID = 1, ContactID = 1 }.UnsubscribeContact());
            Assert.Equal("A list id is required", Subscriptions(null, 1).CreateListSubscription());
            Assert.Equal("A contact id is required", Subscriptions(1, null).UnsubscribeContact());
            // Both ids are set but neither status is, so only the status check can fail.
            Assert.Equal("A mobile status or email status must be provided", Subscriptions(1, 1).CreateListSubscription());
        }

        [Fact]
        public void UnknownContactIsRefusedByTheService()
        {
            int list = NewList("Refusing");
            ListContacts.ListContacts subscribe = Subscriptions(list, 999);
            subscribe.EmailStatus = Status.subscribed;

            string reply = subscribe.CreateListSubscription();

            // The returned string is the service's raw reply, which carries the JSON code. The
            // parsed message goes to ReturnData.
            Assert.Contains("\"code\":404", reply);
            Assert.Equal("Contact not found", subscribe.ReturnData.Single().TransactionStatus);
            ListContacts.ListContacts read = Subscriptions(list, 999);
            read.GetListSubscription();
            Assert.Equal("404", read.ReturnData.Single().TransactionStatusCode);
            ListContacts.ListContacts show = Subscriptions(list);
            // A wrong password makes the service answer 401, which lands in ReturnData in the same
            // way as the 404s above.
            show.Password = "wrong";
            show.ShowListSubscriptions();
            Assert.Equal("401", show.ReturnData.Single().TransactionStatusCode);
        }
    }
}
