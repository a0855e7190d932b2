/*
 * Wraps the version 2.0 list endpoints of a REST API. It can page through lists into ReturnData,
 * delete a list, empty a list, or merge one list into another. Each method first checks URL and
 * then the credentials, and builds the request path as URL + "/api/" + Version + an endpoint. It
 * then calls REST, copies REST.RESTStatus into TransactionStatus and returns the raw response
 * text. When the URL or credentials are missing, the message is returned without being stored in
 * TransactionStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json.Linq;
using ZenteRio.Services;

namespace ZenteRio.Lists
{
    public partial class Lists
    {
        // API Setup Data Members
        private String Version = "2.0";

        // User supplied Data Members
        public YesNoValue KeepPrivate = YesNoValue.NA;

        public YesNoValue ListNotifyOwnerOnEmailQueueing = YesNoValue.NA;

        public YesNoValue ListNotifyOwnerOnEmailSent = YesNoValue.NA;

        public YesNoValue ListNotifyOwnerOnEmailSubscribe = YesNoValue.NA;

        public YesNoValue ListNotifyOwnerOnEmailUnsubscribe = YesNoValue.NA;

        public YesNoValue ListAskForEmailUnsubscribeReason = YesNoValue.NA;

        public YesNoValue ListNotifyOwnerOnMobileSubscribe = YesNoValue.NA;

        public YesNoValue ListNotifyOwnerOnMobileUnsubscribe = YesNoValue.NA;

        public YesNoValue ListAskForMobileUnsubscribeReason = YesNoValue.NA;

        public YesNoValue SendUnsubscribeConfirmation = YesNoValue.NA;

        /// <summary>
        /// The key is sent as the "order" parameter and the value as "direction".
        /// </summary>
        public Dictionary<string, OrderDirection> OrderBy = new Dictionary<string, OrderDirection>();

        // Returned Data Members
        public List<Lists> ReturnData = new List<Lists>();

        /// <summary>
        /// Fetches one page of lists and turns each record under "collection"/"data" into a new
        /// Lists object. It returns the raw JSON either way.
        /// </summary>
        public string ListLists()
        {
            if (String.IsNullOrEmpty(URL)) { return "URL Required."; }
            string RequestURL = URL + "/api/" + Version + "/lists";

            // This failure is only returned; TransactionStatus is left as it was.
            if (Username == "" || Password == "")
            {
                return "Username and Password are required.";
            }

            // Optional paging parameters: Page is sent as "page" and Limit as "count". Each is
            // left out entirely when it has no value.
            Dictionary<string, Object> Query = new Dictionary<string, object>();
            if (Page.HasValue)
                Query.Add("page", Page);
            if (Limit.HasValue)
                Query.Add("count", Limit);

            // Only one OrderBy entry is supported: a later entry finds the keys taken and is not
            // sent.
            foreach (KeyValuePair<string, OrderDirection> OrderByRec in OrderBy)
            {
                Query.TryAdd("order", OrderByRec.Key);
                Query.TryAdd("direction", OrderByRec.Value);
            }

            // The response text is kept so the caller gets it unchanged, even if the parsing below
            // fails.
            string RestReturn = REST.Get(RequestURL, Username, Password, "", Query, "JSON");

            // The status is set before parsing, so a parse exception later overwrites it with the
            // exception message.
            TransactionStatus = REST.RESTStatus;

            try
            {
                JObject ResultData = JObject.Parse(RestReturn);
                // If "collection" is absent, the cast yields null and the Count access below
                // throws. The catch then records the error.
                JArray ListRecords = (JArray)ResultData["collection"];
                ReturnData = new List<Lists>();

                for (int i = 0; i < ListRecords.Count; i++)
                {
                    JToken ListData = ListRecords[i]["data"];

                    Lists ThisResult = new Lists();
                    // Nullable casts give null when a key is missing or holds JSON null, rather
                    // than throwing.
                    ThisResult.ListId = (int?)ListData["id"];
                    ThisResult.CustomerID = (int?)ListData["customer_id"];
                    ThisResult.ListGroupId = (int?)ListData["list_group_id"];
                    ThisResult.Hash = (string)ListData["hash"];
                    ThisResult.ListName = (string)ListData["name"];
                    ThisResult.ListPublicName = (string)ListData["public_name"];
                    ThisResult.ListOwnerName = (string)ListData["owner_name"];
                    ThisResult.ListOwnerEmail = (string)ListData["owner_email"];
                    ThisResult.ListOwnerReplyEmail = (string)ListData["owner_reply_email"];
                    ThisResult.ListCompanyName = (string)ListData["company_name"];
                    ThisResult.ListCompanyAddress = (string)ListData["company_address"];
                    ThisResult.ListCompanyCity = (string)ListData["company_city"];
                    ThisResult.ListCompanyState = (string)ListData["company_state"];
                    ThisResult.ListCompanyCountry = (string)ListData["company_country"];
                    ThisResult.ListCompanyPostalCode = (string)ListData["company_postal_code"];
                    ThisResult.ListCompanyTelephone = (string)ListData["company_telephone"];
                    ThisResult.ListCompanyMobile = (string)ListData["company_mobile"];
                    ThisResult.ListCompanyFax = (string)ListData["company_fax"];
                    ThisResult.ListCompanyEmail = (string)ListData["company_email"];
                    ThisResult.ListCompanyURL = (string)ListData["company_url"];

                    YesNoValue Flag;
                    // The text is uppercased because this Enum.TryParse overload matches names
                    // case-sensitively, so "yes" is tried as "YES". A missing key makes ToString
                    // throw, which ends the loop, and records already added remain in ReturnData.
                    // The API key notify_owner_on_list_subscribe maps to the email subscribe flag.
                    if (Enum.TryParse<YesNoValue>(ListData["notify_owner_on_list_subscribe"].ToString().ToUpper(), out Flag))
                        ThisResult.ListNotifyOwnerOnEmailSubscribe = Flag;
                    if (Enum.TryParse<YesNoValue>(ListData["notify_owner_on_list_unsubscribe"].ToString().ToUpper(), out Flag))
                        ThisResult.ListNotifyOwnerOnEmailUnsubscribe = Flag;
                    if (Enum.TryParse<YesNoValue>(ListData["ask_for_unsubscribe_reason"].ToString().ToUpper(), out Flag))
                        ThisResult.ListAskForEmailUnsubscribeReason = Flag;
                    if (Enum.TryParse<YesNoValue>(ListData["send_unsubscribe_confirmation"].ToString().ToUpper(), out Flag))
                        ThisResult.SendUnsubscribeConfirmation = Flag;

                    ThisResult.EmailContacts = (int?)ListData["email_contacts"];
                    ThisResult.EmailActiveContacts = (int?)ListData["email_active_contacts"];
                    ThisResult.EmailContactsBounced = (int?)ListData["email_contacts_bounced"];
                    ThisResult.EmailContactsUnsubscribed = (int?)ListData["email_contacts_unsubscribed"];
                    ThisResult.EmailContactsUnconfirmed = (int?)ListData["email_contacts_unconfirmed"];
                    ThisResult.EmailContactsOff = (int?)ListData["email_contacts_off"];
                    ThisResult.SMSContacts = (int?)ListData["sms_contacts"];
                    ThisResult.SMSActiveContacts = (int?)ListData["sms_active_contacts"];
                    ThisResult.SMSContactsBounced = (int?)ListData["sms_contacts_bounced"];
                    ThisResult.SMSContactsUnsubscribed = (int?)ListData["sms_contacts_unsubscribed"];
                    ThisResult.SMSContactsUnconfirmed = (int?)ListData["sms_contacts_unconfirmed"];
                    ThisResult.SMSCOntactsOff = (int?)ListData["sms_contacts_off"];
                    ThisResult.RedirectUrlOnUnsubscribe = (string)ListData["redirect_url_on_unsubscribe"];
                    ThisResult.SpamTrueScoreAverage = (int?)ListData["spam_true_score_average"];
                    ThisResult.SpamEvaluatedMessages = (int?)ListData["spam_evaluated_messages"];
                    ThisResult.TotalFacebookOpens = (int?)ListData["total_facebook_opens"];
                    ThisResult.TotalTwitterOpens = (int?)ListData["total_twitter_opens"];
                    ThisResult.TotalLinkeInOpens = (int?)ListData["total_linkedin_opens"];
                    ThisResult.Rating = (int?)ListData["rating"];
                    // Marks each parsed record on its own object; the caller's TransactionStatus
                    // keeps the REST status.
                    ThisResult.TransactionStatus = "Successful";

                    ReturnData.Add(ThisResult);
                }
            }
            catch (Exception ex)
            {
                // Replaces the REST status with the parse or conversion error. ReturnData keeps
                // whatever records were added before the failure.
                TransactionStatus = ex.Message;
            }

            return RestReturn;
        }

        /// <summary>
        /// Deletes the list named by ListId. The id is passed to REST.Delete as a separate
        /// argument, not appended to RequestURL.
        /// </summary>
        public string DeleteList()
        {
            if (String.IsNullOrEmpty(URL)) { return "URL Required."; }

            string RequestURL = URL + "/api/" + Version + "/lists";

            if (Username == "" || Password == "")
            {
                return "Username and Password are required.";
            }

            // Checked only after the URL and credentials, and unlike those failures this one is
            // also stored in TransactionStatus.
            if (ListId == null)
            {
                this.TransactionStatus = "A list id must be supplied";
                return this.TransactionStatus;
            }

            string RestReturn = REST.Delete(RequestURL, Username, Password, ListId.ToString(), "JSON");

            // Whatever REST reports, success or error text, becomes this object's status.
            this.TransactionStatus = REST.RESTStatus;

            return RestReturn;
        }

        /// <summary>
        /// Empties the list named by ListId by posting the id to the list_actions/empty endpoint.
        /// The list itself is not deleted by this call.
        /// </summary>
        public string EmptyList()
        {
            if (String.IsNullOrEmpty(URL)) { return "URL Required."; }

            string RequestURL = URL + "/api/" + Version + "/list_actions/empty";

            if (Username == "" || Password == "")
            {
                return "Username and Password are required.";
            }

            // Same rule as in DeleteList: without an id no request is made, and the message is
            // both stored and returned.
            if (ListId == null)
            {
                this.TransactionStatus = "A list id must be supplied";
                return this.TransactionStatus;
            }



            string RestReturn = REST.Post(RequestURL, Username, Password, ListId.ToString(), "JSON");

            this.TransactionStatus = REST.RESTStatus;

            return RestReturn;
        }

        /// <summary>
        /// Merges one list into another through a path-only POST. For fromListID 5 and intoListID 9
        /// the request goes to URL + "/api/2.0/list_actions/merge/5/9".
        /// </summary>
        public string MergeList(int? fromListID, int? intoListID)
        {
            if (String.IsNullOrEmpty(URL)) { return "URL Required."; }

            string RequestURL = URL + "/api/" + Version + "/list_actions/merge";

            if (Username == "" || Password == "")
            {
                return "Username and Password are required.";
            }

            // Each missing id gets its own message, and the from id is checked first, so with both
            // null only the from message is reported.
            if (fromListID == null)
            {
                this.TransactionStatus = "A from list id must be supplied";
                return this.TransactionStatus;
            }

            if (intoListID == null)
            {
                this.TransactionStatus = "A to list id must be supplied";
                return this.TransactionStatus;
            }

            // The ids are appended only after both null checks pass.
            RequestURL = RequestURL + "/" + fromListID.ToString() + "/" + intoListID.ToString();
            
            // The body argument is empty because both ids travel in the path.
            string RestReturn = REST.Post(RequestURL, Username, Password, "", "JSON");

            this.TransactionStatus = REST.RESTStatus;

            return RestReturn;
        }
    }
}
