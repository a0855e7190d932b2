/*
 * Fetches one list record from a REST API and turns its JSON into a typed Lists object. It checks
 * URL, credentials and ListId in that order, returning a message string at the first one that
 * fails. It then issues the GET and maps the response's item object into a new Lists instance held
 * in ReturnData. TransactionStatus ends up holding REST.RESTStatus after a successful parse, or
 * the exception message if parsing fails.
 */
using ZenteRio.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ZenteRio.Lists
{
    public partial class Lists
    {
        public string GetList()
        {
            // This early return leaves TransactionStatus untouched, unlike the ListId check below.
            if (string.IsNullOrEmpty(URL)) { return "URL Required."; }

            // The list id is not part of this path; it is passed to REST.Get separately. For
            // example, URL "X" and Version "2" give "X/api/2/lists".
            string RequestURL = URL + "/api/" + Version + "/lists";

            if (Username == "" || Password == "") { return "Username and Password are required."; }


            if (ListId == null) {
                TransactionStatus = "A list id must be provided.";
                return TransactionStatus;
            }


            // The body is kept as a raw string so it can be returned to the caller whether or not
            // parsing succeeds.
            string resultset = REST.Get(RequestURL, Username, Password, ListId.ToString(), "JSON");
            TransactionStatus = REST.RESTStatus;
            try
            {

                // If the body is not JSON with an item object, a member access or conversion
                // throws, and the catch handles it.
                dynamic json = JsonConvert.DeserializeObject(resultset);

                // Each dynamic value is converted to its property's type, so any field with an
                // unconvertible type throws and abandons the whole mapping. The new object's own
                // TransactionStatus is "Successful", separate from this instance's.
                Lists newResult = new Lists
                {
                    ListId = json.item.id,
                    CustomerID = json.item.customer_id,
                    ListGroupId = json.item.list_group_id,
                    Hash = json.item.hash,
                    ListName = json.item.name,
                    ListPublicName = json.item.public_name,
                    ListOwnerName = json.item.owner_name,
                    ListOwnerEmail = json.item.owner_email,
                    ListOwnerReplyEmail = json.item.owner_reply_email,
                    ListCompanyName = json.item.company_name,
                    ListCompanyAddress = json.item.company_address,
                    ListCompanyCity = json.item.company_city,
                    ListCompanyState = json.item.company_state,
                    ListCompanyCountry = json.item.company_country,
                    ListCompanyPostalCode = json.item.company_postal_code,
                    ListCompanyTelephone = json.item.company_telephone,
                    ListCompanyMobile = json.item.company_mobile,
                    ListCompanyFax = json.item.company_fax,
                    ListCompanyEmail = json.item.company_email,
                    ListCompanyURL = json.item.company_url,
                    ListNotifyOwnerOnEmailSubscribe = json.item.notify_owner_on_list_subscribe,
                    ListNotifyOwnerOnEmailUnsubscribe = json.item.notify_owner_on_list_unsubscribe,
                    ListAskForEmailUnsubscribeReason = json.item.ask_for_unsubscribe_reason,
                    SendUnsubscribeConfirmation = json.item.send_unsubscribe_confirmation,
                    EmailContacts = json.item.email_contacts,
                    EmailActiveContacts = json.item.email_active_contacts,
                    EmailContactsBounced = json.item.email_contacts_bounced,
                    EmailContactsUnsubscribed = json.item.email_contacts_unsubscribed,
                    EmailContactsUnconfirmed = json.item.email_contacts_unconfirmed,
                    EmailContactsOff = json.item.email_contacts_off,
                    SMSContacts  = json.item.sms_contacts,
                    SMSActiveContacts = json.item.sms_active_contacts,
                    SMSContactsBounced = json.item.sms_contacts_bounced,
                    SMSContactsUnsubscribed = json.item.sms_contacts_unsubscribed,
                    SMSContactsUnconfirmed = json.item.sms_contacts_unconfirmed,
                    SMSCOntactsOff = json.item.sms_contacts_off,
                    RedirectUrlOnUnsubscribe = json.item.redirect_url_on_unsubscribe,
                    SpamTrueScoreAverage = json.item.spam_true_score_average,
                    SpamEvaluatedMessages = json.item.spam_evaluated_messages,
                    TotalFacebookOpens = json.item.total_facebook_opens,
                    TotalTwitterOpens = json.item.total_twitter_opens,
                    TotalLinkeInOpens = json.item.total_linkedin_opens,
                    Rating = json.item.rating,
                    TransactionStatus = "Successful"
                };

                // ReturnData is replaced rather than appended to, so after success it holds
                // exactly one list; on failure it keeps its earlier contents.
                ReturnData = new List<Lists>();
                ReturnData.Add(newResult);
            }
            catch (Exception ex)
            {
                // This overwrites the status copied from REST.RESTStatus.
                TransactionStatus = ex.Message;
            }

            return resultset;
        }


    }
}
