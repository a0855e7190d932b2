/*
 * Holds the connection details and transactional-email settings for one account, and reads or
 * writes those settings through the REST helper at the trans_settings endpoint. The caller sets
 * URL, Username, Password and any settings fields, then calls one of the two methods. Each method
 * builds the request URL, sends the request, and returns the raw JSON reply. It also replaces
 * ReturnData with a single new Settings parsed from that reply. Parse results and status strings
 * therefore land on that new object in ReturnData, not on the instance the method was called on.
 */
using System.Collections.Generic;

using Newtonsoft.Json;
using ZenteRio.Services;

namespace ZenteRio.Transactional
{
    public class Settings
    {

        public enum YesNoValue
        {
            /// <summary>
            /// NA marks a field as unset, so CreateTransactionalSetting leaves it out of the
            /// request instead of sending a value.
            /// </summary>
            NA,
            yes,
            no
        }

        public enum CallBacksOnBounced
        {
            /// <summary>
            /// NA plays the same role here: callbacks_on_bounced is sent only when a different
            /// value has been chosen.
            /// </summary>
            NA,
            URL,
            Email,
            Sender
        }


        /// <summary>
        /// Inserted into the request path, so a URL of "X" becomes "X/api/2.0/trans_settings".
        /// </summary>
        private string Version = "2.0";
        public string URL { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Only written on the Settings objects the two methods build for ReturnData, so it stays
        /// null on the caller's own instance.
        /// </summary>
        public string TransactionStatus { get; private set; }
        public string TransactionStatusCode { get; private set; }
        public string TransactionStatusAdditional { get; private set; }
        public int? ID { get; set; }
        public int? CustomerID { get; set; }
        /// <summary>
        /// Reassigned on every call and holds at most one entry, or none when
        /// GetTransactionalSetting can read neither a settings item nor an error from the reply.
        /// </summary>
        public List<Settings> ReturnData = new List<Settings>();
        public YesNoValue CallbacksEnabled = YesNoValue.NA;
        public string CallbackURL { get; set; }
        public YesNoValue CallbacksOnSent = YesNoValue.NA;
        public YesNoValue CallbacksOnFailed = YesNoValue.NA;
        public YesNoValue CallbacksOnOpen = YesNoValue.NA;
        public YesNoValue CallbacksOnClick = YesNoValue.NA;
        public YesNoValue CallbacksBouncedEnabled = YesNoValue.NA;
        public CallBacksOnBounced CallbacksOnBouncedAction = CallBacksOnBounced.NA;
        public string CallbacksOnBouncedURL { get; set; }
        public string CallbacksOInBouncedEmail { get; set; }
        public YesNoValue TrackOpens = YesNoValue.NA;
        public YesNoValue TrackLinks = YesNoValue.NA;
        public YesNoValue GroupBySubject = YesNoValue.NA;
        public string UsageReport { get; set; }
        public string Notifications { get; set; }
        public string CallbacksOnDelivered { get; set; }
        
        
        /// <summary>
        /// Sends the non-NA settings to the endpoint and parses the reply's item object into a
        /// fresh Settings in ReturnData.
        /// </summary>
        public string CreateTransactionalSetting()
        {

            string RequestURL = URL;
            // A null or empty URL is passed on unchanged, without the API path.
            if (!string.IsNullOrEmpty(URL))
            {
                RequestURL += "/api/" + Version + "/trans_settings";
            }


            // Only the empty string is rejected here, so null credentials still reach the request.
            if (Username == "" || Password == "")
            {
                return "Username and Password are required.";
            }
            else
            {
                string json = "";
                Dictionary<string, object> parameters = new Dictionary<string, object>();

                
                // Enum fields left at NA are skipped, but callbacks_url and the two bounced URL
                // and email keys are always added, even when null.
                if (CallbacksEnabled != YesNoValue.NA) { parameters.Add("callbacks_enabled", CallbacksEnabled); }
                parameters.Add("callbacks_url", CallbackURL);
                if (CallbacksOnSent != YesNoValue.NA) { parameters.Add("callbacks_on_sent", CallbacksOnSent); }
                if (CallbacksOnFailed != YesNoValue.NA) { parameters.Add("callbacks_on_failed", CallbacksOnFailed); }
                if (CallbacksOnOpen != YesNoValue.NA) { parameters.Add("callbacks_on_open", CallbacksOnOpen); }
                if (CallbacksOnClick != YesNoValue.NA) { parameters.Add("callbacks_on_click", CallbacksOnClick); }
                if (CallbacksBouncedEnabled != YesNoValue.NA) { parameters.Add("callbacks_bounced_enabled", CallbacksBouncedEnabled); }
                if (CallbacksOnBouncedAction != CallBacksOnBounced.NA) { parameters.Add("callbacks_on_bounced", CallbacksOnBouncedAction); }
                parameters.Add("callbacks_on_bounced_url", CallbacksOnBouncedURL); 
                parameters.Add("callbacks_on_bounced_email", CallbacksOInBouncedEmail);
                if (TrackOpens != YesNoValue.NA) { parameters.Add("track_opens", TrackOpens); }
                if (TrackLinks != YesNoValue.NA) { parameters.Add("track_links", TrackLinks); }
                if (GroupBySubject != YesNoValue.NA) { parameters.Add("group_by_subject", GroupBySubject); }

 
                json = REST.Post(RequestURL, Username, Password, parameters, "JSON");

                // Parsing happens outside the try, so a reply that is not valid JSON throws to the
                // caller instead of producing an Error entry.
                dynamic reply = JsonConvert.DeserializeObject(json);


                Settings setting = new Settings();
                ReturnData = new List<Settings>();
                try
                {
                    // Fields are copied one by one. If a read or conversion fails partway through,
                    // the fields already copied stay set, and the same object is added with status
                    // Error.
                    setting.ID = reply.item.id;
                    setting.CallbacksEnabled = reply.item.callbacks_enabled;
                    setting.CallbackURL = reply.item.callbacks_url;
                    setting.CallbacksOnSent = reply.item.callbacks_on_sent;
                    // This field is read from the reply here, although the request never sends it.
                    setting.CallbacksOnDelivered = reply.item.callbacks_on_delivered;
                    setting.CallbacksOnFailed = reply.item.callbacks_on_failed;
                    setting.CallbacksOnOpen = reply.item.callbacks_on_open;
                    setting.CallbacksOnClick = reply.item.callbacks_on_click;
                    setting.CallbacksBouncedEnabled = reply.item.callbacks_bounced_enabled;
                    setting.CallbacksOnBouncedAction = reply.item.callbacks_on_bounced;
                    setting.CallbacksOnBouncedURL = reply.item.callbacks_on_bounced_url;
                    setting.CallbacksOInBouncedEmail = reply.item.callbacks_on_bounced_email;
                    setting.TrackOpens = reply.item.track_opens;
                    setting.TrackLinks = reply.item.track_links;
                    setting.GroupBySubject = reply.item.group_by_subject;
                    setting.UsageReport = reply.item.usage_report;
                    setting.Notifications = reply.item.notifications;

                    setting.TransactionStatus = "Successful"; 
                    ReturnData.Add(setting);


                }
                catch
                {

                    // Unlike GetTransactionalSetting, no error code or message is taken from the
                    // reply in this case.
                    setting.TransactionStatus = "Error"; 
                    ReturnData.Add(setting);
                }



                return json;

            }
            

        }

        /// <summary>
        /// Fetches the current settings and parses the reply's item object into a fresh Settings in
        /// ReturnData.
        /// </summary>
        public string GetTransactionalSetting()
        {
            string RequestURL = URL;
            if (!string.IsNullOrEmpty(URL))
            {
                RequestURL += "/api/" + Version + "/trans_settings";
            }

            if (Username == "" || Password == "")
            {
                return "Username and Password are required.";
            }
            else
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                // No query parameters are sent: the dictionary is empty and the extra string
                // argument is blank.
                string json = REST.Get(RequestURL, Username, Password, "", parameters, "JSON");

                dynamic reply = JsonConvert.DeserializeObject(json);


                Settings setting = new Settings();
                ReturnData = new List<Settings>();
                try
                {

                    // This reply uses tsetting_-prefixed names. GroupBySubject, UsageReport,
                    // Notifications and CallbacksOnDelivered are not read, so they keep their
                    // defaults of NA or null.
                    setting.ID = reply.item.tsetting_id; 
                    setting.CustomerID = reply.item.tsetting_customer_id;
                    setting.CallbacksEnabled = reply.item.tsetting_callbacks_enabled;
                    setting.CallbackURL = reply.item.tsetting_callbacks_url;
                    setting.CallbacksOnSent = reply.item.tsetting_callbacks_on_sent;
                    setting.CallbacksOnFailed = reply.item.tsetting_callbacks_on_failed;
                    setting.CallbacksOnOpen = reply.item.tsetting_callbacks_on_open;
                    setting.CallbacksOnClick = reply.item.tsetting_callbacks_on_click;
                    setting.CallbacksBouncedEnabled = reply.item.tsetting_callbacks_bounced_enabled;
                    setting.CallbacksOnBouncedAction = reply.item.tsetting_callbacks_on_bounced;
                    setting.CallbacksOnBouncedURL = reply.item.tsetting_callbacks_on_bounced_url;
                    setting.CallbacksOInBouncedEmail = reply.item.tsetting_callbacks_on_bounced_email;
                    setting.TrackOpens = reply.item.tsetting_track_opens;
                    setting.TrackLinks = reply.item.tsetting_track_links;

                    setting.TransactionStatus = "Successful";


                    ReturnData.Add(setting);
 

                }
                catch
                {
                  
                    // Falls back to reading an error object. If that read also fails, nothing is
                    // added, which leaves ReturnData empty. Any item fields copied before the
                    // first failure remain on the discarded object.
                    try
                    {
                        setting.TransactionStatusCode = reply.error.code;
                        setting.TransactionStatus = reply.error.message;
                        setting.TransactionStatusAdditional = reply.error.additional;

                        ReturnData.Add(setting);
                    }
                    catch {  }
                }



                // The raw reply is returned whether or not parsing succeeded, so callers check
                // ReturnData for the parsed result.
                return json;

            }

        }
    }
}
