/*
 * Fetches transactional callback events from a REST endpoint and turns the JSON into
 * CallbackEvents objects, so one class serves as both request and result. A caller sets URL,
 * Username, Password and either TransactionID or the paging and ordering filters, calls
 * GetTransactionalCallbackEvent for one event or ListTransactionalCallbackEvent for a list, then
 * reads ReturnData. Both methods build the same request path from URL and Version, call REST.Get,
 * and return the raw JSON text. Each parsed event is a new instance whose TransactionStatus is
 * "Successful"; a parse failure adds an instance marked "Error" instead.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace ZenteRio.Transactional
{
    public class CallbackEvents
    {
        public int? GroupID { get; set; }

        public string URL { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Set on the outer object only when GetTransactionalCallbackEvent finds no TransactionID;
        /// per-event outcomes are on the ReturnData entries.
        /// </summary>
        public string TransactionStatus { get; private set; }
        public string TransactionStatusCode { get; private set; }
        public string TransactionStatusAdditional { get; private set; }

        /// <summary>
        /// Inserted into every request path, so URL "abc" yields
        /// "abc/api/2.0/trans_callback_events".
        /// </summary>
        private string Version = "2.0";

        //Filters
        public int? Page { get; set; }
        public int? Limit { get; set; }
        /// <summary>
        /// Each key is sent as the "order" parameter and its value as "direction".
        /// </summary>
        public Dictionary<string, OrderDirection> OrderBy = new Dictionary<string, OrderDirection>();
        public enum OrderDirection 
        {
            ASC, DESC
        }
        public string TransactionID { get; set; }


        //Return
        public string CallbackEventID { get; private set; }
        public string CallbackEventCustomerID { get; private set; }
        public string CallbackEventTransID { get; private set; }

        public string CallbackEventDate { get; private set; }
        public string CallbackEventURL { get; private set; }
        public string CallbackEventType { get; private set; }
        public string CallbackEventBouncedCallbackType { get; private set; }
        public string CallbackEventBouncedURL { get; private set; }
        public string CallbackEventBouncedEmail { get; private set; }
        public string CallbackEventStatus { get; private set; }
        public string CallbackEventSendData { get; private set; }
        public string CallbackEventFailureMessage { get; private set; }

        /// <summary>
        /// Replaced with a new list on each call that gets past the input checks, so earlier
        /// results are dropped.
        /// </summary>
        public List<CallbackEvents> ReturnData = new List<CallbackEvents>();

        public string GetTransactionalCallbackEvent()
        {
            // Returns before any request, leaving ReturnData and TransactionStatus unchanged.
            if (string.IsNullOrEmpty(this.URL))
            {
                return "URL Required.";
            }
            string RequestURL = URL + "/api/" + Version + "/trans_callback_events";
            // Checked after the path is built; the message is both stored in TransactionStatus and
            // returned in place of JSON.
            if (string.IsNullOrEmpty(this.TransactionID))
            {
                TransactionStatus = "A transaction id must be supplied";
                return TransactionStatus;
            }

            var jsonRaw = ZenteRio.Services.REST.Get(RequestURL, this.Username, this.Password, this.TransactionID, "JSON");

            // Dynamic so the indexer chains below resolve at run time; a missing "item" makes them
            // throw, which sends control to the catch.
            dynamic result = JsonConvert.DeserializeObject(jsonRaw);

            // Fields assigned before a failure stay set on this object, so an "Error" entry can
            // still carry some event values.
            CallbackEvents jsonConv = new CallbackEvents();
            ReturnData = new List<CallbackEvents>();
            try
            {
                //Here we want to get the initial message out of the json.
                jsonConv.CallbackEventID = result["item"]["callback_event_id"];
                jsonConv.CallbackEventCustomerID = result["item"]["callback_event_customer_id"];
                jsonConv.CallbackEventTransID = result["item"]["callback_event_trans_id"];
                jsonConv.CallbackEventDate = result["item"]["callback_event_date"];
                jsonConv.CallbackEventURL = result["item"]["callback_event_url"];
                jsonConv.CallbackEventType = result["item"]["callback_event_type"];
                jsonConv.CallbackEventBouncedCallbackType = result["item"]["callback_event_callback_type"];
                jsonConv.CallbackEventBouncedURL = result["item"]["callback_event_bounced_url"];
                jsonConv.CallbackEventBouncedEmail = result["item"]["callback_event_bounced_email"];
                jsonConv.CallbackEventStatus = result["item"]["callback_event_status"];
                jsonConv.CallbackEventSendData = result["item"]["callback_event_send_data"];
                jsonConv.CallbackEventFailureMessage = result["item"]["callback_event_failure_message"];


                jsonConv.TransactionStatus = "Successful";
                ReturnData.Add(jsonConv);
            }
            catch
            {
                // Reading "original_message" can fail too; then the entry is never added and
                // ReturnData stays empty.
                try
                {
                    jsonConv.TransactionStatus = "Error";
                    jsonConv.TransactionStatusAdditional = result["original_message"];
                    ReturnData.Add(jsonConv);
                }
                catch { }//do nothing here..using json decleration to get the original error if possible
            }

            // The raw text is returned whether or not parsing succeeded, so callers check
            // ReturnData for the outcome.
            return jsonRaw;

        }

        public string ListTransactionalCallbackEvent()
        {
            if (string.IsNullOrEmpty(this.URL))
            {
                return "URL Required.";
            }
            string RequestURL = URL + "/api/" + Version + "/trans_callback_events";

            // Only filters that have values are sent; Limit goes out under the name "count".
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            if (Page.HasValue) { parameters.Add("page", Page); }
            if (Limit.HasValue) { parameters.Add("count", Limit); }

            // Only the first OrderBy entry is sent; a later entry finds "order" and "direction"
            // taken.
            if (OrderBy.Count > 0)
            {
                foreach (KeyValuePair<string, OrderDirection> item in OrderBy)
                {
                    parameters.TryAdd("order", item.Key);
                    parameters.TryAdd("direction", item.Value);
                }
            }

            var jsonRaw = ZenteRio.Services.REST.Get(RequestURL, this.Username, this.Password, "", parameters, "JSON");

            // Parse runs outside the try, so text that is not valid JSON throws to the caller.
            JObject result = JObject.Parse(jsonRaw);

            // A missing "collection" gives null here, and the loop's Count then throws inside the
            // try.
            JArray collection = (JArray)result["collection"];

            ReturnData = new List<CallbackEvents>();
            try
            {
                //Here we want to get the initial message out of the json.
                for (int i = 0; i < collection.Count; i++)
                {
                    // A missing field casts to null, but a missing "data" object throws and ends
                    // the loop early.
                    CallbackEvents jsonConv = new CallbackEvents();
                    jsonConv.CallbackEventID = (string)result["collection"][i]["data"]["callback_event_id"];
                    jsonConv.CallbackEventCustomerID = (string)result["collection"][i]["data"]["callback_event_customer_id"];
                    jsonConv.CallbackEventTransID = (string)result["collection"][i]["data"]["callback_event_trans_id"];
                    jsonConv.CallbackEventDate = (string)result["collection"][i]["data"]["callback_event_date"];
                    jsonConv.CallbackEventURL = (string)result["collection"][i]["data"]["callback_event_url"];
                    jsonConv.CallbackEventType = (string)result["collection"][i]["data"]["callback_event_type"];
                    jsonConv.CallbackEventBouncedCallbackType = (string)result["collection"][i]["data"]["callback_event_callback_type"];
                    jsonConv.CallbackEventBouncedURL = (string)result["collection"][i]["data"]["callback_event_bounced_url"];
                    jsonConv.CallbackEventBouncedEmail = (string)result["collection"][i]["data"]["callback_event_bounced_email"];
                    jsonConv.CallbackEventStatus = (string)result["collection"][i]["data"]["callback_event_status"];
                    jsonConv.CallbackEventSendData = (string)result["collection"][i]["data"]["callback_event_send_data"];
                    jsonConv.CallbackEventFailureMessage = (string)result["collection"][i]["data"]["callback_event_failure_message"];

                    jsonConv.TransactionStatus = "Successful";
                    ReturnData.Add(jsonConv);
                }


            }
            catch
            {
                // Entries already added stay in ReturnData, so it can hold several "Successful"
                // events followed by one "Error" entry.
                try
                {
                    CallbackEvents jsonConv = new CallbackEvents();
                    jsonConv.TransactionStatus = "Error";
                    // The same message is used whatever caused the failure.
                    jsonConv.TransactionStatusAdditional = "No callback events to display";
                    ReturnData.Add(jsonConv);
                }
                catch { }
            }

            return jsonRaw;

        }

    }
}
