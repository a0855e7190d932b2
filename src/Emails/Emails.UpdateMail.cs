/*
 * Sends a partial update of an existing email campaign and parses the reply. The method checks the
 * connection settings and MessageID, then copies only the settings the caller has set into a
 * dictionary and sends it with Services.REST.Put. It stores the REST status on this instance and
 * reads the JSON reply into a new Emails object, which it puts in ReturnData. If the reply has no
 * readable item, the error code and message are read instead. This instance serves as both the
 * request (its properties) and the result holder (TransactionStatus and ReturnData), and the raw
 * response string is returned to the caller.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using ZenteRio.Services;

namespace ZenteRio.Emails
{
    public partial class Emails
    {
        /// <summary>
        /// Updates an existing email campaign.
        /// </summary>
        /// <returns>String</returns>
        public string UpdateMail()
        {

            // This check returns a plain message rather than JSON, and TransactionStatus is left
            // unchanged, unlike the MessageID check below.
            if (String.IsNullOrEmpty(URL) == true)
            {
                return "URL Required.";
            }

            // For example, with Version "v1" the address becomes URL + "/api/v1/emails". The
            // message id is not added here; it is passed to Put as its own argument.
            string RequestURL = URL + "/api/" + Version + "/emails";

            if (Username == "" || Password == "")
            {
                return "Username and Password are required.";
            }

            // The keys are the request's field names. Each key is added at most once, so
            // Dictionary.Add never sees a duplicate. Settings that are not set are left out of the
            // body entirely.
            Dictionary<string, object> oSettings = new Dictionary<string, object>();            

            // This check sets TransactionStatus as well as returning the message, so callers that
            // only read TransactionStatus also see the failure.
            if (MessageID == null)
            {
                TransactionStatus = "A message id must be provided.";
                return TransactionStatus;
            }

            // String settings are sent only when they are non-null and non-empty, so an empty
            // string cannot be used through this method to send a blank value.
            if (String.IsNullOrEmpty(MessageCampaignName) == false)
            {
                oSettings.Add("campaign_name", MessageCampaignName);
            }

            if (String.IsNullOrEmpty(MessageSubject) == false)
            {
                oSettings.Add("subject", MessageSubject);
            }

            if (String.IsNullOrEmpty(MessageFromEmail) == false)
            {
                oSettings.Add("from_email", MessageFromEmail);
            }

            if (String.IsNullOrEmpty(MessageFromName) == false)
            {
                oSettings.Add("message_from_name", MessageFromName);
            }

            if (String.IsNullOrEmpty(MessageReplyEmail) == false)
            {
                oSettings.Add("message_reply_email", MessageReplyEmail);
            }

            if (String.IsNullOrEmpty(HTMLOriginal) == false)
            {
                oSettings.Add("html_original", HTMLOriginal);
            }

            if (String.IsNullOrEmpty(TextOriginal) == false)
            {
                // TextOriginal is sent under "text_prepared" and read back from the same key
                // further down, so the value round-trips under that name.
                oSettings.Add("text_prepared", TextOriginal);
            }

            // NA means "not set" for these enum settings; any other value is sent as is.
            if (FetchHTMLFromURL != YesNoValue.NA)
            {
                oSettings.Add("message_is_html_fetch_from_url", FetchHTMLFromURL);
            }

            if (String.IsNullOrEmpty(FetchHTMLURLAddress) == false)
            {
                oSettings.Add("message_html_fetch_url", FetchHTMLURLAddress);
            }

            if (FetchHTMLURLWhenValue != FetchHTMLURLWhen.NA)
            {
                oSettings.Add("message_html_fetch_when", FetchHTMLURLWhenValue);
            }

            if (FetchTextFromURL != YesNoValue.NA)
            {
                oSettings.Add("message_is_text_fetch_from_url", FetchTextFromURL);
            }

            if (String.IsNullOrEmpty(FetchTextURLAddress) == false)
            {
                oSettings.Add("message_text_fetch_url", FetchTextURLAddress);
            }

            if (FetchTextURLWhenValue != FetchTextURLWhen.NA)
            {
                oSettings.Add("message_text_fetch_when", FetchTextURLWhenValue);
            }

            if (MessageIsCopyText != YesNoValue.NA)
            {
                oSettings.Add("is_copy_text_auto", MessageIsCopyText);
            }

            if (String.IsNullOrEmpty(ListIDs) == false)
            {
                oSettings.Add("list_ids", ListIDs);
            }

            // For numeric ids, any value below zero means "not set". For example, -1 is left out,
            // while 0 passes the check and is sent as 0.
            if (MessageFilterId > -1)
            {
                oSettings.Add("message_filter_id", MessageFilterId);
            }

            if (MessageTemplateID > -1)
            {
                oSettings.Add("message_template_id", MessageTemplateID);
            }

            if (MessageIsSendScheduled != YesNoValue.NA)
            {
                oSettings.Add("message_is_send_scheduled", MessageIsSendScheduled);
            }

            // Any non-null SendScheduleDate is sent without any other check on its value.
            if (SendScheduleDate != null)
            {
                oSettings.Add("send_schedule_date", SendScheduleDate);
            }

            if (MessageSendScheduleValue != MessageSendSchedule.NA)
            {
                oSettings.Add("message_send_schedule_recurrence", MessageSendScheduleValue);
            }

            if (MessageApprovalRequired != YesNoValue.NA)
            {
                oSettings.Add("message_approval_required", MessageApprovalRequired);
            }

            if (String.IsNullOrEmpty(MessageApprovalName) == false)
            {
                oSettings.Add("message_approval_name", MessageApprovalName);
            }

            if (String.IsNullOrEmpty(MessageApprovalEmail) == false)
            {
                oSettings.Add("message_approval_email", MessageApprovalEmail);
            }

            if (InlineCss != YesNoValue.NA)
            {
                oSettings.Add("inline_css", InlineCss);
            }

            if (MessagesEmbedImages != YesNoValue.NA)
            {
                oSettings.Add("message_embed_images", MessagesEmbedImages);
            }

            if (TrackLinks != YesNoValue.NA)
            {
                oSettings.Add("message_track_links", TrackLinks);
            }

            if (MessagesTrackReads != YesNoValue.NA)
            {
                oSettings.Add("message_track_reads", MessagesTrackReads);
            }

            if (MessagesInsertUnsubscribeLinks != YesNoValue.NA)
            {
                oSettings.Add("message_insert_unsubscribe_link", MessagesInsertUnsubscribeLinks);
            }

            if (MessagesCanSpamFooter != YesNoValue.NA)
            {
                oSettings.Add("message_can_spam_footer", MessagesCanSpamFooter);
            }

            if (MessagesIncludeAnalytics != YesNoValue.NA)
            {
                oSettings.Add("message_include_analytics", MessagesIncludeAnalytics);
            }

            if (MessagePriorityValue != MessagePriority.NA)
            {
                oSettings.Add("message_priority", MessagePriorityValue);
            }

            if (String.IsNullOrEmpty(MessageCharacterSet) == false)
            {
                oSettings.Add("message_character_set", MessageCharacterSet);
            }

            if (MessageEncodingValue != MessageEncodingValues.NA)
            {
                oSettings.Add("message_encoding", MessageEncodingValue);
            }

            // The call must come after every setting has been added. RESTStatus is read on the
            // very next line, so no other REST call may happen between the two.
            string sJSONResponse = Services.REST.Put(RequestURL, Username, Password, MessageID.ToString(), oSettings, "JSON");

            // This overwrites any earlier status on this instance with the REST status before the
            // reply is parsed. The "Successful" text below goes only on the new object.
            TransactionStatus = Services.REST.RESTStatus;

            // This parse sits outside the try blocks, so a reply that is not valid JSON throws to
            // the caller, and ReturnData is left as it was before the call.
            dynamic JSONData = JsonConvert.DeserializeObject(sJSONResponse);

            // The parsed result goes into a separate instance, not into this one; callers read it
            // from ReturnData.
            Emails NewEmails = new Emails();

            // ReturnData is replaced on every call that gets this far. It stays empty if neither
            // the item nor the error object can be read.
            ReturnData = new List<Emails>();

            try
            {
                // With dynamic access, a reply without "item" yields null, and reading .id from it
                // throws, which jumps to the catch. A value that cannot convert to the property's
                // type throws the same way. Because assignments run in order, fields set before
                // the failure remain on NewEmails.
                NewEmails.MessageID = JSONData.item.id;
                NewEmails.Hash = JSONData.item.hash;
                NewEmails.MessageTypes = JSONData.item.type;
                NewEmails.MessageCampaignName = JSONData.item.campaign_name;
                NewEmails.MessageSubject = JSONData.item.subject;
                NewEmails.MessageFromEmail = JSONData.item.from_email;
                NewEmails.MessageFromName = JSONData.item.from_name;
                NewEmails.MessageReplyEmail = JSONData.item.reply_email;

                NewEmails.HTMLOriginal = JSONData.item.html_original;
                NewEmails.TextOriginal = JSONData.item.text_prepared;

                // The reply uses shorter names than the request keys, for example
                // "is_html_fetch_from_url" instead of "message_is_html_fetch_from_url", so each
                // side must be changed separately.
                NewEmails.FetchHTMLFromURL = JSONData.item.is_html_fetch_from_url;
                NewEmails.FetchHTMLURLAddress = JSONData.item.html_fetch_url;
                NewEmails.FetchHTMLURLWhenValue = JSONData.item.html_fetch_when;

                NewEmails.FetchTextFromURL = JSONData.item.is_text_fetch_from_url;
                NewEmails.FetchTextURLAddress = JSONData.item.text_fetch_url;
                NewEmails.FetchTextURLWhenValue = JSONData.item.text_fetch_when;

                NewEmails.MessageIsCopyText = JSONData.item.is_copy_text_auto;
                NewEmails.ListIDs = JSONData.item.list_ids;
                NewEmails.MessageFilterId = JSONData.item.filter_id;
                NewEmails.MessageTemplateID = JSONData.item.template_id;
                // DateCreated, the approval dates and the totals below are only read from the
                // reply; none of them are sent in the request.
                NewEmails.DateCreated = JSONData.item.create_date;

                NewEmails.MessageIsSendScheduled = JSONData.item.is_scheduled;
                NewEmails.SendScheduleDate = JSONData.item.send_schedule_date;
                NewEmails.MessageSendScheduleValue = JSONData.item.scheduled_recurrence;
                NewEmails.MessageApprovalRequired = JSONData.item.approval_required;
                NewEmails.ApprovalRequestDate = JSONData.item.approval_request_date;
                NewEmails.MessageApprovalName = JSONData.item.approval_name;
                NewEmails.MessageApprovalEmail = JSONData.item.approval_email;
                NewEmails.ApprovalDate = JSONData.item.approval_date;

                NewEmails.InlineCss = JSONData.item.inline_css;
                NewEmails.MessagesEmbedImages = JSONData.item.embed_images;
                NewEmails.TrackLinks = JSONData.item.track_links;
                NewEmails.MessagesTrackReads = JSONData.item.track_reads;
                NewEmails.MessagesInsertUnsubscribeLinks = JSONData.item.insert_unsubscribe_link;
                NewEmails.MessagesIncludeAnalytics = JSONData.item.include_analytics;

                NewEmails.TotalSent = JSONData.item.total_sent;
                NewEmails.TotalFailed = JSONData.item.total_failed;
                NewEmails.TotalToBeQueued = JSONData.item.total_to_be_queued;
                NewEmails.TotalQueued = JSONData.item.total_queued;
                NewEmails.TotalInQueue = JSONData.item.total_in_queue;
                NewEmails.TotalLinkClicks = JSONData.item.total_link_clicks;
                NewEmails.TotalLinkClicksUnique = JSONData.item.total_link_clicks_unique;
                NewEmails.TotalReads = JSONData.item.total_reads;
                NewEmails.TotalReadsInferred = JSONData.item.total_reads_inferred;
                NewEmails.TotalReadsUnique = JSONData.item.total_reads_unique;
                NewEmails.TotalUnsubscribes = JSONData.item.total_unsubscribes;
                NewEmails.TotalBounces = JSONData.item.total_bounces;
                NewEmails.TotalBouncesHard = JSONData.item.total_bounces_hard;
                NewEmails.TotalBouncesSoft = JSONData.item.total_bounces_soft;
                NewEmails.TotalBouncesPolicy = JSONData.item.total_bounces_policy;
                NewEmails.TotalBouncesBlacklist = JSONData.item.total_bounces_blacklist;
                NewEmails.TotalComplaints = JSONData.item.total_complaints;
                NewEmails.TotalComplaintsReal = JSONData.item.total_complaints_real;
                NewEmails.TotalComplaintsFBL = JSONData.item.total_complaints_fbl;
                NewEmails.TotalForwards = JSONData.item.total_forwards;
                NewEmails.TotalAutoresponders = JSONData.item.total_autoresponders;
                NewEmails.TotalBouncesUnidentified = JSONData.item.total_bounces_unidentified;
                NewEmails.SpamDisplayScore = JSONData.item.spam_display_score;
                NewEmails.MessageStatus = JSONData.item.status;
                NewEmails.MessagePriorityValue = JSONData.item.priority;

                NewEmails.MessageCharacterSet = JSONData.item.character_set;
                // The reply's encoding goes into ReturnMessageEncoding, not MessageEncodingValue,
                // which is the property that was sent.
                NewEmails.ReturnMessageEncoding = JSONData.item.encoding;

                // The result is added only after every field above has been read, so a success
                // entry in ReturnData is complete.
                NewEmails.TransactionStatus = "Successful";
                ReturnData.Add(NewEmails);
            }
            catch
            {
                // This fallback reads the reply's error object. It reuses the same NewEmails, so
                // any item fields assigned before the first failure stay on it.
                try
                {
                    NewEmails.TransactionStatusCode = JSONData.error.code;
                    NewEmails.TransactionStatus = JSONData.error.message;
                    NewEmails.TransactionStatusAdditional = JSONData.error.additional;
                    // If the error object is also missing or unreadable, nothing is added and
                    // ReturnData stays empty.
                    ReturnData.Add(NewEmails);
                }
                catch
                {
                    // ignore
                }

            }

            // The raw reply is returned whether or not parsing succeeded; ReturnData and
            // TransactionStatus tell which case happened.
            return sJSONResponse;
        }
        

    }
}
