/*
 * Fetches one email message record from a REST API by message id and copies its fields into a new
 * Emails object, which is stored in ReturnData. It first checks the URL, credentials and message
 * id on the current instance, and returns a plain text message instead of JSON when one is
 * missing. The response is parsed as dynamic JSON. If the message fields can't be read, the error
 * code, message and extra text are copied from the response instead. The raw response text is
 * returned in both cases, so callers read the parsed result from ReturnData.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Xml.Serialization;
using Newtonsoft.Json;

using ZenteRio.Services;

namespace ZenteRio.Emails
{
    public partial class Emails
    {
        /// <summary>
        /// Callers must set URL, Version, Username, Password and MessageID first. The returned
        /// string is either a validation message or the raw response, and its type does not tell
        /// the two apart.
        /// </summary>
        public string GetEmail()
        {
            string ReturnJSON = string.Empty;
            
            // These early returns leave ReturnData untouched, so a list from an earlier call
            // survives.
            if (string.IsNullOrEmpty(this.URL))
            {
                return "URL Required.";
            }

            // The message id is not part of this path; it is passed to REST.Get separately. For
            // example, a Version of 3 appends /api/3/emails to the base URL.
            string RequestURL = this.URL + "/api/" + this.Version + "/emails";

            if (this.Username == "" || this.Password == "")
            {
                return "Username and Password are required.";
            }


            dynamic DataIn;
            Emails EmailData = null;

            // This is the only check that also records its message in TransactionStatus as well as
            // returning it.
            if (this.MessageID == null)
            {
                this.TransactionStatus = "A message id must be supplied";
                return this.TransactionStatus;
            }


            // The response text is kept unchanged because it is also the method's return value.
            ReturnJSON = REST.Get(RequestURL, this.Username, this.Password, this.MessageID.ToString(), "JSON");
            // Untyped deserialization gives a dynamic object whose members are resolved at run
            // time. A missing member or a value that won't convert throws inside the try below
            // rather than here.
            DataIn = Newtonsoft.Json.JsonConvert.DeserializeObject(ReturnJSON);

            EmailData               = new Emails();
            // The list is replaced on every call that gets this far, so it holds at most one
            // entry, or none if both parse attempts fail.
            this.ReturnData         = new List<Emails>();

            try
            {
                // The fields are copied one at a time. If one fails, the fields already assigned
                // stay on EmailData, and the catch reuses that same object.
                EmailData.MessageID                          = DataIn.item.id;
                EmailData.Hash                               = DataIn.item.hash;
                EmailData.MessageTypes                       = DataIn.item.type;
                EmailData.MessageSubject                     = DataIn.item.subject;
                EmailData.MessageFromEmail                   = DataIn.item.from_email;
                EmailData.MessageFromName                    = DataIn.item.from_name;
                EmailData.MessageReplyEmail                  = DataIn.item.reply_email;
                EmailData.HTMLOriginal                       = DataIn.item.html_original;
                EmailData.TextOriginal                       = DataIn.item.text_prepared;
                EmailData.FetchHTMLFromURL                   = DataIn.item.is_html_fetch_from_url;
                EmailData.FetchHTMLURLAddress                = DataIn.item.html_fetch_url;
                EmailData.FetchHTMLURLWhenValue              = DataIn.item.html_fetch_when;
                EmailData.FetchTextFromURL                   = DataIn.item.is_text_fetch_from_url;
                EmailData.FetchTextURLAddress                = DataIn.item.text_fetch_url;
                EmailData.FetchTextURLWhenValue              = DataIn.item.text_fetch_when;
                EmailData.MessageIsCopyText                  = DataIn.item.is_copy_text_auto;
                EmailData.ListIDs                            = DataIn.item.list_ids;
                EmailData.MessageFilterId                    = DataIn.item.filter_id;
                EmailData.MessageTemplateID                  = DataIn.item.template_id;
                EmailData.DateCreated                        = DataIn.item.create_date;
                EmailData.MessageIsSendScheduled             = DataIn.item.is_scheduled;
                EmailData.SendScheduleDate                   = DataIn.item.send_schedule_date;
                EmailData.MessageSendScheduleValue           = DataIn.item.scheduled_recurrence;
                EmailData.SendDate                           = DataIn.item.send_date;
                EmailData.MessageApprovalRequired            = DataIn.item.approval_required;
                EmailData.ApprovalRequestDate                = DataIn.item.approval_request_date;
                EmailData.MessageApprovalName                = DataIn.item.approval_name;
                EmailData.MessageApprovalEmail               = DataIn.item.approval_email;
                EmailData.ApprovalDate                       = DataIn.item.approval_date;
                EmailData.InlineCss                          = DataIn.item.inline_css;
                EmailData.MessagesEmbedImages                = DataIn.item.embed_images;
                EmailData.TrackLinks                         = DataIn.item.track_links;
                EmailData.MessagesTrackReads                 = DataIn.item.track_reads;
                EmailData.MessagesInsertUnsubscribeLinks     = DataIn.item.insert_unsubscribe_link;
                EmailData.MessagesIncludeAnalytics           = DataIn.item.include_analytics;
                EmailData.TotalSent                          = DataIn.item.total_sent;
                EmailData.TotalFailed                        = DataIn.item.total_failed;
                EmailData.TotalToBeQueued                    = DataIn.item.total_to_be_queued;
                EmailData.TotalQueued                        = DataIn.item.total_queued;
                EmailData.TotalInQueue                       = DataIn.item.total_in_queue;
                EmailData.TotalLinkClicks                    = DataIn.item.total_link_clicks;
                EmailData.TotalLinkClicksUnique              = DataIn.item.total_link_clicks_unique;
                EmailData.TotalReads                         = DataIn.item.total_reads;
                EmailData.TotalReadsInferred                 = DataIn.item.total_reads_inferred;
                EmailData.TotalReadsUnique                   = DataIn.item.total_reads_unique;
                EmailData.TotalUnsubscribes                  = DataIn.item.total_unsubscribes;
                EmailData.TotalBounces                       = DataIn.item.total_bounces;
                EmailData.TotalBouncesHard                   = DataIn.item.total_bounces_hard;
                EmailData.TotalBouncesSoft                   = DataIn.item.total_bounces_soft;
                EmailData.TotalBouncesPolicy                 = DataIn.item.total_bounces_policy;
                EmailData.TotalBouncesBlacklist              = DataIn.item.total_bounces_blacklist;
                EmailData.TotalComplaints                    = DataIn.item.total_complaints;
                EmailData.TotalComplaintsReal                = DataIn.item.total_complaints_real;
                EmailData.TotalComplaintsFBL                 = DataIn.item.total_complaints_fbl;
                EmailData.TotalForwards                      = DataIn.item.total_forwards;
                EmailData.TotalAutoresponders                = DataIn.item.total_autoresponders;
                EmailData.TotalBouncesUnidentified           = DataIn.item.total_bounces_unidentified;
                EmailData.SpamDisplayScore                   = DataIn.item.spam_display_score;
                EmailData.MessageStatus                      = DataIn.item.status;
                EmailData.MessagePriorityValue               = DataIn.item.priority;
                EmailData.MessageCharacterSet                = DataIn.item.character_set;
                EmailData.ReturnMessageEncoding              = DataIn.item.encoding;
                // This is reached only after every field has been read without an exception.
                EmailData.TransactionStatus                  = "Successful";

                // The object is added only when the whole copy succeeded.
                this.ReturnData.Add(EmailData);
            }
            catch
            {
                // This is the fallback for an error response that carries an error object in place
                // of item.
                try
                {
                    // EmailData may still hold fields copied before the first attempt failed; only
                    // the status values are overwritten here.
                    EmailData.TransactionStatusCode          = DataIn.error.code;
                    EmailData.TransactionStatus              = DataIn.error.message;
                    EmailData.TransactionStatusAdditional    = DataIn.error.additional;

                    // The object is added only if all three error values could be read; otherwise
                    // the empty catch leaves ReturnData empty.
                    this.ReturnData.Add(EmailData);
                }
                catch
                {

                }
            }

            // The response is returned whether parsing succeeded or not, so success has to be
            // judged from ReturnData and its TransactionStatus.
            return ReturnJSON;
        }
    }
}
