/*
 * Calls a REST email service using the instance's URL, Version, Username and Password. One method
 * fetches a page of emails and turns each JSON record into a new Emails object; the other posts a
 * message id to trigger a send. Both check the URL first, then the credentials, before making any
 * request. Both return the response text, or a validation message, rather than parsed objects.
 * Parsed results go into ReturnData, and success or failure is written to TransactionStatus,
 * either on the returned items or on this instance.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;

namespace ZenteRio.Emails
{
    public partial class Emails
    {
        #region LIST
        /// <summary>
        /// Sends a GET with page, count and ordering parameters, cleans the reply text, then reads
        /// each element of the "collection" array from its "data" object. The return value is the
        /// cleaned response string, not the list. The mapped items are placed in ReturnData.
        /// </summary>
        public string ListEmails()
        {
            // The URL is checked before the credentials, so a missing URL is reported first.
            // Validation failures only return a message. They do not set TransactionStatus or
            // touch ReturnData.
            if (string.IsNullOrEmpty(URL))
            {
                return "URL Required.";
            }
            // The address is joined as is. For example, Version "1" gives URL + "/api/1/emails".
            string RequestURL = this.URL + "/api/" + Version + "/emails";

            if (Username == "" || Password == "")
            {
                return "Username and Password are required.";
            }

            // page and count are always sent, taken from Page and Limit, even when these still
            // hold their defaults.
            Dictionary<string, object> _queryStringParams = new Dictionary<string, object>();
            _queryStringParams.Add("page", this.Page);
            _queryStringParams.Add("count", this.Limit);
            // Only the first OrderBy entry is sent; later entries find the keys taken.
            foreach(var _pair in OrderBy)
            {
                _queryStringParams.TryAdd("order", _pair.Key);
                _queryStringParams.TryAdd("direction", _pair.Value);
            }

            // The response body is used directly, with no status check. An error reply therefore
            // reaches the JSON parse below and fails there.
            var _returnString = ZenteRio.Services.REST.Get(RequestURL, this.Username, this.Password, "", _queryStringParams, "Json"); 
           
            // Remove escape sequences
            _returnString = Regex.Replace(_returnString, @"\\n", String.Empty);
            // Each pattern matches a backslash followed by the letter, which is the JSON escape
            // text, not an actual control character. Field values such as html_original therefore
            // lose their escaped line breaks and tabs. Raw control characters in the text are left
            // as they are.
            _returnString = Regex.Replace(_returnString, @"\\r", String.Empty);
            _returnString = Regex.Replace(_returnString, @"\\t", String.Empty);
        
            try 
            {
                // Text that is not JSON makes Parse throw, and the catch below records the
                // message.
                JObject _jsonData = JObject.Parse(_returnString);
                // If "collection" is missing, the cast yields null and the Count read throws. If
                // it is not an array, the cast itself throws. Either way this happens before
                // ReturnData is replaced, so ReturnData keeps its earlier contents.
                JArray itemsArray = (JArray)_jsonData["collection"];

                // ReturnData is replaced only once a parsable collection has been found.
                ReturnData = new List<Emails>();
                for(int i=0; i<itemsArray.Count; i++)
                {
                    Emails itm = new Emails();

                    // The explicit int? conversion gives null for a missing key or a JSON null.
                    // Text that is not a number throws, which fails the whole list.
                    itm.MessageID = (int?)_jsonData["collection"][i]["data"]["id"];
                    // The string conversion gives null when the key is missing or null.
                    itm.Hash = (string)_jsonData["collection"][i]["data"]["hash"];

                    MessageType msgType;
                    // Enum names are matched against the lower-cased text, as the enum members
                    // are lower-case; a missing key makes ToString throw on null,
                    // failing the whole list, while an unknown value just leaves the property at
                    // its default.
                    if(Enum.TryParse<MessageType>(_jsonData["collection"][i]["data"]["type"].ToString().ToLower(), out msgType))
                    {
                        itm.MessageTypes = msgType;    
                    }      
                    itm.MessageCampaignName = (string)_jsonData["collection"][i]["data"]["campaign_name"];
                    itm.MessageSubject = (string)_jsonData["collection"][i]["data"]["subject"];
                    itm.MessageFromEmail = (string)_jsonData["collection"][i]["data"]["from_email"];
                    itm.MessageFromName = (string)_jsonData["collection"][i]["data"]["from_name"];
                    itm.MessageReplyEmail = (string)_jsonData["collection"][i]["data"]["reply_email"];
                    itm.HTMLOriginal = (string)_jsonData["collection"][i]["data"]["html_original"];
                    // The plain-text body is read from the text_prepared field.
                    itm.TextOriginal = (string)_jsonData["collection"][i]["data"]["text_prepared"];
                    YesNoValue enumYesNo;
                    // enumYesNo is reused for every yes/no flag. A failed TryParse skips the
                    // assignment, so a value left over from an earlier flag is never copied into
                    // this property. Numeric text such as "3" also parses, even when no member has
                    // that value.
                    if(Enum.TryParse<YesNoValue>(_jsonData["collection"][i]["data"]["is_html_fetch_from_url"].ToString().ToLower(), out enumYesNo))
                    {
                        itm.FetchHTMLFromURL = enumYesNo;    
                    }
                    itm.FetchHTMLURLAddress = (string)_jsonData["collection"][i]["data"]["html_fetch_url"];
                    FetchHTMLURLWhen enumFetchHTML;
                    if(Enum.TryParse<FetchHTMLURLWhen>(_jsonData["collection"][i]["data"]["html_fetch_when"].ToString().ToLower(), out enumFetchHTML))
                    {
                        itm.FetchHTMLURLWhenValue = enumFetchHTML;    
                    }
                    if(Enum.TryParse<YesNoValue>(_jsonData["collection"][i]["data"]["is_text_fetch_from_url"].ToString().ToLower(), out enumYesNo))
                    {
                        itm.FetchTextFromURL = enumYesNo;    
                    }
                    itm.FetchTextURLAddress = (string)_jsonData["collection"][i]["data"]["text_fetch_url"];
                    FetchTextURLWhen enumFetchTextURLWhen;
                    if(Enum.TryParse<FetchTextURLWhen>(_jsonData["collection"][i]["data"]["text_fetch_when"].ToString().ToLower(), out enumFetchTextURLWhen))
                    {
                        itm.FetchTextURLWhenValue = enumFetchTextURLWhen;    
                    }
                    if(Enum.TryParse<YesNoValue>(_jsonData["collection"][i]["data"]["is_copy_text_auto"].ToString().ToLower(), out enumYesNo))
                    {
                        itm.MessageIsCopyText = enumYesNo;    
                    }
                    // list_ids is kept as a single string. If the service sent an array here, the
                    // string conversion would throw and the catch would take over.
                    itm.ListIDs = (string)_jsonData["collection"][i]["data"]["list_ids"];
                    itm.MessageFilterId = (int?)_jsonData["collection"][i]["data"]["filter_id"];
                    itm.MessageTemplateID = (int?)_jsonData["collection"][i]["data"]["template_id"];
                    // Dates are kept as the raw integers from the reply; nothing converts them to
                    // DateTime.
                    itm.DateCreated = (int?)_jsonData["collection"][i]["data"]["create_date"];
                    if(Enum.TryParse<YesNoValue>(_jsonData["collection"][i]["data"]["is_scheduled"].ToString().ToLower(), out enumYesNo))
                    {
                        itm.MessageIsSendScheduled = enumYesNo;    
                    }
                    itm.SendScheduleDate = (int?)_jsonData["collection"][i]["data"]["send_schedule_date"];
                    MessageSendSchedule enumSchedule;
                    if(Enum.TryParse<MessageSendSchedule>(_jsonData["collection"][i]["data"]["scheduled_recurrence"].ToString().ToLower(), out enumSchedule))
                    {
                        itm.MessageSendScheduleValue = enumSchedule;    
                    }
                    itm.SendDate = (int?)_jsonData["collection"][i]["data"]["send_date"];
                    if(Enum.TryParse<YesNoValue>(_jsonData["collection"][i]["data"]["approval_required"].ToString().ToLower(), out enumYesNo))
                    {
                        itm.MessageApprovalRequired = enumYesNo;    
                    }
                    itm.ApprovalRequestDate = (int?)_jsonData["collection"][i]["data"]["approval_request_date"];
                    itm.MessageApprovalName = (string)_jsonData["collection"][i]["data"]["approval_name"];
                    itm.MessageApprovalEmail = (string)_jsonData["collection"][i]["data"]["approval_email"];
                    itm.ApprovalDate = (int?)_jsonData["collection"][i]["data"]["approval_date"];
                    if(Enum.TryParse<YesNoValue>(_jsonData["collection"][i]["data"]["inline_css"].ToString().ToLower(), out enumYesNo))
                    {
                        itm.InlineCss = enumYesNo;    
                    }
                    if(Enum.TryParse<YesNoValue>(_jsonData["collection"][i]["data"]["embed_images"].ToString().ToLower(), out enumYesNo))
                    {
                        itm.MessagesEmbedImages = enumYesNo;    
                    }
                    if(Enum.TryParse<YesNoValue>(_jsonData["collection"][i]["data"]["track_links"].ToString().ToLower(), out enumYesNo))
                    {
                        itm.TrackLinks = enumYesNo;    
                    }
                    if(Enum.TryParse<YesNoValue>(_jsonData["collection"][i]["data"]["track_reads"].ToString().ToLower(), out enumYesNo))
                    {
                        itm.MessagesTrackReads = enumYesNo;    
                    }
                    if(Enum.TryParse<YesNoValue>(_jsonData["collection"][i]["data"]["insert_unsubscribe_link"].ToString().ToLower(), out enumYesNo))
                    {
                        itm.MessagesInsertUnsubscribeLinks = enumYesNo;    
                    }
                    if(Enum.TryParse<YesNoValue>(_jsonData["collection"][i]["data"]["include_analytics"].ToString().ToLower(), out enumYesNo))
                    {
                        itm.MessagesIncludeAnalytics = enumYesNo;    
                    }
                    // The counters are nullable, so a missing counter stays null rather than
                    // becoming zero.
                    itm.TotalSent = (int?)_jsonData["collection"][i]["data"]["total_sent"];
                    itm.TotalFailed = (int?)_jsonData["collection"][i]["data"]["total_failed"];
                    itm.TotalToBeQueued = (int?)_jsonData["collection"][i]["data"]["total_to_be_queued"];
                    itm.TotalQueued = (int?)_jsonData["collection"][i]["data"]["total_queued"];
                    itm.TotalInQueue = (int?)_jsonData["collection"][i]["data"]["total_in_queue"];
                    itm.TotalLinkClicks = (int?)_jsonData["collection"][i]["data"]["total_link_clicks"];
                    itm.TotalLinkClicksUnique = (int?)_jsonData["collection"][i]["data"]["total_link_clicks_unique"];
                    itm.TotalReads = (int?)_jsonData["collection"][i]["data"]["total_reads"];
                    itm.TotalReadsInferred = (int?)_jsonData["collection"][i]["data"]["total_reads_inferred"];
                    itm.TotalReadsUnique = (int?)_jsonData["collection"][i]["data"]["total_reads_unique"];
                    itm.TotalUnsubscribes = (int?)_jsonData["collection"][i]["data"]["total_unsubscribes"];
                    itm.TotalBounces = (int?)_jsonData["collection"][i]["data"]["total_bounces"];
                    itm.TotalBouncesHard = (int?)_jsonData["collection"][i]["data"]["total_bounces_hard"];
                    itm.TotalBouncesSoft = (int?)_jsonData["collection"][i]["data"]["total_bounces_soft"];
                    itm.TotalBouncesPolicy = (int?)_jsonData["collection"][i]["data"]["total_bounces_policy"];
                    itm.TotalBouncesBlacklist = (int?)_jsonData["collection"][i]["data"]["total_bounces_blacklist"];
                    itm.TotalComplaints = (int?)_jsonData["collection"][i]["data"]["total_complaints"];
                    itm.TotalComplaintsReal = (int?)_jsonData["collection"][i]["data"]["total_complaints_real"];
                    itm.TotalComplaintsFBL = (int?)_jsonData["collection"][i]["data"]["total_complaints_fbl"];
                    itm.TotalForwards = (int?)_jsonData["collection"][i]["data"]["total_forwards"];
                    itm.TotalAutoresponders = (int?)_jsonData["collection"][i]["data"]["total_autoresponders"];
                    itm.TotalBouncesUnidentified = (int?)_jsonData["collection"][i]["data"]["total_bounces_unidentified"];
                    itm.SpamDisplayScore = (int?)_jsonData["collection"][i]["data"]["spam_display_score"];
                    MessageStatusValues enumMessageStatus;
                    if(Enum.TryParse<MessageStatusValues>(_jsonData["collection"][i]["data"]["status"].ToString().ToLower(), out enumMessageStatus))
                    {
                        itm.MessageStatusValue = enumMessageStatus;    
                    }
                    MessagePriority enumMessagePriority;
                    if(Enum.TryParse<MessagePriority>(_jsonData["collection"][i]["data"]["priority"].ToString().ToLower(), out enumMessagePriority))
                    {
                        itm.MessagePriorityValue = enumMessagePriority;    
                    }
                    itm.MessageCharacterSet = (string)_jsonData["collection"][i]["data"]["character_set"];
                    itm.ReturnMessageEncoding = (string)_jsonData["collection"][i]["data"]["encoding"];
                    itm.PublicReportURL = (string)_jsonData["collection"][i]["data"]["public_report_url"];
                    itm.ExportReportURL = (string)_jsonData["collection"][i]["data"]["export_report_url"];
                    // Only the items are marked Successful. On success, this instance's own
                    // TransactionStatus is not set.
                    itm.TransactionStatus = "Successful";
                    ReturnData.Add(itm);
                }
                    
            }
            catch(Exception ex)
            {
                // Any failure stops the loop. Items already added stay in ReturnData, and the
                // method still returns the response text, so callers must check TransactionStatus
                // to tell the outcomes apart.
                this.TransactionStatus = ex.Message;
            }

            // This is the text after the escape removal above, not the exact body received.
            return _returnString;
        }
        #endregion
        #region SENDEMAIL
        /// <summary>
        /// Posts the message id to the send action. The reply's item id, or its error fields, are
        /// copied into a single new Emails placed in ReturnData.
        /// </summary>
        public string SendEmail()
        {
            if (string.IsNullOrEmpty(URL))
            {
                return "URL Required.";
            }
            string RequestURL = this.URL + "/api/" + Version + "/email_actions/send";

            if (Username == "" || Password == "")
            {
                return "Username and Password are required.";
            }

            // Unlike the URL and credential checks, a missing id is also written to
            // TransactionStatus, which is then returned.
            if (MessageID == null)
            {
                this.TransactionStatus = "A message id must be supplied";
                return this.TransactionStatus;
            }
            
            // The body is just the id as text; for example, MessageID 42 is sent as "42".
            var _returnString = ZenteRio.Services.REST.Post(RequestURL, this.Username, this.Password, this.MessageID.ToString(), "JSON");
            // This parse runs outside the try, so a reply that is not JSON throws out of
            // SendEmail. In that case ReturnData is left as it was.
            dynamic _jsonReturn = JsonConvert.DeserializeObject(_returnString);
            Emails ret = new Emails();
            // From here on, both branches add ret, so ReturnData ends with exactly one entry.
            ReturnData = new List<Emails>();
            try
            {
                // Through dynamic binding, a missing "item" evaluates to null, and reading id on
                // it throws. The catch then takes the error path.
                ret.MessageID = _jsonReturn.item.id;
                ret.TransactionStatus = "Successful";
                ReturnData.Add(ret);
            }
            catch (Exception ex)
            {
                // If the response has neither "item" nor "error", the exception text is the
                // status.
                try
                {
                    // Inside an existing "error" object, missing members come back as null instead
                    // of throwing. Only a missing "error" itself reaches the inner catch.
                    ret.TransactionStatusCode = _jsonReturn.error.code;
                    ret.TransactionStatus = _jsonReturn.error.message;
                    ret.TransactionStatusAdditional = _jsonReturn.error.additional;
                }
                catch
                {
                    ret.TransactionStatus = ex.Message;
                }
                ReturnData.Add(ret);
            }
            // The caller gets the raw reply; the outcome is read from ReturnData.
            return _returnString;
        }
        #endregion

    }
}
