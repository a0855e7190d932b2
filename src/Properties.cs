/*
 * Holds one flat, mutable set of values for contacts, mailing lists, messages, templates and
 * result paging, with no logic beyond defaults. All areas sit side by side in the same instance,
 * so one object can carry values for several areas at once, and nothing here keeps them apart or
 * checks them. Unset state is marked by sentinels: the constructor puts -1 into several integers,
 * the YesNoValue fields start at NA, and every nested enum except OrderDirection has NA as its
 * first, zero-valued member. The constructor also creates the CustomField and Order dictionaries,
 * which have no setters, so callers fill them in place.
 */
namespace ZenteRio
{
    /// <summary>
    /// Has no methods, only storage. Properties backed by protected fields let a subclass read or
    /// replace the stored value directly, bypassing the setter.
    /// </summary>
    public class Properties
    {
        /// <summary>
        /// No default, so it stays null until assigned.
        /// </summary>
        public string API_Key { get; set; } //Client Key
        /// <summary>
        /// Set to -1 by the constructor, as Contact_City_Id is, so 0 is not the unset marker here
        /// and a test for unset compares with -1.
        /// </summary>
        public int Contact_Country_Id { get; set; }

        public int Contact_City_Id { get; set; }

        public string Contact_Name { get; set; }

        public string Contact_Last_Name { get; set; }

        public string Contact_Email { get; set; }

        public string Contact_Mobile { get; set; }

        public string Contact_Title { get; set; }

        public string Contact_Company_Position { get; set; }

        public string Contact_Company_Name { get; set; }

        public string Contact_Department { get; set; }

        public string Contact_Industry { get; set; }

        public string Contact_Address { get; set; }

        public string Contact_City { get; set; }

        public string Contact_Country { get; set; }

        public string Contact_State { get; set; }

        public string Contact_Zip { get; set; }

        public string Contact_Telephone_Office { get; set; }

        public string Contact_Telephone_Home { get; set; }

        public string Contact_Telephone_Fax { get; set; }

        /// <summary>
        /// Stored as an int, not a date, and also starts at -1. Nothing here fixes how a date maps
        /// to this number.
        /// </summary>
        public int Contact_Date_Of_Birth { get; set; }

        public string Contact_Education_Level { get; set; }

        /// <summary>
        /// Unlike the ids above, Contact_ID is not set in the constructor. It starts at 0, as do
        /// ListId, ListGroupId, MessageID, Page and Limit.
        /// </summary>
        public int Contact_ID { get; set; }

        /// <summary>
        /// No string in this class has a default, so each stays null until assigned.
        /// </summary>
        public string Contact_ID_Mobile { get; set; }
        public string Contact_ID_Email { get; set; }

        /// <summary>
        /// Protected backing field. The property below only passes the value through, so reading it
        /// before any set gives NA.
        /// </summary>
        protected EmailCmapping EmailCMappingValues;
        public EmailCmapping EmailCmappingValue
        {
            get { return EmailCMappingValues; }
            set { EmailCMappingValues = value; }
        }

        protected MobileCmapping MobileCMappingValues;
        public MobileCmapping MobileCMappingValue
        {
            get { return MobileCMappingValues; }
            set { MobileCMappingValues = value; }
        }

        /// <summary>
        /// The enum-typed properties from here on follow the same pass-through pattern with no
        /// validation. Any int cast to the enum type is stored, even one that matches no member.
        /// </summary>
        protected Gender ContactGender;
        public Gender Contact_Gender
        {
            get { return ContactGender; }
            set { ContactGender = value; }
        }

        protected MaritalStatus ContactMaritalStatus;
        public MaritalStatus Contact_Marital_Status
        {
            get { return ContactMaritalStatus; }
            set { ContactMaritalStatus = value; }
        }
        protected StatusValues StatusValue;
        public StatusValues Status
        {
            get { return StatusValue; }
            set { StatusValue = value; }
        }

        protected EmailStatus EmailStatusGETSET;
        public EmailStatus EmailStatusValue
        {
            get { return EmailStatusGETSET; }
            set { EmailStatusGETSET = value; }
        }

        protected SMSStatus SMSStatusGETSET;
        public SMSStatus SMSStatusValue
        {
            get { return SMSStatusGETSET; }
            set { SMSStatusGETSET = value; }
        }

        protected EmailFormat EMailFormatValue;
        public EmailFormat EmailFormatType
        {
            get { return EMailFormatValue; }
            set { EMailFormatValue = value; }
        }

        /// <summary>
        /// Created once in the constructor and exposed without a setter, so entries are added to
        /// this same instance. Keys compare case-sensitively under the default comparer. Add with
        /// an existing key throws, while the indexer overwrites. Values are plain objects and may
        /// be null.
        /// </summary>
        protected System.Collections.Generic.Dictionary<string, object> CustomFieldValue;
        public System.Collections.Generic.Dictionary<string, object> CustomField { get { return CustomFieldValue; } }

        /// <summary>
        /// Unlike CustomField, this list is created by a field initializer and can be replaced
        /// through ListID. Assigning null makes ListID return null. Entries are untyped, so numbers
        /// and strings can be mixed.
        /// </summary>
        protected System.Collections.ArrayList ListIDS = new System.Collections.ArrayList();
        public System.Collections.ArrayList ListID
        {
            get { return ListIDS; }
            set { ListIDS = value; }
        }

        /// <summary>
        /// A single int kept separately from the ListID collection. Both can be set on one
        /// instance, and nothing here reconciles them.
        /// </summary>
        public int ListId { get; set; }

        public int ListGroupId { get; set; }
        public string ListName { get; set; }

        public string ListOwnerName { get; set; }

        public string ListOwnerEmail { get; set; }

        public string ListOwnerReplyEmail { get; set; }

        public string ListCompanyName { get; set; }

        /// <summary>
        /// The YesNoValue members are public fields, not properties. NA is also the enum's zero
        /// value, so a new instance reads NA here even without the initializer.
        /// </summary>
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
        /// KeepPrivateList has the same three members as YesNoValue but is a distinct type, so
        /// values cannot pass between them without a cast.
        /// </summary>
        public KeepPrivateList KeepPrivate
        {
            get { return KeepPrivateValue; }
            set { KeepPrivateValue = value; }
        }

        protected KeepPrivateList KeepPrivateValue;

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

        public int MessageID { get; set; }
        /// <summary>
        /// Holds a single MessageType. The enum has no Flags attribute, so OR-ing members gives the
        /// wrong member: email|sms is 1|2 = 3, which reads as autoresponder.
        /// </summary>
        protected MessageType MessageTypeValue;
        public MessageType MessageTypes
        {
            get { return MessageTypeValue; }
            set { MessageTypeValue = value; }
        }

        public string MessageSubject { get; set; }

        public string MessageFromEmail { get; set; }

        public string MessageFromName { get; set; }

        public string MessageReplyEmail { get; set; }
        /// <summary>
        /// The fetch switch, FetchHTMLURLAddress and HTMLURLWhen are independent. Nothing here
        /// requires an address when the switch is YES.
        /// </summary>
        public YesNoValue FetchHTMLFromURL = YesNoValue.NA;

        public string FetchHTMLURLAddress { get; set; }
        protected FetchHTMLURLWhen FetchHTMLURLWhenValue;
        public FetchHTMLURLWhen HTMLURLWhen
        {
            get { return FetchHTMLURLWhenValue; }
            set { FetchHTMLURLWhenValue = value; }
        }

        public YesNoValue FetchTextFromURL = YesNoValue.NA;

        public string FetchTextURLAddress { get; set; }
        protected FetchTextURLWhen FetchTextURLWhenValue;
        public FetchTextURLWhen TextURLWhen
        {
            get { return FetchTextURLWhenValue; }
            set { FetchTextURLWhenValue = value; }
        }

        /// <summary>
        /// MessageFilterId and MessageTemplateID below start at -1 from the constructor, unlike
        /// MessageID, which starts at 0.
        /// </summary>
        public YesNoValue MessageIsCopyText = YesNoValue.NA;
        public int MessageFilterId { get; set; }

        public int MessageTemplateID { get; set; }

        /// <summary>
        /// This flag and MessageSendSchedules are separate. The schedule reads NA until it is set,
        /// whatever the flag says.
        /// </summary>
        public YesNoValue MessageIsSendScheduled=YesNoValue.NA;
        public MessageSendSchedule MessageSendSchedules
        {
            get { return MessageSendScheduleValue; }
            set { MessageSendScheduleValue = value; }
        }

        protected MessageSendSchedule MessageSendScheduleValue;
        public YesNoValue MessageApprovalRequired = YesNoValue.NA;
        public string MessageApprovalName { get; set; }

        public string MessageApprovalEmail { get; set; }
        public MessageStatusValues MessageStatus
        {
            get { return MessageStatusValue; }
            set { MessageStatusValue = value; }
        }

        protected MessageStatusValues MessageStatusValue;
        public MessagePriority MessagePriorityValues
        {
            get { return MessagePriorityValue; }
            set { MessagePriorityValue = value; }
        }

        protected MessagePriority MessagePriorityValue;
        public string MessageCharacterSet { get; set; }

        public MessageEncodingValues MessageEncoding
        {
            get { return MessageEncodingValue; }
            set { MessageEncodingValue = value; }
        }

        protected MessageEncodingValues MessageEncodingValue;
        public YesNoValue MessagesEmbedImages = YesNoValue.NA;
        public YesNoValue TrackLinks = YesNoValue.NA;
        public YesNoValue MessagesTrackReads = YesNoValue.NA;
        public YesNoValue MessagesInsertUnsubscribeLinks =YesNoValue.NA;
        public YesNoValue MessagesCanSpamFooter = YesNoValue.NA;
        public YesNoValue MessagesIncludeAnalytics = YesNoValue.NA;
        /// <summary>
        /// Recipient values are plain strings with no format check here.
        /// </summary>
        public string RecipientEmail { get; set; }

        public string RecipientMobile { get; set; }
        public string Template_Name { get; set; }

        public string Template_Email_Subject { get; set; }

        public string Template_From_Name { get; set; }

        public string Template_From_Email { get; set; }

        public string Template_Reply_Email { get; set; }
        public Template_Status_Values Template_Status
        {
            get { return Template_Status_Value; }
            set { Template_Status_Value = value; }
        }

        protected Template_Status_Values Template_Status_Value;
        public Template_Types Template_Type
        {
            get { return Template_Type_Value; }
            set { Template_Type_Value = value; }
        }

        protected Template_Types Template_Type_Value;
        /// <summary>
        /// The Template_ settings parallel the message fetch and tracking settings but use their
        /// own enum types. Template_Html_Fetch_When has the same members as FetchHTMLURLWhen, yet
        /// neither is assignable to the other without a cast.
        /// </summary>
        public YesNoValue Template_Is_Html_Fetch_From_Url= YesNoValue.NA;
        public string Template_Html_Fetch_URL { get; set; }
        public Template_Html_Fetch_When TemplateHtmlFetchWhen
        {
            get { return TemplateHtmlFetchWhenValue; }
            set { TemplateHtmlFetchWhenValue = value; }
        }

        protected Template_Html_Fetch_When TemplateHtmlFetchWhenValue;
        public YesNoValue Template_Is_Text_Fetch_From_Url = YesNoValue.NA;
        public string Template_Text_Fetch_Url { get; set; }
        public Template_Text_Fetch_When TemplateTextFetchWhen
        {
            get { return TemplateTextFetchWhenValue; }
            set { TemplateTextFetchWhenValue = value; }
        }

        protected Template_Text_Fetch_When TemplateTextFetchWhenValue;

        public YesNoValue Template_Is_Copy_Text_Auto = YesNoValue.NA;
        public YesNoValue Template_Embed_Images = YesNoValue.NA;
        public YesNoValue Template_Track_Links = YesNoValue.NA;
        public YesNoValue Template_Track_Reads = YesNoValue.NA;
        public YesNoValue Template_Insert_Unsubscribe_Link = YesNoValue.NA;
        public YesNoValue Template_Can_Spam_Footer = YesNoValue.NA;
        public YesNoValue Template_Include_Analytics = YesNoValue.NA;

        /// <summary>
        /// Template_IDS is a string with no format fixed here. Template_Id is an int that the
        /// constructor sets to -1.
        /// </summary>
        public string Template_IDS { get; set; }
        public int Template_Id { get; set; }

        /// <summary>
        /// Created in the constructor and read-only, like CustomField. A Dictionary does not
        /// guarantee enumeration order, so the sequence of several sort keys is not fixed by this
        /// type.
        /// </summary>
        protected System.Collections.Generic.Dictionary<string, OrderDirection> ListOrder;
        public System.Collections.Generic.Dictionary<string, OrderDirection> Order { get { return ListOrder; } }


        /// <summary>
        /// Page and Limit have no range check, so zero or negative values are kept as given.
        /// </summary>
        public int Page { get; set; }

        public int Limit { get; set; }

        /// <summary>
        /// The dictionaries must be created here, because their properties have no setter and no
        /// caller could supply them later.
        /// </summary>
        public Properties()
        {
            // The -1 values make an unset id distinguishable from 0.
            Contact_Country_Id = -1;
            Contact_City_Id = -1;
            Contact_Date_Of_Birth = -1;
            MessageFilterId = -1;
            MessageTemplateID = -1;
            ListOrder = new System.Collections.Generic.Dictionary<string, OrderDirection>();
            CustomFieldValue = new System.Collections.Generic.Dictionary<string, object>();
            Template_Id = -1;
        }

        /// <summary>
        /// ToString returns member names exactly as declared, so Unknown keeps its capital while
        /// male and female are lowercase.
        /// </summary>
        public enum Gender
        {
            NA,
            Unknown,
            male,
            female,
        }

        public enum MaritalStatus
        {
            NA,
            unknown,
            single,
            married,
        }

        public enum StatusValues
        {
            NA,
            on,
            off,
            suppressed,
        }

        /// <summary>
        /// EmailCmapping and MobileCmapping have identical members and numbering (NA=0 through 5)
        /// but are distinct types.
        /// </summary>
        public enum EmailCmapping
        {
            NA,
            subscribed,
            unsubscribed,
            unconfirmed,
            confirmed,
            forwareded,
        }

        public enum MobileCmapping
        {
            NA,
            subscribed,
            unsubscribed,
            unconfirmed,
            confirmed,
            forwareded,
        }

        /// <summary>
        /// EmailStatus and SMSStatus likewise match member for member. always_send is 4 in both.
        /// </summary>
        public enum EmailStatus
        {
            NA,
            none,
            bouncing,
            bounced,
            always_send,
        }

        public enum SMSStatus
        {
            NA,
            none,
            bouncing,
            bounced,
            always_send,
        }

        public enum EmailFormat
        {
            NA,
            html,
            text,
        }

        /// <summary>
        /// Members are NA=0, YES=1, NO=2, so numeric casts do not follow true/false. (YesNoValue)1
        /// is YES, but (YesNoValue)0 is NA, not NO.
        /// </summary>
        public enum YesNoValue
        {
            NA,
            YES,
            NO,
        }

        public enum KeepPrivateList
        {
            NA,
            YES,
            NO,
        }

        /// <summary>
        /// Underlying values run from NA=0 through base64=5 in declaration order.
        /// </summary>
        public enum MessageEncodingValues
        {
            NA,
            bit7,
            bit8,
            binary,
            quoted_printable,
            base64,
        }

        public enum MessageType
        {
            NA,
            email,
            sms,
            autoresponder,
            spooler,
        }

        public enum MessagePriority
        {
            NA,
            low,
            medium,
            high,
        }

        public enum FetchTextURLWhen
        {
            NA,
            now,
            confirm,
            send,
        }

        public enum FetchHTMLURLWhen
        {
            NA,
            now,
            confirm,
            send,
        }

        /// <summary>
        /// Fourteen members, NA=0 through failed=13. Declaration order gives each its number, so
        /// inserting a member shifts every later value.
        /// </summary>
        public enum MessageStatusValues
        {
            NA,
            composing,
            prepare,
            preparing,
            queue,
            queueing,
            sending,
            paused,
            final_pass,
            sent,
            cancelled,
            approval_pending,
            approval_rejected,
            failed,
        }

        /// <summary>
        /// Holds only a repeat kind, with no interval or count. once is 1 and monthly is 5.
        /// </summary>
        public enum MessageSendSchedule
        {
            NA,
            once,
            weekdays,
            daily,
            weekly,
            monthly,
        }

        public enum Template_Status_Values
        {
            NA,
            Public,
            Private,
        }

        public enum Template_Types
        {
            NA,
            template,
            component,
        }

        public enum Template_Text_Fetch_When
        {
            NA,
            now,
            confirm,
            send,
        }

        public enum Template_Html_Fetch_When
        {
            NA,
            now,
            confirm,
            send,
        }

        /// <summary>
        /// The only nested enum without NA. ASC is 0, so a default OrderDirection reads ASC, and
        /// each Order entry carries its direction explicitly when added.
        /// </summary>
        public enum OrderDirection
        {
            ASC,
            DESC,
        }
    }
}
