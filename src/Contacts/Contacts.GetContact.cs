/*
 * Fetches one contact from a REST service and maps the JSON reply onto a new Contacts object
 * stored in ReturnData. URL and ContactID are checked first, a request URL is built from URL and
 * Version, and REST.Get receives the credentials and the id. The reply is parsed dynamically:
 * fields under "item" are copied when present, otherwise fields under "error" are copied onto the
 * same new object. The raw JSON string is returned in every case that reaches the request, so
 * callers read parsed values from ReturnData, not from the return value.
 */
using System;
using System.Collections.Generic;
using ZenteRio.Services;
using Newtonsoft.Json;

namespace ZenteRio.Contacts
{
    #region Contacts Object

    public partial class Contacts
    {
        #region Contact Data Get a Single contacts info

        /// <summary>
        ///     Gets information for a specified contact.
        /// </summary>
        /// <returns></returns>
        public string GetContact()
        {
            // A missing URL ends the call before any request is made, and neither ReturnData nor
            // TransactionStatus is changed.
            if (string.IsNullOrEmpty(URL))
            {
                // This plain message comes back through the same return value as JSON, so callers
                // can only tell the two apart by content.
                return "URL Required.";
            }
            //Build URI

            string RequestURL = URL + "/api/" + Version + "/contacts";
            // With a Version of "3", the path ends in "/api/3/contacts". The contact id is not
            // appended here; it is passed to REST.Get as its own argument.
            string jsonResult;
            //a contact id is required
            if (ContactID == null)
            {   
                // The failure is kept in TransactionStatus as well as returned.
                TransactionStatus = "A contact id must be supplied";
                // Because this check comes before any request, ReturnData keeps whatever an
                // earlier call left in it.
                return TransactionStatus;
            }
            //contactId
                jsonResult = REST.Get(RequestURL, Username, Password, ContactID.ToString(), "JSON");
           
            //parse the the json string
            dynamic _contactReturnData = JsonConvert.DeserializeObject(jsonResult);
            //Create the contact object
            var _contactsDeserializeobject = new Contacts();
            //Assign the response properties
            try
            {
                // Each call replaces the list, so results from earlier calls are dropped and the
                // list holds at most one contact. This happens only after parsing has succeeded. A
                // parse exception is thrown outside the try block, so it reaches the caller with
                // ReturnData unchanged.
                ReturnData = new List<Contacts>();

                // Every field is copied onto the new Contacts object, not onto this instance. Each
                // access goes through the dynamic binder at run time. If the response has no
                // "item" object, or a JSON value cannot convert to the target property's type, the
                // service's error is read instead.
                _contactsDeserializeobject.ContactID = _contactReturnData.item.id;//object id

                _contactsDeserializeobject.ContactCountryID = _contactReturnData.item.country_id;

                _contactsDeserializeobject.ContactCityID = _contactReturnData.item.city_id;

                _contactsDeserializeobject.ContactName = _contactReturnData.item.name;

                _contactsDeserializeobject.ContactLastName = _contactReturnData.item.lastname;

                _contactsDeserializeobject.ContactEmail = _contactReturnData.item.email;

                _contactsDeserializeobject.ContactMobile = _contactReturnData.item.mobile;

                // The date arrives as a dynamic JSON value and is converted to DateCreated's type
                // at run time. A format that cannot convert sends control to the error branch.
                _contactsDeserializeobject.DateCreated = _contactReturnData.item.date_create;

                _contactsDeserializeobject.Status = _contactReturnData.item.status;

                _contactsDeserializeobject.Score = _contactReturnData.item.score;

                _contactsDeserializeobject.Rating = _contactReturnData.item.rating;

                _contactsDeserializeobject.EmailStatus = _contactReturnData.item.email_status;

                _contactsDeserializeobject.EmailBounceHardCount = _contactReturnData.item.email_bounce_hard_count;

                _contactsDeserializeobject.EmailCountSoftBounce = _contactReturnData.item.email_bounce_soft_count;

                _contactsDeserializeobject.EmailBounceConsecutiveCount = _contactReturnData.item.email_bounce_consecutive_count;

                _contactsDeserializeobject.SMSBounceHardCount = _contactReturnData.item.sms_bounce_hard_count;

                _contactsDeserializeobject.SMSBounceSoftCount = _contactReturnData.item.sms_bounce_soft_count;

                _contactsDeserializeobject.SMSBounceConsecutiveCount = _contactReturnData.item.sms_bounce_consecutive_count;

                _contactsDeserializeobject.ComplaintsCount = _contactReturnData.item.complaints_count;

                _contactsDeserializeobject.ForwardCount = _contactReturnData.item.forward_count;

                _contactsDeserializeobject.InviteCount = _contactReturnData.item.invite_count;

                _contactsDeserializeobject.UpdateCount = _contactReturnData.item.update_count;

                _contactsDeserializeobject.BounceUnidentifiedCount = _contactReturnData.item.bounce_unidentified_count;

                _contactsDeserializeobject.AutoresponderCount = _contactReturnData.item.autoresponder_count;

                // The message id lists are copied as whatever JSON value the reply holds, and
                // conversion follows DateCreated's property type rules.
                _contactsDeserializeobject.EmailMessageIds = _contactReturnData.item.email_message_ids;

                _contactsDeserializeobject.SMSMessageIds = _contactReturnData.item.sms_message_ids;

                _contactsDeserializeobject.EmailMessageCount = _contactReturnData.item.email_message_count;

                _contactsDeserializeobject.SMSMessageCount = _contactReturnData.item.sms_message_count;

                _contactsDeserializeobject.MessageReads = _contactReturnData.item.message_reads;

                _contactsDeserializeobject.MessageReadsInferred = _contactReturnData.item.message_reads_inferred;

                _contactsDeserializeobject.MessageReadsUnique = _contactReturnData.item.message_reads_unique;

                _contactsDeserializeobject.MessageLinkClicks = _contactReturnData.item.message_link_clicks;

                _contactsDeserializeobject.MessageLinkClicksUnique = _contactReturnData.item.message_link_clicks_unique;

                _contactsDeserializeobject.EmailFormat = _contactReturnData.item.preferred_email_format;

                _contactsDeserializeobject.ContactTitle = _contactReturnData.item.title;

                _contactsDeserializeobject.ContactCompanyPosition = _contactReturnData.item.company_position;

                _contactsDeserializeobject.ContactCompanyName = _contactReturnData.item.company_name;

                _contactsDeserializeobject.ContactDepartment = _contactReturnData.item.department;

                _contactsDeserializeobject.ContactIndustry = _contactReturnData.item.industry;

                _contactsDeserializeobject.ContactAddress = _contactReturnData.item.address;

                _contactsDeserializeobject.ContactCity = _contactReturnData.item.city;

                _contactsDeserializeobject.ContactCountry = _contactReturnData.item.country;

                _contactsDeserializeobject.ContactState = _contactReturnData.item.state;

                _contactsDeserializeobject.ContactZip = _contactReturnData.item.zip;

                _contactsDeserializeobject.ContactTelOffice = _contactReturnData.item.telephone_office;

                _contactsDeserializeobject.ContactTelHome = _contactReturnData.item.telephone_home;

                _contactsDeserializeobject.ContactTelFax = _contactReturnData.item.telephone_fax;

                _contactsDeserializeobject.ContactDOB = _contactReturnData.item.date_of_birth;

                _contactsDeserializeobject.Gender = _contactReturnData.item.gender;

                _contactsDeserializeobject.MaritalStatus = _contactReturnData.item.marital_status;

                _contactsDeserializeobject.ContactEducationLevel = _contactReturnData.item.education_level;

                // This is the last mapped field. ReturnData gets the contact only if every
                // assignment above succeeded.
                _contactsDeserializeobject.Hash = _contactReturnData.item.hash;

                // A failure at any earlier field skips this Add. The partly filled object is then
                // reused by the error branch below.
                ReturnData.Add(_contactsDeserializeobject);
            }
            catch
            {
                // The nested try covers replies that have neither a usable "item" nor an "error"
                // object. Both failures are swallowed, so ReturnData is left empty.
                try
                {
                    // The service's error is written to the new object's status fields, not to
                    // this instance. In contrast, the missing-id case sets this instance's
                    // TransactionStatus.
                    _contactsDeserializeobject.TransactionStatusCode = _contactReturnData.error.code;
                    _contactsDeserializeobject.TransactionStatus = _contactReturnData.error.message;
                    _contactsDeserializeobject.TransactionStatusAdditional = _contactReturnData.error.additional;
                    // The object added here may also carry item fields that were assigned before
                    // the mapping failed.
                    ReturnData.Add(_contactsDeserializeobject);
                }
                catch
                {
                }
            }

            // The unparsed reply is returned whether mapping succeeded, fell back to the error
            // fields, or produced nothing.
            return jsonResult;
        }

        #endregion
    }

    #endregion
}
