/*
 * Holds one contact's data as a plain property bag: editable fields such as names, phones and
 * address, plus counters, paging values, transaction status, credentials and enum-typed statuses.
 * Members with private setters are read-only to callers and can be assigned only by code inside
 * this partial class. ReturnData lets one instance carry a list of other Contacts instances.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZenteRio.Contacts
{
    public partial class Contacts
    {
        /// <summary>
        /// Nullable, so null marks a value that was never set, as distinct from zero.
        /// </summary>
        public int? ContactDOB { get; set; }
        public int? ContactID { get; set; }
        /// <summary>
        /// Private setter: callers can read these counters but never assign them, so they stay null
        /// until the class's own code fills them.
        /// </summary>
        public int? DateCreated { get; private set; }
        public int? Rating { get; private set; }
        public int? EmailBounceHardCount { get; private set; }
        public int? EmailCountSoftBounce { get; private set; }
        public int? EmailBounceConsecutiveCount { get; private set; }
        public int? SMSBounceHardCount { get; private set; }
        public int? SMSBounceSoftCount { get; private set; }
        public int? SMSBounceConsecutiveCount { get; private set; }
        public int? ComplaintsCount { get; private set; }
        public int? ForwardCount { get; private set; }
        public int? InviteCount { get; private set; }
        public int? UpdateCount { get; private set; }
        public int? BounceUnidentifiedCount { get; private set; }
        public int? AutoresponderCount { get; private set; }
        /// <summary>
        /// The message IDs are stored as single strings rather than collections, next to their
        /// counts.
        /// </summary>
        public string EmailMessageIds { get; private set; }
        public string SMSMessageIds { get; private set; }      
        public int? EmailMessageCount { get; private set; }
        public int? SMSMessageCount { get; private set; }
        public int? MessageReads { get; private set; }
        public int? MessageReadsInferred { get; private set; }
        public int? MessageReadsUnique { get; private set; }
        public int? MessageLinkClicks { get; private set; }
        public int? MessageLinkClicksUnique { get; private set; }
        /// <summary>
        /// Page and Limit are caller-settable, whereas nextPage and hasMoreRecords are assigned
        /// only inside the class.
        /// </summary>
        public int? Page { get; set; }
        /// <summary>
        /// Unlike Page, this is a non-nullable int, so it reads as 0 until assigned.
        /// </summary>
        public int nextPage { get; private set; }
        public bool hasMoreRecords { get; private set; }
        public int? Limit { get; set; }
        /// <summary>
        /// The numeric city and country IDs are read-only to callers, while the ContactCity and
        /// ContactCountry names below can be set freely.
        /// </summary>
        public int? ContactCityID { get; private set; }
        public int? ContactCountryID { get; private set; }
        public string ContactCity { get; set; }
        public string ContactCountry { get; set; }
        /// <summary>
        /// Non-nullable float, so an unset score reads as 0 and cannot be told apart from a real 0.
        /// </summary>
        public float Score { get; private set; }

        public string ContactName { get; set; }
        public string ContactLastName { get; set; }
        public string ContactEmail { get; set; }
        public string ContactMobile { get; set; }
        public string ContactTitle { get; set; }
        public string ContactCompanyPosition { get; set; }
        public string ContactCompanyName { get; set; }
        public string ContactDepartment { get; set; }
        public string ContactIndustry { get; set; }
        public string ContactAddress { get; set; }
        public string ContactState { get; set; }
        public string ContactZip { get; set; }
        public string ContactTelHome { get; set; }
        public string ContactTelOffice { get; set; }
        public string ContactTelFax { get; set; }
        public string ContactEducationLevel { get; set; }

        /// <summary>
        /// All three status strings are read-only to callers and stay null until the class sets
        /// them.
        /// </summary>
        public string TransactionStatus { get; private set; }
        public string TransactionStatusCode { get; private set; }
        public string TransactionStatusAdditional { get; private set; }

        /// <summary>
        /// Free-form string, so any value can be assigned here.
        /// </summary>
        public string OnDuplicate { get; set; }

        public string Hash { get; set; }

        #region Authentication Properties

        /// <summary>
        /// URL that is being used for Bridario API authentication.
        /// </summary>
        public string URL { get; set; }

        /// <summary>
        /// Username that is being used for Bridario API authentication. Password is expected from you to login via the API. 
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Password that is being used for Bridario API authentication. Username is expected from you to login via the API. 
        /// </summary>
        public string Password { get; set; }
        #endregion
        /// <summary>
        /// CustomID that is being used for Bridario Get Contact or Update Contact.
        /// </summary>
        public string ContactCustomUniqueID { get; set; }

        /// <summary>
        /// Private and not readonly, so code in this class can change it after construction.
        /// </summary>
        private string Version = "2.0";

        /// <summary>
        /// Initialized once per instance, so it starts empty rather than null unless a caller
        /// replaces the public field.
        /// </summary>
        public List<Contacts> ReturnData = new List<Contacts>();

        public Properties.StatusValues Status { get; set; }
        public Properties.EmailStatus EmailStatus { get; set; }
        public Properties.SMSStatus SMSStatus { get; set; }
        public Properties.Gender Gender { get; set; }
        public Properties.MaritalStatus MaritalStatus { get; set; }
        /// <summary>
        /// The only enum property here with a private setter, so callers can read the email format
        /// but not set it.
        /// </summary>
        public Properties.EmailFormat EmailFormat { get; private set; }

    }
}
