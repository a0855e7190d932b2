using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using ZenteRio.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZenteRio.ListContacts
{
    public class ListContacts
    {
        private string Version = "2.0";

        public enum StatusValues
        {
            NA,
            subscribed,
            unsubscribed,
            confirmed,
            unconfirmed,
            forwarded
        }
        public StatusValues EmailStatus;
        public StatusValues MobileStatus;

        public enum OrderDirection
        {
            ASC,
            DESC
        }

        public string URL { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public int? ListID { get; set; }
        public int? ContactID { get; set; }
        public int? CreateDate { get; set; }
        public int? DateOptIn { get; set; }
        public int? DateOptInRequest { get; set; }
        public int? EmailUnsubscribeDate { get; private set; }
        public int? MobileUnsubscribeDate { get; private set; }
        public string EmailUnsubscribedReason { get; private set; }
        public string subscriptionsFilePath { get; private set; }
        public string TransactionStatus { get; private set; }
        public string TransactionStatusCode { get; private set; }
        public string TransactionStatusAdditional { get; private set; }
        public int? Page { get; set; }
        public int? Count { get; set; }

        public List<ListContacts> ReturnData = new List<ListContacts>();

        public Dictionary<string, object> Filters = new Dictionary<string, object>();
        public Dictionary<string, OrderDirection> OrderBy = new Dictionary<string, OrderDirection>();

        public List<ListContacts> ContactsBatch = new List<ListContacts>();

        /// <summary>
        ///  You can use this method to add subscription status to an existing contact in a list, adds a contact to a list if the contact is not previously present or updates contact statuses.
        ///  To use this method set the following parameters:-
        ///  
        ///  URL - The Endpoint URL e.g. https://bridario-email-marketing-api.p.bridario.net (don't append the version)
        ///  Username - The user name e.g. exampleuser
        ///  Password - The password e.g. YOUR_PASSWORD
        ///  
        ///  ListID - The ID of the list e.g. - 12345
        ///  ContactID - The ID of the contact e.g. - 12312
        ///  EmailStatus - Must be valid enum of subscribed, unsubscribed, confirmed, unconfirmed or forwarded
        ///  MobileStatus - Must be valid enum of subscribed, unsubscribed, confirmed, unconfirmed or forwarded
        ///  
        /// </summary>
        /// <returns>Returns an object from Bridario containing the transaction status.</returns>
        public string CreateListSubscription()
        {
            if (string.IsNullOrEmpty(URL)) return "URL required.";
            string RequestURL = URL + "/api/" + Version + "/list_subscriptions";
            if (Username == "" || Password == "") return "Username and Password are required.";
            Dictionary<string, object> postValues = new Dictionary<string, object>();

            if (!ListID.HasValue) return "A list id is required";
            if (!ContactID.HasValue) return "A contact id is required";
            postValues.Add("contact_id", ContactID);
            // NA is the first enum member and therefore the default, so a status left unset counts
            // as not provided. At least one of the two must be set.
            if (EmailStatus.Equals(StatusValues.NA) && MobileStatus.Equals(StatusValues.NA)) return "A mobile status or email status must be provided";
            // Only the statuses that were set are posted, so an unset channel is left out of the
            // request.
            if (EmailStatus != StatusValues.NA) postValues.Add("email_status", EmailStatus);
            if (MobileStatus != StatusValues.NA) postValues.Add("mobile_status", MobileStatus);

            string ret = REST.Post(RequestURL, Username, Password, ListID.ToString(), postValues, "JSON");
            dynamic reply = JsonConvert.DeserializeObject(ret);
            ListContacts subscription = new ListContacts();
            ReturnData = new List<ListContacts>();
            // The success shape is tried first, then the error object. If the body fits neither,
            // ReturnData stays empty and the raw response is still returned.
            try
            {
                subscription.TransactionStatus = reply.value.ToString();
                ReturnData.Add(subscription);
            }
            catch
            {
                try
                {
                    subscription.TransactionStatusCode = Convert.ToString(reply.error.code);
                    subscription.TransactionStatus = Convert.ToString(reply.error.message);
                    subscription.TransactionStatusAdditional = Convert.ToString(reply.error.additional);
                    ReturnData.Add(subscription);
                }
                catch
                {

                }
            }
            return ret;
        }

        /// <summary>
        /// This function unsubscribes a contact from a list.
        /// To use this function you will need:-
        /// URL - The Endpoint URL e.g. https://bridario-email-marketing-api.p.bridario.net (don't append the version)
        /// Username - The user name e.g. exampleuser
        /// Password - The password e.g. YOUR_PASSWORD
        /// ListID - The list ID
        /// ContactID - The contact ID
        /// 
        /// 
        /// </summary>
        /// <returns>Returns an object from Bridario containing the transaction status.</returns>
        public string UnsubscribeContact()
        {
            if (string.IsNullOrEmpty(URL)) return "URL required.";
            string RequestURL = URL + "/api/" + Version + "/list_subscriptions";
            if (Username == "" || Password == "") return "Username and Password are required.";
            Dictionary<string, object> postValues = new Dictionary<string, object>();

            if (!ListID.HasValue) return "A list id is required";
            if (!ContactID.HasValue) return "A contact id is required";
            postValues.Add("contact_id", ContactID);
            // An unsubscribe is a create-subscription post with both channels forced to
            // unsubscribed.
            postValues.Add("email_status", "unsubscribed");
            postValues.Add("mobile_status", "unsubscribed");

            string ret = REST.Post(RequestURL, Username, Password, ListID.ToString(), postValues, "JSON");
            dynamic reply = JsonConvert.DeserializeObject(ret);
            ListContacts subscription = new ListContacts();
            ReturnData = new List<ListContacts>();
            try
            {
                subscription.TransactionStatus = reply.value.ToString();
                ReturnData.Add(subscription);
            }
            catch
            {
                try
                {
                    subscription.TransactionStatusCode = Convert.ToString(reply.error.code);
                    subscription.TransactionStatus = Convert.ToString(reply.error.message);
                    subscription.TransactionStatusAdditional = Convert.ToString(reply.error.additional);
                    ReturnData.Add(subscription);
                }
                catch
                {

                }
            }
            return ret;

        }

        /// <summary>
        /// This function gets details of a list subscription for a particular contact.
        /// Set the following vars or propertys before calling this function:-
        /// URL - The Endpoint URL e.g. https://bridario-email-marketing-api.p.bridario.net (don't append the version)
        /// Username - The user name e.g. exampleuser
        /// Password - The password e.g. YOUR_PASSWORD
        /// ListID - The list id for the contact.
        /// ContactID - The id of the contact.
        /// 
        /// </summary>
        /// <returns>Returns an object from Bridario containing the looked up results transaction status.</returns>
        public string GetListSubscription()
        {
            if (string.IsNullOrEmpty(URL)) return "URL required.";
            string RequestURL = URL + "/api/" + Version + "/list_subscriptions";
            if (Username == "" || Password == "") return "Username and Password are required.";
            // The list id and the contact id are passed in this order, as consecutive path
            // segments.
            ArrayList lstCollection = new ArrayList();
            lstCollection.Add(ListID);
            lstCollection.Add(ContactID);

            string ret = REST.Get(RequestURL, Username, Password, lstCollection, "JSON");
            dynamic reply = JsonConvert.DeserializeObject(ret);
            ListContacts subscription = new ListContacts();
            ReturnData = new List<ListContacts>();
            try
            {
                subscription.ListID = reply.item.list_id;
                subscription.ContactID = reply.item.contact_id;
                subscription.CreateDate = reply.item.date_create;
                subscription.DateOptIn = reply.item.date_opt_in;
                subscription.DateOptInRequest = reply.item.date_opt_in_request;
                subscription.EmailStatus = reply.item.email_status;
                // Mobile status is read in its own try, so a failure here does not discard the
                // rest of the item.
                try
                {
                    subscription.MobileStatus = reply.item.mobile_status;
                }
                catch { }
                subscription.EmailUnsubscribeDate = reply.item.email_unsubscribed_date;
                subscription.MobileUnsubscribeDate = reply.item.mobile_unsubscribed_date;
                subscription.EmailUnsubscribedReason = reply.item.email_unsubscribed_reason;
                subscription.TransactionStatus = "Success";
                ReturnData.Add(subscription);
            }
            catch
            {
                try
                {
                    subscription.TransactionStatusCode = Convert.ToString(reply.error.code);
                    subscription.TransactionStatus = Convert.ToString(reply.error.message);
                    subscription.TransactionStatusAdditional = Convert.ToString(reply.error.additional);
                    ReturnData.Add(subscription);
                }
                catch
                {

                }
            }
            return ret;
        }

        /// <summary>
        ///  This function gets a collection of list subscriptions for a particular contact - GET /list_subscriptions
        ///  To use this method you will need to set the following vars or propertys:-
        ///  
        ///  URL - The Endpoint URL e.g. https://bridario-email-marketing-api.p.bridario.net (don't append the version)
        ///  Username - The user name e.g. exampleuser
        ///  Password - The password e.g. YOUR_PASSWORD
        ///  
        ///  Optional:
        ///  
        ///  Page - The page to view - e.g. 1 (default)
        ///  Count - The number of items per page - e.g. 20 (default)
        ///  OrderBy - add additional parameters for sorting, example - lc.OrderBy.Add("email_status", ListContacts.OrderDirection.ASC); where the dictionary is in the format (string, OrderDirection)
        ///  Filters (example): lc.Filters.Add("custom_1_op","gt"); lc.Filters.Add("custom_1_value","5"); lc.Filters.Add("list_ids[]",131990)
        ///  Accepted Parameters:
        ///  contact_id, custom_{n}, email_address, email_status, email_unsubscribed_date, email_unsubscribed_reason, first_name, last_name,
        ///  list_opt_in_date, list_opt_in_request_date, list_subscription_create_date, mobile_number, mobile_status, mobile_unsubscribed_date,
        ///  mobile_unsubscribed_reason, language_id, gender, list_subscription_email_created, list_subscription_email_opened, 
        ///  list_subscription_create_date, list_subscription_email_clicked, list_subscription_email_bounced_date
        /// 
        /// </summary>
        /// <returns>Returns an object from Bridario containing subscriptions</returns>
        public string ShowListSubscriptions()
        {
            if (string.IsNullOrEmpty(URL)) return "URL required.";
            string RequestURL = URL + "/api/" + Version + "/list_subscriptions";
            if (Username == "" || Password == "") return "Username and Password are required.";
            Dictionary<string, object> postValues = new Dictionary<string, object>();

            if (Page.HasValue) postValues.Add("page", Page);
            if (Count.HasValue) postValues.Add("count", Count);
            // Each entry uses the fixed keys "order" and "direction", so only the first OrderBy
            // entry is sent.
            foreach (KeyValuePair<string, OrderDirection> entry in OrderBy)
            {
                postValues.TryAdd("order", entry.Key);
                postValues.TryAdd("direction", entry.Value);
            }

            if (Filters.Count > 0)
            {
                foreach (KeyValuePair<string, object> entry in Filters)
                {
                    // Filter keys are wrapped as filters[key]. For example, custom_1_op becomes
                    // filters[custom_1_op].
                    postValues.Add("filters[" + entry.Key + "]", entry.Value);
                }
            }
           
            string ret = REST.Get(RequestURL, Username, Password, ListID.ToString(), postValues, "JSON");

            JObject o = JObject.Parse(ret);
            JArray values = (JArray)o["collection"];

            ReturnData = new List<ListContacts>();
            // A response without a "collection" array is the service's error object.
            if (values == null)
            {
                ListContacts error = new ListContacts();
                error.TransactionStatusCode = Convert.ToString(o["error"]?["code"]);
                error.TransactionStatus = Convert.ToString(o["error"]?["message"]);
                error.TransactionStatusAdditional = Convert.ToString(o["error"]?["additional"]);
                ReturnData.Add(error);
                return ret;
            }

            for (int i = 0; i < values.Count; i++)
            {
                ListContacts subscription = new ListContacts();
                // A record that fails any cast or lookup is skipped without notice. The record
                // count in ReturnData can therefore be lower than the response's.
                try
                {
                    subscription.ListID = (int)o["collection"][i]["data"]["list_id"];
                    subscription.ContactID = (int)o["collection"][i]["data"]["contact_id"];
                    subscription.CreateDate = (int)o["collection"][i]["data"]["date_create"];
                    subscription.DateOptIn = (int)o["collection"][i]["data"]["date_opt_in"];
                    subscription.DateOptInRequest = (int)o["collection"][i]["data"]["date_opt_in_request"];
                    StatusValues tryParse;
                    // Enum.TryParse is case-sensitive here and the enum names are lowercase, so
                    // the status text is lowered before parsing.
                    if (Enum.TryParse(o["collection"][i]["data"]["email_status"].ToString().ToLower(),
                                     out tryParse))
                    {
                        subscription.EmailStatus = tryParse;
                    }
                    if (Enum.TryParse(o["collection"][i]["data"]["mobile_status"].ToString().ToLower(),
                                     out tryParse))
                    {
                        subscription.MobileStatus = tryParse;
                    }

                    // A contact that was never unsubscribed has null dates here.
                    subscription.EmailUnsubscribeDate = (int?)o["collection"][i]["data"]["email_unsubscribed_date"];
                    subscription.MobileUnsubscribeDate = (int?)o["collection"][i]["data"]["mobile_unsubscribed_date"];
                    subscription.EmailUnsubscribedReason = (string)o["collection"][i]["data"]["email_unsubscribed_reason"];

                    subscription.TransactionStatus = "Success";
                    ReturnData.Add(subscription);
                }
                catch { }
            }
            return ret;
        }

        public string bulkListSubscriptions() 
        {
            // Only the scheme, host and port of URL are kept. Any path or version already in URL
            // is dropped before the bulk path is built.
            Uri myUri = new Uri(URL);
            string host = myUri.Authority;
            // The list in the path comes from this object's ListID, not from the entries in the
            // batch.
            string RequestURL = myUri.Scheme + Uri.SchemeDelimiter + host + "/api/" + Version + "/list_subscriptions/" + ListID.ToString() + "/bulk";
            // Each contact is keyed by a 1-based counter. Two contacts give
            // {"subscriptions":{"1":{...},"2":{...}}}.
            int counter =1;
            StringBuilder outerJson = new StringBuilder();
            outerJson.Append("{\"subscriptions\":{");
            foreach (ListContacts ls in ContactsBatch)
            {
                StringBuilder builder = new StringBuilder();
                // These checks only record a message in TransactionStatus. The entry is still
                // written to the payload.
                if (!ls.ListID.HasValue) TransactionStatus = "A List ID is required";
                if (!ls.ContactID.HasValue) TransactionStatus = "A Contact ID is required";
                builder.Append("\""+counter.ToString()+"\":{");
                builder.Append("\"list_id\":\""+ls.ListID.ToString()+"\",");
                builder.Append("\"contact_id\":\"" + ls.ContactID.ToString() + "\"");
                // Statuses left at NA are omitted, so only the channels that were set are sent for
                // that contact.
                if (ls.EmailStatus != StatusValues.NA) builder.Append(",\"email_status\":\"" + ls.EmailStatus.ToString() + "\"");
                if (ls.MobileStatus != StatusValues.NA) builder.Append(",\"mobile_status\":\"" + ls.MobileStatus.ToString() + "\"");
                builder.Append("},");
                outerJson.Append(builder.ToString());
                counter++;
            }

            // Every entry ends with a comma, so the last one is trimmed before closing. With an
            // empty batch this yields {"subscriptions":{}}.
            string roughString = outerJson.ToString().TrimEnd(',');

            outerJson = new StringBuilder();
            outerJson.Append(roughString);
            outerJson.Append("}}");

            // The payload goes as JSON but the response is requested as XML, unlike the other
            // calls.
            string ret = REST.PostWithJson(RequestURL, Username, Password, outerJson.ToString(),"XML");
            return ret;
        }

        /// <summary>
        /// subscriptionsFilePath
        /// </summary>
        public string getBridarioContactSubscriptionFile(int listID)
        {
            // This call uses API version 3.0 rather than the Version field.
            string RequestURL = URL + "/api/3.0/subscriptions/export";
            StringBuilder json = new StringBuilder();
            json.Append("{");
            // The list id is sent as a string inside a one-element array.
            json.Append("\"list_ids\":[\"" + listID.ToString() + "\"],");
            json.Append("\"fields\":[\"contact_id\",\"contact_unique_id\",\"list_id\",\"cmapping_email_status\"]");
            json.Append("}");
            string ret = REST.PostWithJson(RequestURL, Username, Password,json.ToString(), "JSON");
            // The path is cleared first, so a failed or unparsable response leaves it empty rather
            // than holding a previous file.
            subscriptionsFilePath = "";
            try
            {
                dynamic reply = JsonConvert.DeserializeObject(ret);
                subscriptionsFilePath = reply.file;
            }
            catch { }
            return ret;
        }

    }


}
