/*
 * Builds a create-email request from this instance's properties, posts it to the REST API and
 * records the outcome. CreateEmail checks the connection settings and list ids first. It then
 * turns each property that has been set into a form field named for the service, adds attachments
 * as indexed base64 file fields, and posts everything with Services.REST.Post. The result comes
 * back two ways: the raw reply string is returned, and ReturnData is rebuilt from the parsed reply
 * or from the error, while TransactionStatus on the instance holds the request status.
 */
using System;
using System.Collections.Generic;

namespace ZenteRio.Emails
{
    /// <summary>
    /// Class for handling all email functions REST API
    /// </summary>
    public partial class Emails
    {
        /// <summary>
        /// Creates and Sends an email. If the email has a schedule start date the email will be scheduled to send at the specified date and time.
        /// </summary>
        /// <returns>JSON containing the messages ID and hash.</returns>
        public string CreateEmail()
        {
            // These configuration failures return a plain message instead of JSON and leave
            // ReturnData and TransactionStatus as they were, so callers must inspect the returned
            // string.
            if (string.IsNullOrEmpty(URL))
                return "URL Required.";
            string RequestURL = URL + "/api/" + Version + "/emails";
            if (Username == "" || Password == "")
                return "Username and Password are required.";
            // Missing lists are reported on both channels: TransactionStatus on this instance, and
            // a one-item ReturnData whose entry carries the same text. The return value is only a
            // generic "Error occurred".
            if (string.IsNullOrEmpty(ListIDs))
            {
                Emails ErrorEmail = new Emails();
                ReturnData = new List<Emails>();
                TransactionStatus = "At least one list ID must be supplied";
                ErrorEmail.TransactionStatus = "At least one list ID must be supplied";
                ReturnData.Add(ErrorEmail);
                return "Error occurred";
            }

            // Keys are the service's form field names, and each optional string is added only when
            // it is neither null nor empty, so unset text is left out rather than sent blank.
            Dictionary<string, object> Data = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(ListIDs))
                Data.Add("list_ids", ListIDs);
            if (!string.IsNullOrEmpty(MessageCampaignName))
                Data.Add("campaign_name", MessageCampaignName);
            if (!string.IsNullOrEmpty(MessageSubject))
                Data.Add("subject", MessageSubject);
            if (!string.IsNullOrEmpty(MessageFromEmail))
                Data.Add("from_email", MessageFromEmail);
            if (!string.IsNullOrEmpty(MessageFromName))
                Data.Add("message_from_name", MessageFromName);
            if (!string.IsNullOrEmpty(MessageReplyEmail))
                Data.Add("message_reply_email", MessageReplyEmail);
            if (!string.IsNullOrEmpty(HTMLOriginal))
                Data.Add("html_original", HTMLOriginal);
            if (!string.IsNullOrEmpty(TextOriginal))
                Data.Add("text_prepared", TextOriginal);
            // Yes/no and enum options are sent only when set away from NA,
            // leaving the service's defaults in place for the rest.
            if (FetchHTMLFromURL != YesNoValue.NA)
                Data.Add("message_is_html_fetch_from_url", FetchHTMLFromURL);
            if (!string.IsNullOrEmpty(FetchHTMLURLAddress))
                Data.Add("message_html_fetch_url", FetchHTMLURLAddress);
            if (FetchHTMLURLWhenValue != FetchHTMLURLWhen.NA)
                Data.Add("message_html_fetch_when", FetchHTMLURLWhenValue);
            if (FetchTextFromURL != YesNoValue.NA)
                Data.Add("message_is_text_fetch_from_url",FetchTextFromURL);
            if (!string.IsNullOrEmpty(FetchTextURLAddress))
                Data.Add("message_text_fetch_url", FetchTextURLAddress);
            if (FetchTextURLWhenValue != FetchTextURLWhen.NA)
                Data.Add("message_text_fetch_when", FetchTextURLWhenValue);
            if (MessageIsCopyText != YesNoValue.NA)
                Data.Add("is_copy_text_auto", MessageIsCopyText);
            // Ids use -1 to mean unset, so zero is still sent; for example, MessageFilterId 0 adds
            // message_filter_id, while -1 leaves it out.
            if (MessageFilterId > -1)
                Data.Add("message_filter_id", MessageFilterId);
            if (MessageTemplateID > -1)
                Data.Add("message_template_id", MessageTemplateID);
            if (MessageIsSendScheduled != YesNoValue.NA)
                Data.Add("message_is_send_scheduled", MessageIsSendScheduled);
            // The schedule date is sent whenever it is not null, whatever MessageIsSendScheduled
            // holds.
            if (SendScheduleDate != null)
                Data.Add("send_schedule_date", SendScheduleDate);
            if (MessageSendScheduleValue != MessageSendSchedule.NA)
                Data.Add("message_send_schedule_recurrence", MessageSendScheduleValue);
            if (MessageApprovalRequired != YesNoValue.NA)
                Data.Add("message_approval_required", MessageApprovalRequired);
            if (!string.IsNullOrEmpty(MessageApprovalName))
                Data.Add("message_approval_name", MessageApprovalName);
            if (!string.IsNullOrEmpty(MessageApprovalEmail))
                Data.Add("message_approval_email", MessageApprovalEmail);
            if (InlineCss != YesNoValue.NA)
                Data.Add("inline_css", InlineCss);
            if (MessagesEmbedImages != YesNoValue.NA)
                Data.Add("embed_images", MessagesEmbedImages);
            if (TrackLinks != YesNoValue.NA)
                Data.Add("message_track_links", TrackLinks);
            if (MessagesTrackReads != YesNoValue.NA)
                Data.Add("message_track_reads", MessagesTrackReads);
            if (MessagesInsertUnsubscribeLinks != YesNoValue.NA)
                Data.Add("message_insert_unsubscribe_link", MessagesInsertUnsubscribeLinks);
            if (MessagesCanSpamFooter != YesNoValue.NA)
                Data.Add("message_can_spam_footer", MessagesCanSpamFooter);
            if (MessagesIncludeAnalytics != YesNoValue.NA)
                Data.Add("message_include_analytics", MessagesIncludeAnalytics);
            if (MessagePriorityValue != MessagePriority.NA)
                Data.Add("message_priority", MessagePriorityValue);
            if (!string.IsNullOrEmpty(MessageCharacterSet))
                Data.Add("message_character_set", MessageCharacterSet);
            if (MessageEncodingValue != MessageEncodingValues.NA)
                Data.Add("message_encoding", MessageEncodingValue);
            // i counts the attachments actually added and becomes the index in the files[i][...]
            // field names.
            int i = 0;
            // Each Attachments entry maps a display name (key) to a file path (value), and the
            // file is read whole and sent base64-encoded.
            foreach (KeyValuePair<string, string> a in Attachments)
            {
                try
                {
                    Byte[] fileBytes = System.IO.File.ReadAllBytes(a.Value);
                    string base64 = Convert.ToBase64String(fileBytes);
                    System.IO.FileInfo fi = new System.IO.FileInfo(a.Value);
                    // The sent filename is the key plus the path's extension; for example, key
                    // "Report" with path "C:\docs\q1.pdf" gives "Report.pdf" under
                    // files[0][filename].
                    Data.Add("files[" + i + "][filename]", a.Key + fi.Extension);
                    Data.Add("files[" + i + "][content]", base64);
                    i += 1;
                }
                catch
                {
                    // Any read failure stops the whole call before anything is posted and replaces
                    // ReturnData with one error entry, so attachments already encoded are dropped.
                    Emails ErrorEmail = new Emails();
                    ReturnData = new List<Emails>();
                    ErrorEmail.TransactionStatus = "Error";
                    ErrorEmail.TransactionStatusAdditional = "An error occurred, please check that all the files exist, and security settings are correct.";
                    ReturnData.Add(ErrorEmail);
                    return "An error occurred, please check that all the files exist, and security settings are correct.";
                }
            }

            // Post returns the raw response body, and the outcome is read separately from
            // REST.RESTStatus right after the call.
            string JSON = Services.REST.Post(RequestURL, Username, Password, Data, "JSON");
            TransactionStatus = Services.REST.RESTStatus;
            Emails EmailData = new Emails();
            // ReturnData is reset here, so when the status is not "OK" it ends up empty while the
            // raw JSON is still returned.
            ReturnData = new List<Emails>();
            if (TransactionStatus == "OK")
            {
                // The reply is parsed dynamically, so a reply without an item makes the first
                // member access below throw, which sends control to the error mapping.
                dynamic data = Newtonsoft.Json.JsonConvert.DeserializeObject(JSON);
                try
                {
                    // Only these fields of the returned item are copied into the new entry, and
                    // this instance's own properties keep the values that were sent.
                    EmailData.MessageID = data.item.id;
                    EmailData.Hash = data.item.hash;
                    EmailData.MessageTypes = data.item.type;
                    EmailData.MessageSubject = data.item.subject;
                    EmailData.MessageFromEmail = data.item.from_email;
                    EmailData.MessageReplyEmail = data.item.reply_email;
                    EmailData.HTMLOriginal = data.item.html_original;
                    EmailData.TextOriginal = data.item.text_prepared;
                    EmailData.MessageIsCopyText = data.item.is_copy_text_auto;
                    EmailData.DateCreated = data.item.create_date;
                    EmailData.MessageStatus = data.item.status;
                    EmailData.TransactionStatus = "Successful";
                    ReturnData.Add(EmailData);
                }
                catch (Exception ex)
                {
                    // If the reply has neither item nor error, the exception text is the status.
                    try
                    {
                        // The code is assigned before the message, so if error.message is missing
                        // the code may already be set while the status falls back to the exception
                        // text.
                        EmailData.TransactionStatusCode = data.error.code;
                        EmailData.TransactionStatus = data.error.message;
                    }
                    catch
                    {
                        EmailData.TransactionStatus = ex.Message;
                    }
                    try
                    {
                        // The additional detail is optional, so its absence is ignored and the
                        // field stays unset.
                        EmailData.TransactionStatusAdditional = data.error.additional;
                    }
                    catch
                    {
                    }
                    ReturnData.Add(EmailData);
                }
            }
            // Every path that reaches the post returns the raw response body, whether or not
            // parsing succeeded.
            return JSON;
        }
    }
}
