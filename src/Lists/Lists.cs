/*
 * Holds the settings, contact fields and statistics for one list together with connection details,
 * and creates that list on a remote REST service. CreateList first checks URL and credentials. It
 * then copies each filled list property into a dictionary under a snake_case key and posts it as
 * JSON through Services.REST. The reply is parsed into a fresh Lists instance placed in
 * ReturnData, while TransactionStatus on the calling instance records the outcome. URL, Username
 * and Password must be set before the call; the other list properties are optional.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Newtonsoft.Json;

namespace ZenteRio.Lists
{
    public partial class Lists
    {
        //create list variables
        public int? CustomerID { get; set; }
        /// <summary>
        /// ListId and CustomerID are not sent by CreateList; they are filled only on the returned
        /// copy, from the reply's item.id and item.customer_id.
        /// </summary>
        public int? ListId { get; set; }
        /// <summary>
        /// ListGroupId is sent as list_group_id only when it has a value; each string property
        /// below is sent only when it is neither null nor empty.
        /// </summary>
        public int? ListGroupId { get; set; }
        public string ListName { get; set; }
        public string ListOwnerName { get; set; }
        public string ListOwnerEmail { get; set; }
        public string ListOwnerReplyEmail { get; set; }
        public string ListCompanyName { get; set; }
        public string ListCompanyAddress { get; set; }
        public string ListCompanyCity { get; set; }
        public string ListCompanyState { get; set; }
        public string ListCompanyCountry { get; set; }
        public string ListCompanyPostalCode { get; set; }
        public string ListCompanyTelephone { get; set; }
        public string ListCompanyMobile { get; set; }
        public string ListCompanyFax { get; set; }
        public string ListCompanyEmail { get; set; }
        public string ListCompanyURL { get; set; }
        public string ListPublicName { get; set; }
        //end create list variables

        //stats variables
        public int? EmailContacts { get; private set; }
        /// <summary>
        /// These counters have private setters, so only code inside the class can assign them;
        /// CreateList fills none of them.
        /// </summary>
        public int? EmailActiveContacts { get; private set; }
        public int? EmailContactsBounced { get; private set; }
        public int? EmailContactsUnsubscribed { get; private set; }
        public int? EmailContactsUnconfirmed { get; private set; }
        public int? EmailContactsOff { get; private set; }
        public int? SMSContacts { get; private set; }
        public int? SMSActiveContacts { get; private set; }
        public int? SMSContactsBounced { get; private set; }
        public int? SMSContactsUnsubscribed { get; private set; }
        public int? SMSContactsUnconfirmed { get; private set; }
        public int? SMSCOntactsOff { get; private set; }
        public int? SpamTrueScoreAverage { get; private set; }
        public int? SpamEvaluatedMessages { get; private set; }
        public int? TotalFacebookOpens { get; private set; }
        public int? TotalTwitterOpens { get; private set; }
        public int? TotalLinkeInOpens { get; private set; }
        public int? Rating { get; private set; }
        /// <summary>
        /// Hash is read from item.hash and set only on the copy placed in ReturnData, not on the
        /// instance that made the call.
        /// </summary>
        public string Hash { get; private set; }

        //embed variables
        public string ContactName { get; set; }
        /// <summary>
        /// CreateList reads none of the contact fields in this group.
        /// </summary>
        public string ContactLastName { get; set; }
        public string ContactEmail { get; set; }
        public int? ContactCountryID { get; set; }
        public int? ContactCityID { get; set; }
        public int? ContactDOB { get; set; }
        public string ContactMobile { get; set; }
        public string ContactTitle { get; set; }
        public string ContactCompanyPosition { get; set; }
        public string ContactCompanyName { get; set; }
        public string ContactDepartment { get; set; }
        public string ContactIndustry { get; set; }
        public string ContactAddress { get; set; }
        public string ContactCity { get; set; }
        public string ContactCountry { get; set; }
        public string ContactState { get; set; }
        public string ContactZip { get; set; }
        public string ContactTelHome { get; set; }
        public string ContactTelOffice { get; set; }
        public string ContactTelFax { get; set; }
        public string ContactEducationLevel { get; set; }
        /// <summary>
        /// On the caller this ends as "OK" after a parsed reply, or as the exception message if
        /// parsing failed; the copy in ReturnData carries "Successful" instead.
        /// </summary>
        public string TransactionStatus { get; private set; } //response status
        public int? ContactID { get; set; }
        public string RedirectUrlOnUnsubscribe { get; set; }
        //end embed variables

        //requirement variables
        public int? Page { get; set; }
        public int? Limit { get; set; }
        public string URL { get; set; }
        /// <summary>
        /// Username and Password go to Services.REST.Post with the request; CreateList rejects them
        /// only when they equal the empty string.
        /// </summary>
        public string Username { get; set; }
        public string Password { get; set; }
        //end requirement variables




        public string CreateList()
        {
            if (string.IsNullOrEmpty(URL))
            {
                // Returning here sends no request, and the message comes back through the same
                // return value as a server reply, so callers can tell them apart only by content.
                return "URL Required.";
            }
            // URL is joined as it stands, so a trailing slash on it yields a doubled slash before
            // api.
            string RequestURL = URL + "/api/" + Version + "/lists";
            //Parent dictionary to be serialized as JSON
            Dictionary<string, object> data = new Dictionary<string, object>();
            // The credential check runs after the address is built but before any field is copied,
            // so a rejected call changes no state.
            if (Username == "" || Password == "")
            {
                return "Username and Password are required.";
            }

            //convert the our data to the dictionary
            if (ListGroupId.HasValue)
            {
                // Dictionary.Add throws on a repeated key; each key here is added at most once per
                // call, so none can collide.
                data.Add("list_group_id", ListGroupId);
            }
            if (!string.IsNullOrEmpty(ListName))
            {
                data.Add("name", ListName);
            }
            if (!string.IsNullOrEmpty(ListPublicName))
            {
                data.Add("public_name", ListPublicName);
            }
            if (!string.IsNullOrEmpty(ListOwnerName))
            {
                data.Add("owner_name", ListOwnerName);
            }
            if (!string.IsNullOrEmpty(ListOwnerEmail))
            {
                data.Add("owner_email", ListOwnerEmail);
            }
            if (!string.IsNullOrEmpty(ListOwnerReplyEmail))
            {
                data.Add("owner_reply_email", ListOwnerReplyEmail);
            }
            if (!string.IsNullOrEmpty(ListCompanyName))
            {
                data.Add("company_name", ListCompanyName);
            }
            if (!string.IsNullOrEmpty(ListCompanyAddress))
            {
                data.Add("company_address", ListCompanyAddress);
            }
            if (!string.IsNullOrEmpty(ListCompanyCity))
            {
                data.Add("company_city", ListCompanyCity);
            }
            if (!string.IsNullOrEmpty(ListCompanyState))
            {
                data.Add("company_state", ListCompanyState);
            }
            if (!string.IsNullOrEmpty(ListCompanyCountry))
            {
                data.Add("company_country", ListCompanyCountry);
            }
            if (!string.IsNullOrEmpty(ListCompanyPostalCode))
            {
                data.Add("company_postal_code", ListCompanyPostalCode);
            }
            if (!string.IsNullOrEmpty(ListCompanyTelephone))
            {
                data.Add("company_telephone", ListCompanyTelephone);
            }
            if (!string.IsNullOrEmpty(ListCompanyMobile))
            {
                data.Add("company_mobile", ListCompanyMobile);
            }
            if (!string.IsNullOrEmpty(ListCompanyFax))
            {
                data.Add("company_fax", ListCompanyFax);
            }
            if (!string.IsNullOrEmpty(ListCompanyEmail))
            {
                data.Add("company_email", ListCompanyEmail);
            }
            if (!string.IsNullOrEmpty(ListCompanyURL))
            {
                data.Add("company_url", ListCompanyURL);
            }

            // TransactionStatus first takes the REST status, and the parse below may then
            // overwrite it with "OK" or an error message.
            string result = Services.REST.Post(RequestURL, Username, Password, "", data, "JSON");
            TransactionStatus = Services.REST.RESTStatus;
            try
            {
                dynamic dynObj = JsonConvert.DeserializeObject(result);
                Lists myData = new Lists();
                // ReturnData is replaced before any field is read. A reply that parses but has no
                // item leaves it as an empty list, while a reply that is not JSON fails at
                // DeserializeObject and leaves the previous ReturnData in place.
                ReturnData = new List<Lists>();
                // Each value is read through dynamic binding and converted at runtime; a missing
                // item or a value that cannot convert to the property's type throws and lands in
                // the catch.
                myData.ListId = dynObj.item.id;
                myData.CustomerID = dynObj.item.customer_id;
                myData.Hash = dynObj.item.hash;
                myData.ListName = dynObj.item.name;
                myData.ListPublicName = dynObj.item.public_name;
                myData.ListOwnerEmail = dynObj.item.owner_email;
                myData.TransactionStatus = "Successful";
                ReturnData.Add(myData);
                TransactionStatus = "OK";
            }
            catch (Exception ex)
            {
                // The exception message replaces the REST status copied earlier, so that status is
                // no longer available after a parse failure.
                TransactionStatus = "" + ex.Message;
            }
            // The raw reply is returned whether or not parsing succeeded; parsed fields are
            // available only through ReturnData.
            return result;
        }
    }
}
