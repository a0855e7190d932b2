using System.IO;
using System.Linq;
using Xunit;
using static ZenteRio.Tests.StandInFixture;
using Email = ZenteRio.Emails.Emails;
using Status = ZenteRio.ListContacts.ListContacts.StatusValues;

namespace ZenteRio.Tests
{
    [Collection("StandIn")]
    public class EmailsTests
    {
        private static Email Client(int? messageId = null)
        {
            return new Email { URL = Url, Username = User, Password = Pass, MessageID = messageId };
        }

        /// <summary>
        /// This makes a minimal campaign with one list and a from name. Value fails the test if no
        /// message id came back.
        /// </summary>
        private static int NewEmail(int listId, string subject)
        {
            Email create = Client();
            create.ListIDs = listId.ToString();
            create.MessageSubject = subject;
            create.MessageFromName = "Sender";
            create.CreateEmail();
            return create.ReturnData.Single().MessageID.Value;
        }

        private static Email Read(int messageId)
        {
            Email reader = Client(messageId);
            reader.GetEmail();
            return reader.ReturnData.Single();
        }

        [Fact]
        public void CreateEmailCreatesACampaignWithItsAttachment()
        {
            string file = Path.Combine(Path.GetTempPath(), "zenterio-attachment.txt");
            File.WriteAllText(file, "attached");
            Email create = Client();
            create.ListIDs = NewList("Campaign list").ToString();
            create.MessageSubject = "Spring sale";
            create.MessageFromEmail = "news@example.com";
            create.TextOriginal = "Hello";
            // The key is the attachment's name. The reply below shows it as terms.txt, which is
            // the key plus the extension of the file on disk.
            create.Attachments.Add("terms", file);

            string reply = create.CreateEmail();

            // The client reports OK on itself, while the returned row reports Successful; both are
            // checked.
            Assert.Equal("OK", create.TransactionStatus);
            Assert.Contains("\"attachments\":[\"terms.txt\"]", reply);
            Email created = create.ReturnData.Single();
            Assert.True(created.MessageID > 0);
            Assert.Equal("Spring sale", created.MessageSubject);
            Assert.Equal("Hello", created.TextOriginal);
            Assert.Equal(Email.MessageType.email, created.MessageTypes);
            Assert.Equal(Email.MessageStatusValues.composing, created.MessageStatus);
            Assert.Equal("Successful", created.TransactionStatus);

            // Creating again with the same client gives a larger id, so ids grow with each create.
            create.CreateEmail();
            Assert.True(create.ReturnData.Single().MessageID > created.MessageID);
        }

        [Fact]
        public void GetEmailReadsAllFields()
        {
            int list = NewList("Read email list");
            Email create = Client();
            create.ListIDs = list.ToString();
            create.MessageSubject = "Read me";
            create.MessageFromName = "Desk";
            create.MessageReplyEmail = "reply@example.com";
            create.TrackLinks = Email.YesNoValue.yes;
            create.MessageIsSendScheduled = Email.YesNoValue.yes;
            create.MessageSendSchedules = Email.MessageSendSchedule.weekly;
            create.MessagePriorityValues = Email.MessagePriority.high;
            create.SendScheduleDate = 1800000000;
            create.CreateEmail();

            Email reader = Client(create.ReturnData[0].MessageID);
            reader.GetEmail();
            // Reading twice and then calling Single pins that ReturnData holds only the latest
            // read.
            reader.GetEmail();
            Email read = reader.ReturnData.Single();

            Assert.Equal("Read me", read.MessageSubject);
            Assert.Equal("Desk", read.MessageFromName);
            Assert.Equal("reply@example.com", read.MessageReplyEmail);
            Assert.Equal(list.ToString(), read.ListIDs);
            Assert.Equal(Email.YesNoValue.yes, read.TrackLinks);
            // Read tracking was never set, so it reads back as no. Nothing has been sent yet, so
            // TotalSent below is 0.
            Assert.Equal(Email.YesNoValue.no, read.MessagesTrackReads);
            Assert.Equal(Email.YesNoValue.yes, read.MessageIsSendScheduled);
            Assert.Equal(Email.MessageSendSchedule.weekly, read.MessageSendSchedules);
            Assert.Equal(1800000000, read.SendScheduleDate);
            Assert.Equal(Email.MessagePriority.high, read.MessagePriorityValues);
            Assert.Equal(0, read.TotalSent);
        }

        [Fact]
        public void ListEmailsParsesTypeStatusAndOptions()
        {
            int list = NewList("Listed emails");
            NewEmail(list, "Plain");
            Email create = Client();
            create.ListIDs = list.ToString();
            create.MessageSubject = "Options";
            create.FetchHTMLFromURL = Email.YesNoValue.yes;
            create.FetchTextFromURL = Email.YesNoValue.yes;
            create.TextURLWhen = Email.FetchTextURLWhen.confirm;
            create.MessageIsSendScheduled = Email.YesNoValue.yes;
            create.SendScheduleDate = 1800000000;
            create.MessagesEmbedImages = Email.YesNoValue.yes;
            create.InlineCss = Email.YesNoValue.no;
            create.MessagePriorityValues = Email.MessagePriority.low;
            create.CreateEmail();

            Email lister = Client();
            lister.Limit = 2;
            lister.OrderBy.Add("id", Email.OrderDirection.DESC);
            lister.OrderBy.Add("subject", Email.OrderDirection.ASC);
            lister.ListEmails();
            lister.ListEmails();

            Assert.Equal(new[] { "Options", "Plain" }, lister.ReturnData.Select(e => e.MessageSubject));
            Email options = lister.ReturnData[0];
            Assert.Equal(Email.MessageType.email, options.MessageTypes);
            Assert.Equal(Email.MessageStatusValues.composing, options.MessageStatus);
            Assert.Equal(Email.MessagePriority.low, options.MessagePriorityValues);
            Assert.Equal(Email.YesNoValue.yes, options.FetchHTMLFromURL);
            Assert.Equal(Email.YesNoValue.yes, options.FetchTextFromURL);
            Assert.Equal(Email.FetchTextURLWhen.confirm, options.TextURLWhen);
            // Only the text fetch condition was set, so the HTML condition reads as NA.
            Assert.Equal(Email.FetchHTMLURLWhen.NA, options.HTMLURLWhen);
            Assert.Equal(Email.YesNoValue.yes, options.MessageIsSendScheduled);
            Assert.Equal(1800000000, options.SendScheduleDate);
            Assert.Equal(Email.YesNoValue.no, options.MessageIsCopyText);
            Assert.Equal(Email.YesNoValue.yes, options.MessagesEmbedImages);
            Assert.Equal(Email.YesNoValue.no, options.InlineCss);
            // The plain campaign never set image embedding, so it reads as no.
            Assert.Equal(Email.YesNoValue.no, lister.ReturnData[1].MessagesEmbedImages);
        }

        [Fact]
        public void UpdateMailChangesSubjectAndOptions()
        {
            int id = NewEmail(NewList("Updated email list"), "Draft");
            Email update = Client(id);
            update.MessageSubject = "Final";
            update.MessagesEmbedImages = Email.YesNoValue.yes;
            update.MessagesTrackReads = Email.YesNoValue.yes;
            update.SendScheduleDate = 1800000000;

            update.UpdateMail();

            Email updated = update.ReturnData.Single();
            Assert.Equal("Final", updated.MessageSubject);
            Assert.Equal(1800000000, updated.SendScheduleDate);
            // The campaign was never approved, so ApprovalDate stays 0.
            Assert.Equal(0, updated.ApprovalDate);
            update.MessageReplyEmail = "desk@example.com";
            update.UpdateMail();
            Assert.Equal("desk@example.com", update.ReturnData.Single().MessageReplyEmail);
            Email read = Read(id);
            Assert.Equal("Final", read.MessageSubject);
            Assert.Equal(Email.YesNoValue.yes, read.MessagesEmbedImages);
            Assert.Equal(Email.YesNoValue.yes, read.MessagesTrackReads);
            // The from name set when the campaign was created survives updates that do not set it.
            Assert.Equal("Sender", read.MessageFromName);
        }

        [Fact]
        public void SendEmailSendsToTheSubscribedContactsOfItsLists()
        {
            int list = NewList("Send list");
            Subscribe(list, 1, Status.subscribed);
            Subscribe(list, 2, Status.confirmed);
            // Of the three subscriptions, subscribed and confirmed are sent to and unsubscribed is
            // not, so TotalSent is expected to be 2.
            Subscribe(list, 3, Status.unsubscribed);
            int id = NewEmail(list, "Sent one");

            Email send = Client(id);
            send.SendEmail();
            // Sending a second time must leave TotalSent at 2, which pins that a repeat send does
            // not count the same contacts again.
            send.SendEmail();

            Assert.Equal(id, send.ReturnData.Single().MessageID);
            Email read = Read(id);
            Assert.Equal(2, read.TotalSent);
            Assert.True(read.SendDate > 0);
            Assert.Equal(Email.MessageStatusValues.sent, read.MessageStatus);
            Contacts.Contacts contact = new Contacts.Contacts { URL = Url, Username = User, Password = Pass, ContactID = 2 };
            contact.GetContact();
            // Contact 2 is shared data, so the test only checks that this campaign's id is among
            // its comma-separated EmailMessageIds.
            Assert.Contains(id.ToString(), contact.ReturnData[0].EmailMessageIds.Split(','));
        }

        [Fact]
        public void ChecksReturnTheirMessageWithoutCalling()
        {
            Email noList = Client();
            // With no list id, CreateEmail returns a general message and puts the specific reason
            // in TransactionStatus.
            Assert.Equal("Error occurred", noList.CreateEmail());
            Assert.Equal("At least one list ID must be supplied", noList.TransactionStatus);

            Assert.Equal("A message id must be supplied", Client().GetEmail());
            // The wording differs slightly from method to method, and each message is matched
            // exactly.
            Assert.Equal("A message id must be provided.", Client().UpdateMail());
            Assert.Equal("A message id must be supplied", Client().SendEmail());
            Assert.Equal("URL Required.", new Email { MessageID = 1 }.ListEmails());

            Email unreadable = Client();
            // A list id is given so that the list check passes and the missing attachment file is
            // what fails.
            unreadable.ListIDs = "1";
            unreadable.Attachments.Add("missing", "/nonexistent/file.pdf");
            Assert.StartsWith("An error occurred, please check that all the files exist", unreadable.CreateEmail());
            Assert.Equal("Error", unreadable.ReturnData.Single().TransactionStatus);
        }

        [Fact]
        public void UnknownMessageIdLandsInReturnDataWithTheServiceError()
        {
            // No campaign with this id is created in these tests, so the service's 404 is expected
            // to arrive as a row in ReturnData.
            Email reader = Client(99999);

            reader.GetEmail();

            Email error = reader.ReturnData.Single();
            Assert.Equal("404", error.TransactionStatusCode);
            Assert.Equal("Email not found", error.TransactionStatus);
        }
    }
}
