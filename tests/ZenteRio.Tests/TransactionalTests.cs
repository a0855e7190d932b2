/*
 * Drives the transactional clients Settings, Mails, CallbackEvents, Groups and StatsSummary
 * against the same local server that the list tests use. Helpers send mail under a fresh group
 * name and map each recipient address to its transaction id. Mails are then read back by that id,
 * so a test can link mails to their groups, callback events and daily stats. Sent mail and
 * settings stay on the shared server between tests, so group names get a random suffix, and list
 * results are filtered by group, limited or ordered so that a test checks only its own rows. Many
 * reads run twice on one client and then use Single, which shows that ReturnData is replaced each
 * time.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Xunit;
using ZenteRio.Transactional;
using static ZenteRio.Tests.StandInFixture;

namespace ZenteRio.Tests
{
    [Collection("StandIn")]
    public class TransactionalTests
    {
        /// <summary>
        /// Computed once, in UTC and as yyyy-MM-dd, so it can be compared with the day text that
        /// StatsSummary returns.
        /// </summary>
        private static readonly string Today = DateTime.UtcNow.ToString("yyyy-MM-dd");

        /// <summary>
        /// Builds settings that turn callbacks on, enable the sent callback, send bounces to a URL
        /// and turn open tracking off. Later tests compare the two callback addresses as the
        /// strings stored here.
        /// </summary>
        private static Settings SettingsWithCallbacks()
        {
            Settings settings = new Settings { URL = Url, Username = User, Password = Pass, CallbackURL = "http://127.0.0.1:9/hook" };
            settings.CallbacksEnabled = Settings.YesNoValue.yes;
            settings.CallbacksOnSent = Settings.YesNoValue.yes;
            settings.CallbacksOnBouncedAction = Settings.CallBacksOnBounced.URL;
            settings.CallbacksOnBouncedURL = "http://127.0.0.1:9/bounced";
            settings.TrackOpens = Settings.YesNoValue.no;
            return settings;
        }

        /// <summary>
        /// Each given address is added as a recipient named Customer. With no addresses the mail
        /// has no recipient, and CreateTransactionalMail rejects that.
        /// </summary>
        private static Mails Mail(params string[] to)
        {
            Mails mail = new Mails { URL = Url, Username = User, Password = Pass, Subject = "Receipt", BodyText = "Thanks" };
            mail.FromEmail.Add("shop@example.com", "Shop");
            foreach (string address in to) mail.ToEmail.Add(address, "Customer");
            return mail;
        }

        /// <summary>
        /// Sends one transactional mail per address in a new group and returns address to
        /// transaction id.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, string> Send(string group, params string[] to)
        {
            // NewTransactionID comes from the single returned item and is keyed by recipient
            // address, so callers index it with an address they sent to.
            Mails mail = Mail(to);
            mail.TransGroupName = group;
            mail.CreateTransactionalMail();
            return mail.ReturnData.Single().NewTransactionID;
        }

        private static Mails ReadMail(string transactionId)
        {
            Mails reader = new Mails { URL = Url, Username = User, Password = Pass, TransactionID = transactionId };
            reader.GetTransactionalMail();
            return reader.ReturnData.Single();
        }

        private static string UniqueName(string prefix)
        {
            // Eight hex characters from a new Guid keep group names distinct across tests and
            // runs, for example read-1a2b3c4d.
            return prefix + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        [Fact]
        public void CreateTransactionalSettingStoresTheOptions()
        {
            Settings settings = SettingsWithCallbacks();

            settings.CreateTransactionalSetting();
            // A second create on the same object succeeds and still leaves exactly one item in
            // ReturnData.
            settings.CreateTransactionalSetting();

            Settings stored = settings.ReturnData.Single();
            Assert.Equal("Successful", stored.TransactionStatus);
            Assert.Equal(Settings.YesNoValue.yes, stored.CallbacksEnabled);
            Assert.Equal("http://127.0.0.1:9/hook", stored.CallbackURL);
            Assert.Equal(Settings.CallBacksOnBounced.URL, stored.CallbacksOnBouncedAction);
            Assert.Equal("http://127.0.0.1:9/bounced", stored.CallbacksOnBouncedURL);
            Assert.Equal(Settings.YesNoValue.no, stored.TrackOpens);
            // CallbacksOnClick was never set, so the stored value reads no.
            Assert.Equal(Settings.YesNoValue.no, stored.CallbacksOnClick);
            settings.GetTransactionalSetting();
            Assert.Equal("http://127.0.0.1:9/hook", settings.ReturnData.Single().CallbackURL);
        }

        [Fact]
        public void GetTransactionalSettingReadsThemBack()
        {
            // Settings are stored for the account rather than per client, so a fresh client
            // holding only credentials reads what another client created.
            SettingsWithCallbacks().CreateTransactionalSetting();
            Settings reader = new Settings { URL = Url, Username = User, Password = Pass };

            reader.GetTransactionalSetting();
            reader.GetTransactionalSetting();

            Settings read = reader.ReturnData.Single();
            Assert.Equal("Successful", read.TransactionStatus);
            Assert.Equal(1, read.CustomerID);
            Assert.Equal(Settings.YesNoValue.yes, read.CallbacksOnSent);
            Assert.Equal("http://127.0.0.1:9/hook", read.CallbackURL);
            Assert.Equal("http://127.0.0.1:9/bounced", read.CallbacksOnBouncedURL);
        }

        [Fact]
        public void CreateTransactionalMailSendsOneMailPerRecipient()
        {
            Mails mail = Mail("a@example.com", "b@example.com");

            // One call with two recipients sends two mails and returns one item whose
            // NewTransactionID holds an id per address. The keys are sorted before comparing, so
            // the check does not depend on their order.
            mail.CreateTransactionalMail();

            Mails sent = mail.ReturnData.Single();
            Assert.Equal("Successful", sent.TransactionStatus);
            Assert.Equal(200, sent.HTTPStatusCode);
            Assert.Equal(new[] { "a@example.com", "b@example.com" }, sent.NewTransactionID.Keys.OrderBy(k => k));
            // Reading by b's id returns b as EmailSentTo, which ties each id to its own recipient.
            Assert.Equal("b@example.com", ReadMail(sent.NewTransactionID["b@example.com"]).EmailSentTo);
            // Resending the same mail object yields new transaction ids, so each send creates new
            // mails.
            mail.CreateTransactionalMail();
            Assert.NotEqual(sent.NewTransactionID["a@example.com"], mail.ReturnData.Single().NewTransactionID["a@example.com"]);
        }

        [Fact]
        public void SendTransTemplateSendsTheTemplateToEachRecipient()
        {
            // TemplateHash is set in place of Subject and body text, and UniqueTags is keyed by
            // the recipient address it applies to.
            Mails template = new Mails { URL = Url, Username = User, Password = Pass, TemplateHash = "tmpl-welcome" };
            template.ToEmail.Add("new@example.com", "New Customer");
            template.UniqueTags.Add("new@example.com", new System.Collections.Generic.Dictionary<string, string> { { "first_name", "Nia" } });
            template.FromEmail.Add("shop@example.com", "Shop");
            template.Tags.Add("shop", "Corner Shop");

            template.SendTransTemplate();
            template.SendTransTemplate();

            // Unlike CreateTransactionalMail, this reply carries a single TransactionID rather
            // than a per-address map. That id is read back to confirm the recipient and sender.
            Mails sent = template.ReturnData.Single();
            Assert.Equal("Successful", sent.TransactionStatus);
            Assert.Equal(1, sent.MailID);
            Mails read = ReadMail(sent.TransactionID);
            Assert.Equal("new@example.com", read.EmailSentTo);
            Assert.Equal("shop@example.com", read.EmailSentFrom);
        }

        [Fact]
        public void GetTransactionalMailReadsOneSentMail()
        {
            string id = Send(UniqueName("read"), "reader@example.com")["reader@example.com"];

            Mails reader = new Mails { URL = Url, Username = User, Password = Pass, TransactionID = id };
            reader.GetTransactionalMail();
            reader.GetTransactionalMail();

            Mails read = reader.ReturnData.Single();
            Assert.Equal("Successful", read.TransactionStatus);
            Assert.Equal(id, read.TransactionID);
            Assert.Equal("shop@example.com", read.EmailSentFrom);
            Assert.Equal("sent", read.SendStatus);
            Assert.True(read.GroupID > 0);
            Assert.True(read.DateSent > 0);
            // CountOpens is text, so zero opens compare as the string 0.
            Assert.Equal("0", read.CountOpens);
        }

        [Fact]
        public void ListTransactionalMailsFiltersOneAtATime()
        {
            string group = UniqueName("listed");
            string id = Send(group, "listed-1@example.com", "listed-2@example.com")["listed-1@example.com"];
            Mails one = ReadMail(id);
            // Builds a fresh client for each query, lets the filter set one criterion and returns
            // the recipients found, so each assertion tests one filter alone. Limit 100 leaves
            // room for mail sent by other tests, which is why the shared filters use Contains
            // rather than Equal.
            Func<Action<Mails>, string[]> list = filter =>
            {
                Mails lister = new Mails { URL = Url, Username = User, Password = Pass, Limit = 100 };
                filter(lister);
                lister.ListTransactionalMails();
                return lister.ReturnData.Select(m => m.EmailSentTo).ToArray();
            };

            // Only the address matters to this filter, so it is given with an empty name.
            Assert.Equal(new[] { "listed-1@example.com" }, list(m => m.ToEmail.Add("listed-1@example.com", "")));
            // GroupID narrows the results to exactly this test's two mails.
            Assert.Equal(new[] { "listed-1@example.com", "listed-2@example.com" }, list(m => m.GroupID = one.GroupID));
            Assert.Contains("listed-2@example.com", list(m => m.FromEmail.Add("shop@example.com", "")));
            Assert.Contains("listed-2@example.com", list(m => m.TransactionSendStatus = Mails.StatusValue.sent));
            // The bounced status matches none of the mails.
            Assert.Empty(list(m => m.TransactionSendStatus = Mails.StatusValue.bounced));
            // A window of 60 on either side of DateSent finds the mail, while a window that starts
            // 60 after it finds nothing.
            Assert.Contains("listed-1@example.com", list(m => m.FilterDayBetween.Add(one.DateSent - 60, one.DateSent + 60)));
            Assert.Empty(list(m => m.FilterDayBetween.Add(one.DateSent + 60, one.DateSent + 120)));
            // No mail here has been opened, so OpensGT 0 returns nothing.
            Assert.Empty(list(m => m.OpensGT = 0));
            // Ordering by recipient descending puts listed-2 before listed-1, and the id key after
            // it only breaks ties.
            Assert.Equal(new[] { "listed-2@example.com", "listed-1@example.com" }, list(m =>
            {
                m.GroupID = one.GroupID;
                m.OrderBy.Add(Mails.OrderField.send_email_to, Mails.OrderDirection.DESC);
                m.OrderBy.Add(Mails.OrderField.id, Mails.OrderDirection.ASC);
            }));
        }

        [Fact]
        public void GetTransactionalCallbackEventReadsTheEventOfASentMail()
        {
            // Callbacks are enabled before sending so the sent mail records a sent event aimed at
            // the hook URL.
            SettingsWithCallbacks().CreateTransactionalSetting();
            string id = Send(UniqueName("callback"), "called@example.com")["called@example.com"];
            CallbackEvents reader = new CallbackEvents { URL = Url, Username = User, Password = Pass, TransactionID = id };

            reader.GetTransactionalCallbackEvent();
            reader.GetTransactionalCallbackEvent();

            CallbackEvents read = reader.ReturnData.Single();
            Assert.Equal("Successful", read.TransactionStatus);
            Assert.Equal(id, read.CallbackEventTransID);
            Assert.Equal("sent", read.CallbackEventType);
            Assert.Equal("http://127.0.0.1:9/hook", read.CallbackEventURL);
        }

        [Fact]
        public void ListTransactionalCallbackEventListsTheEvents()
        {
            SettingsWithCallbacks().CreateTransactionalSetting();
            string id = Send(UniqueName("callbacks"), "listed-event@example.com")["listed-event@example.com"];
            // Limit 1 with callback_event_id descending returns only the newest event. Tests run
            // one at a time, so that is the event for the mail just sent.
            CallbackEvents lister = new CallbackEvents { URL = Url, Username = User, Password = Pass, Limit = 1 };
            lister.OrderBy.Add("callback_event_id", CallbackEvents.OrderDirection.DESC);

            lister.ListTransactionalCallbackEvent();
            lister.ListTransactionalCallbackEvent();

            Assert.Equal(id, lister.ReturnData.Single().CallbackEventTransID);
        }

        [Fact]
        public void GetTransactionalGroupReadsItsTotals()
        {
            string name = UniqueName("group");
            string id = Send(name, "g1@example.com", "g2@example.com")["g1@example.com"];
            // The mail read back supplies the group id, and its send time is compared with the
            // group's last send date.
            Mails mail = ReadMail(id);
            Groups reader = new Groups { URL = Url, Username = User, Password = Pass, GroupID = mail.GroupID };

            reader.GetTransactionalGroup();
            reader.GetTransactionalGroup();

            Groups group = reader.ReturnData.Single();
            Assert.Equal("Successful", group.TransactionStatus);
            Assert.Equal(name, group.GroupName);
            // One send to two recipients puts both mails in the same group, so TotalSent is 2.
            Assert.Equal(2, group.TotalSent);
            Assert.Equal(mail.DateSent, group.LastSendDate);
            Assert.Equal("0", group.TotalLinkClicks);
            // LastMonthMonth names the previous UTC month as yyyy-MM, and this group sent nothing
            // then, so that month's total is 0.
            Assert.Equal(DateTime.UtcNow.AddMonths(-1).ToString("yyyy-MM"), group.LastMonthMonth);
            Assert.Equal("0", group.LastMonthTotalSent);
        }

        [Fact]
        public void ListTransactionalGroupsSearchesByName()
        {
            string name = UniqueName("searched");
            Send(name, "s1@example.com", "s2@example.com");
            Send(UniqueName("other"), "o1@example.com");
            // Dropping the first three characters of the name shows that GroupName matches part of
            // a name. The random suffix keeps the other group out, so exactly one group with its
            // two sends remains.
            Groups lister = new Groups { URL = Url, Username = User, Password = Pass, GroupName = name.Substring(3) };
            lister.OrderBy.Add("id", Groups.OrderDirection.DESC);
            lister.OrderBy.Add("name", Groups.OrderDirection.ASC);

            lister.ListTransactionalGroups();
            lister.ListTransactionalGroups();

            Groups group = lister.ReturnData.Single();
            Assert.Equal(name, group.GroupName);
            Assert.Equal(2, group.TotalSent);
        }

        [Fact]
        public void GetTransactionalStatsSummaryReadsTheSummaryOfAMail()
        {
            // The summary is looked up by one transaction id but counts the whole group. Both
            // recipients give StatTotalSent 2, and StatGroupID comes back as a string equal to the
            // mail's group id.
            string id = Send(UniqueName("stats"), "st1@example.com", "st2@example.com")["st2@example.com"];
            StatsSummary reader = new StatsSummary { URL = Url, Username = User, Password = Pass, TransactionID = id };

            reader.GetTransactionalStatsSummary();
            reader.GetTransactionalStatsSummary();

            StatsSummary summary = reader.ReturnData.Single();
            Assert.Equal("Successful", summary.TransactionStatus);
            Assert.Equal("2", summary.StatTotalSent);
            Assert.Equal(Today, summary.StatDay);
            Assert.Equal(ReadMail(id).GroupID.ToString(), summary.StatGroupID);
        }

        [Fact]
        public void ListTransactionalStatsSummariesFiltersByDay()
        {
            string id = Send(UniqueName("daily"), "d1@example.com")["d1@example.com"];
            string group = ReadMail(id).GroupID.ToString();
            // Each query runs twice on a fresh client and keeps only this group's rows, because
            // day filters also match stats from other tests. Limit 1000 leaves room for those
            // rows.
            Func<Action<StatsSummary>, StatsSummary[]> list = filter =>
            {
                StatsSummary lister = new StatsSummary { URL = Url, Username = User, Password = Pass, Limit = 1000 };
                filter(lister);
                lister.ListTransactionalStatsSummaries();
                lister.ListTransactionalStatsSummaries();
                return lister.ReturnData.Where(s => s.StatGroupID == group).ToArray();
            };
            // The days use the same UTC yyyy-MM-dd format as Today, so yesterday and tomorrow
            // bracket it.
            string yesterday = DateTime.UtcNow.AddDays(-1).ToString("yyyy-MM-dd"), tomorrow = DateTime.UtcNow.AddDays(1).ToString("yyyy-MM-dd");

            Assert.Equal("1", list(s => { s.OrderBy.Add("tstat_id", StatsSummary.OrderDirection.DESC); s.OrderBy.Add("tstat_day", StatsSummary.OrderDirection.ASC); }).Single().StatTotalSent);
            // FilterDay is a list of exact days: including Today finds the group's row, while
            // yesterday alone does not.
            Assert.Single(list(s => s.FilterDay = new ArrayList { yesterday, Today }));
            Assert.Empty(list(s => s.FilterDay = new ArrayList { yesterday }));
            // A range from yesterday to tomorrow finds the row, but a range starting on Today
            // finds nothing, so a row dated on the start day is not matched.
            Assert.Single(list(s => s.FilterDayBetween.Add(yesterday, tomorrow)));
            Assert.Empty(list(s => s.FilterDayBetween.Add(Today, tomorrow)));
        }

        [Fact]
        public void CreateTransactionalMailChecksItsInput()
        {
            // With FromEmail cleared and no ReplyEmail, the send fails the sender check. The next
            // case shows that a ReplyEmail alone is enough.
            Mails noSender = Mail("x@example.com");
            noSender.FromEmail.Clear();
            Assert.Contains("From or Reply email is required", noSender.CreateTransactionalMail());

            Mails replyOnly = Mail("x@example.com");
            replyOnly.FromEmail.Clear();
            replyOnly.ReplyEmail.Add("reply@example.com", "Reply");
            replyOnly.CreateTransactionalMail();
            Assert.Equal("Successful", replyOnly.ReturnData.Single().TransactionStatus);

            // Mail called with no addresses produces a mail with no recipient.
            Assert.Contains("To email is required", Mail().CreateTransactionalMail());

            Mails noSubject = Mail("x@example.com");
            noSubject.Subject = "";
            Assert.Contains("Subject is required", noSubject.CreateTransactionalMail());

            // An attachment path that does not exist makes the send return an error text and put
            // one Error item in ReturnData instead of throwing.
            Mails unreadable = Mail("x@example.com");
            unreadable.Attachments.Add("missing", Path.Combine(Path.GetTempPath(), "no-such-file.pdf"));
            Assert.StartsWith("An error occurred, please check that all the files exist", unreadable.CreateTransactionalMail());
            Assert.Equal("Error", unreadable.ReturnData.Single().TransactionStatus);
        }

        [Fact]
        public void MissingTransactionIdIsReportedWithoutCalling()
        {
            // Each client checks its TransactionID before any request, and StatsSummary words its
            // message differently.
            Assert.Equal("A transaction id must be supplied", new Mails { URL = Url, Username = User, Password = Pass }.GetTransactionalMail());
            Assert.Equal("A transaction id must be supplied", new CallbackEvents { URL = Url, Username = User, Password = Pass }.GetTransactionalCallbackEvent());
            Assert.Equal("Transactional id is required", new StatsSummary { URL = Url, Username = User, Password = Pass }.GetTransactionalStatsSummary());
        }

        [Fact]
        public void UnknownIdsReachTheErrorBranch()
        {
            // An unknown id still yields one item in ReturnData, carrying Error status and the
            // server's reason in TransactionStatusAdditional.
            Mails mail = new Mails { URL = Url, Username = User, Password = Pass, TransactionID = "no-such-transaction" };
            mail.GetTransactionalMail();
            Assert.Equal("Error", mail.ReturnData.Single().TransactionStatus);
            Assert.Equal("Transactional mail not found", mail.ReturnData[0].TransactionStatusAdditional);

            StatsSummary summary = new StatsSummary { URL = Url, Username = User, Password = Pass, TransactionID = "no-such-transaction" };
            summary.GetTransactionalStatsSummary();
            Assert.Equal("Transactional mail not found", summary.ReturnData.Single().TransactionStatusAdditional);

            // Groups follows the same pattern for a group id that the server does not find.
            Groups group = new Groups { URL = Url, Username = User, Password = Pass, GroupID = 99999 };
            group.GetTransactionalGroup();
            Assert.Equal("Error", group.ReturnData.Single().TransactionStatus);
            Assert.Equal("Transactional group not found", group.ReturnData[0].TransactionStatusAdditional);
        }
    }
}
