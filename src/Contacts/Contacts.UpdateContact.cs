/*
 * Sends a partial update of one contact to the remote contacts API and parses the JSON reply.
 * UpdateContact first checks the URL, the credentials and ContactID. It then builds a body from
 * only the fields the caller has set, sends it with REST.Put, and reads the reply dynamically. A
 * successful item, or failing that the error block, is copied into a fresh Contacts stored as the
 * single entry of ReturnData. The method returns the raw reply text, or a short message if
 * validation fails first.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using ZenteRio.Services;

namespace ZenteRio.Contacts
{
    public partial class Contacts
    {
        /// <summary>
        /// Callers get either a validation message or the server's raw text from the return value,
        /// so the parsed outcome must be read from ReturnData. ReturnData is only reset after
        /// validation passes, so an early return leaves any earlier contents in place.
        /// </summary>
        public string UpdateContact()
        {
            if (string.IsNullOrEmpty(URL))
            {
                return "URL Required.";
            }
            // With Version 2, for example, the address becomes URL followed by "/api/2/contacts".
            // A URL that already ends in a slash therefore yields a double slash.
            string RequestURL = URL + "/api/" + Version + "/contacts";
            // Keys are the API field names. Because only set fields are added, unset fields are
            // left out of the update instead of being sent as blanks.
            Dictionary<string, object> inputVariable = new Dictionary<string, object>();
            // Only empty strings match this comparison, so a null Username or Password passes it.
            if (Username == "" || Password == "")
            {
                return "Username and Password are required.";
            }
            // Unlike the two checks above, this one also records its message in TransactionStatus
            // before returning it.
            if (ContactID == null)
            {
                TransactionStatus = "A contact id must be supplied";
                return TransactionStatus;
            }
            // Each string field is skipped when null or empty, so this method cannot clear a text
            // field by sending an empty value.
            if (!string.IsNullOrEmpty(ContactEmail))
            {
                inputVariable.Add("contact_email", ContactEmail);
            }
            if (!string.IsNullOrEmpty(ContactMobile))
            {
                inputVariable.Add("contact_mobile", ContactMobile);
            }
            if (!string.IsNullOrEmpty(ContactName))
            {
                inputVariable.Add("name", ContactName);
            }
            // The country and city ids are tested only for null, so an id of 0 is still sent.
            if (ContactCountryID != null)
            {
                inputVariable.Add("contact_country_id", ContactCountryID);
            }
            if (ContactCityID != null)
            {
                inputVariable.Add("contact_city_id", ContactCityID);
            }
            if (!string.IsNullOrEmpty(ContactLastName))
            {
                inputVariable.Add("contact_lastname", ContactLastName);
            }
            // The NA member marks an enum as unset. Any other value, including one meaning
            // "none", is sent.
            if (Status != Properties.StatusValues.NA)
            {
                inputVariable.Add("contact_status", Status);
            }
            if (EmailStatus != Properties.EmailStatus.NA)
            {
                inputVariable.Add("contact_email_status", EmailStatus);
            }
            if (SMSStatus != Properties.SMSStatus.NA)
            {
                inputVariable.Add("contact_sms_status", SMSStatus);
            }
            if (!string.IsNullOrEmpty(ContactTitle))
            {
                inputVariable.Add("contact_title", ContactTitle);
            }
            if (!string.IsNullOrEmpty(ContactCompanyPosition))
            {
                inputVariable.Add("contact_company_position", ContactCompanyPosition);
            }
            if (!string.IsNullOrEmpty(ContactCompanyName))
            {
                inputVariable.Add("contact_company_name", ContactCompanyName);
            }
            if (!string.IsNullOrEmpty(ContactDepartment))
            {
                inputVariable.Add("contact_department", ContactDepartment);
            }
            if (!string.IsNullOrEmpty(ContactIndustry))
            {
                inputVariable.Add("contact_industry", ContactIndustry);
            }
            if (!string.IsNullOrEmpty(ContactAddress))
            {
                inputVariable.Add("contact_address", ContactAddress);
            }
            if (!string.IsNullOrEmpty(ContactState))
            {
                inputVariable.Add("contact_state", ContactState);
            }
            if (!string.IsNullOrEmpty(ContactZip))
            {
                inputVariable.Add("contact_zip", ContactZip);
            }
            if (!string.IsNullOrEmpty(ContactTelOffice))
            {
                inputVariable.Add("contact_telephone_office", ContactTelOffice);
            }
            if (!string.IsNullOrEmpty(ContactTelHome))
            {
                inputVariable.Add("contact_telephone_home", ContactTelHome);
            }
            if (!string.IsNullOrEmpty(ContactTelFax))
            {
                inputVariable.Add("contact_telephone_fax", ContactTelFax);
            }
            // Only a positive value counts as set. Zero or a negative date of birth is omitted
            // from the body.
            if (ContactDOB > 0)
            {
                inputVariable.Add("contact_date_of_birth", ContactDOB);
            }
            // Gender and MaritalStatus follow the same NA-means-unset rule as the status enums
            // above.
            if (Gender != Properties.Gender.NA)
            {
                inputVariable.Add("contact_gender", Gender);
            }
            if (MaritalStatus != Properties.MaritalStatus.NA)
            {
                inputVariable.Add("contact_marital_status", MaritalStatus);
            }
            if (!string.IsNullOrEmpty(ContactEducationLevel))
            {
                inputVariable.Add("contact_education_level", ContactEducationLevel);
            }

            // The earlier null check guarantees ContactID has a value here, so ToString gives its
            // number rather than an empty string.
            string response = REST.Put(RequestURL, Username, Password, ContactID.ToString(), inputVariable, "JSON");

            // This parse sits outside the try below, so a reply that is not valid JSON throws to
            // the caller instead of being caught.
            dynamic rs = JsonConvert.DeserializeObject(response);

            Contacts returnValue = new Contacts();
            // ReturnData is replaced on every request, so it holds at most the one Contacts built
            // below.
            ReturnData = new List<Contacts>();

            try
            {
                // Each member is resolved at runtime. If item is absent or a value cannot be
                // converted to the target property type, the throw jumps to the catch. Any fields
                // already assigned stay on returnValue.
                returnValue.ContactID = rs.item.id;
                returnValue.ContactCountryID = rs.item.country_id;
                returnValue.ContactCityID = rs.item.city_id;
                returnValue.ContactName = rs.item.name;
                returnValue.ContactLastName = rs.item.lastname;
                returnValue.ContactEmail = rs.item.email;
                returnValue.ContactMobile = rs.item.mobile;
                returnValue.DateCreated = rs.item.date_create;
                // The enum properties are assigned straight from the parsed values, so the reply
                // must hold something the runtime binder can convert to those enums.
                returnValue.Status = rs.item.status;
                returnValue.Score = rs.item.score;
                returnValue.Rating = rs.item.rating;
                returnValue.EmailStatus = rs.item.email_status;
                returnValue.EmailBounceHardCount = rs.item.email_bounce_hard_count;
                returnValue.EmailCountSoftBounce = rs.item.email_bounce_soft_count;
                returnValue.EmailBounceConsecutiveCount = rs.item.email_bounce_consecutive_count;
                returnValue.SMSBounceHardCount = rs.item.sms_bounce_hard_count;
                returnValue.SMSBounceSoftCount = rs.item.sms_bounce_soft_count;
                returnValue.SMSBounceConsecutiveCount = rs.item.sms_bounce_consecutive_count;
                returnValue.ComplaintsCount = rs.item.complaints_count;
                returnValue.ForwardCount = rs.item.forward_count;
                returnValue.InviteCount = rs.item.invite_count;
                returnValue.UpdateCount = rs.item.update_count;
                returnValue.BounceUnidentifiedCount = rs.item.bounce_unidentified_count;
                returnValue.AutoresponderCount = rs.item.autoresponder_count;
                returnValue.EmailMessageIds = rs.item.email_message_ids;
                returnValue.SMSMessageIds = rs.item.sms_message_ids;
                returnValue.EmailMessageCount = rs.item.email_message_count;
                returnValue.SMSMessageCount = rs.item.sms_message_count;
                returnValue.MessageReads = rs.item.message_reads;
                returnValue.MessageReadsInferred = rs.item.message_reads_inferred;
                returnValue.MessageReadsUnique = rs.item.message_reads_unique;
                returnValue.MessageLinkClicks = rs.item.message_link_clicks;
                returnValue.MessageLinkClicksUnique = rs.item.message_link_clicks_unique;
                returnValue.EmailFormat = rs.item.preferred_email_format;
                returnValue.ContactTitle = rs.item.title;
                returnValue.ContactCompanyPosition = rs.item.company_position;
                returnValue.ContactCompanyName = rs.item.company_name;
                returnValue.ContactDepartment = rs.item.department;
                returnValue.ContactIndustry = rs.item.industry;
                returnValue.ContactAddress = rs.item.address;
                returnValue.ContactCity = rs.item.city;
                returnValue.ContactCountry = rs.item.country;
                returnValue.ContactState = rs.item.state;
                returnValue.ContactZip = rs.item.zip;
                returnValue.ContactTelOffice = rs.item.telephone_office;
                returnValue.ContactTelHome = rs.item.telephone_home;
                returnValue.ContactTelFax = rs.item.telephone_fax;
                returnValue.ContactDOB = rs.item.date_of_birth;
                returnValue.Gender = rs.item.gender;
                returnValue.MaritalStatus = rs.item.marital_status;
                returnValue.ContactEducationLevel = rs.item.education_level;
                returnValue.Hash = rs.item.hash;
                // The entry is added only after every assignment above succeeds, so a success
                // entry never has some fields missing.
                ReturnData.Add(returnValue);
            }
            catch
            {
                try {
                    // This reads the error block of the reply into the same returnValue, which may
                    // already hold fields from the partly completed success path.
                    returnValue.TransactionStatusCode = rs.error.code;
                    returnValue.TransactionStatus = rs.error.message;
                    returnValue.TransactionStatusAdditional = rs.error.additional;
                    ReturnData.Add(returnValue);
                }
                catch
                {
                }
            }

            // The raw text is returned whichever branch ran, so callers tell success from failure
            // by inspecting ReturnData and its TransactionStatus fields.
            return response;
        }
    }
}
