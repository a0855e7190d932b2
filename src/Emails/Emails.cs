/*
 * Holds the settings, account credentials and result fields of one transactional email request in
 * a mutable object. Callers set the public properties and fields. The result fields and the
 * transaction status have private setters, so only code inside the class can fill them. Every
 * tri-state YesNoValue flag starts at NA, the collections start empty rather than null, and the
 * constructor marks the transaction "Successful" before any call is made.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZenteRio.Emails
{
    /// <summary>
    /// Send transactional emails using Bridario API V2. 
    /// </summary>
    public partial class Emails
    {
        /// <summary>
        /// Backing field for MessageTypes. Until something assigns it, it holds the enum's zero
        /// value, as do the other enum-typed backing fields below.
        /// </summary>
        protected MessageType MessageTypeValue;
        public int? MessageID { set; get; }
        public MessageType MessageTypes { 
            get { return this.MessageTypeValue; }
            set { this.MessageTypeValue = value; } 
        }
        public string MessageCampaignName { set; get; }
        public String MessageSubject { set; get; }
        public String MessageFromEmail { set; get; }
        public String MessageFromName { set; get; }
        public String MessageReplyEmail { set; get; }
        public String HTMLOriginal { set; get; }
        public String TextOriginal { set; get; }
        public String FetchHTMLURLAddress { set; get; }
        /// <summary>
        /// This is a public field, not a property, so it is assigned directly. NA is its starting
        /// state and is distinct from an explicit yes or no.
        /// </summary>
        public YesNoValue FetchHTMLFromURL = YesNoValue.NA;
        protected FetchHTMLURLWhen FetchHTMLURLWhenValue;
        public FetchHTMLURLWhen HTMLURLWhen
        {
            get { return this.FetchHTMLURLWhenValue; }
            set { this.FetchHTMLURLWhenValue = value; }
        }
        public String FetchTextURLAddress { set; get; }
        public YesNoValue FetchTextFromURL = YesNoValue.NA;
        protected FetchTextURLWhen FetchTextURLWhenValue;
        public FetchTextURLWhen TextURLWhen
        {
            get { return this.FetchTextURLWhenValue; }
            set { this.FetchTextURLWhenValue = value; }
        }
        public String ListIDs { set; get; }
        public int? MessageFilterId { set; get; }
        public int? MessageTemplateID { set; get; }
        /// <summary>
        /// Nullable int, so a schedule date is held as a number and not as a DateTime. Null means
        /// no date was given.
        /// </summary>
        public int? SendScheduleDate { set; get; }
        protected MessageSendSchedule MessageSendScheduleValue;
        public MessageSendSchedule MessageSendSchedules
        {
            get { return this.MessageSendScheduleValue; }
            set { this.MessageSendScheduleValue = value; }
        }
        public String MessageApprovalName { get; set; }
        public String MessageApprovalEmail { set; get; }
        /// <summary>
        /// These flags all start at NA, so a new instance carries no yes or no choice for any of
        /// them until a caller sets one.
        /// </summary>
        public YesNoValue MessageIsCopyText = YesNoValue.NA;
        public YesNoValue MessageIsSendScheduled = YesNoValue.NA;
        public YesNoValue MessageApprovalRequired = YesNoValue.NA;
        public YesNoValue InlineCss = YesNoValue.NA;
        public YesNoValue MessagesEmbedImages = YesNoValue.NA;
        public YesNoValue TrackLinks = YesNoValue.NA;
        public YesNoValue MessagesTrackReads = YesNoValue.NA;
        public YesNoValue MessagesInsertUnsubscribeLinks = YesNoValue.NA;
        public YesNoValue MessagesCanSpamFooter = YesNoValue.NA;
        public YesNoValue MessagesIncludeAnalytics = YesNoValue.NA;
        protected MessageStatusValues MessageStatusValue;
        public MessageStatusValues MessageStatus
        {
            get { return this.MessageStatusValue; }
            set { this.MessageStatusValue = value; }
        }
        protected MessagePriority MessagePriorityValue;
        public MessagePriority MessagePriorityValues
        {
            get { return this.MessagePriorityValue; }
            set { this.MessagePriorityValue = value; }
        }
        public String MessageCharacterSet { set; get; }
        protected MessageEncodingValues MessageEncodingValue;
        public MessageEncodingValues MessageEncoding
        {
            get { return this.MessageEncodingValue; }
            set { this.MessageEncodingValue = value; }
        }
        public String RecipientEmail { set; get; }
        public String RecipientMobile { set; get; }
        public String URL { set; get; }
        public String Username { set; get; }
        public String Password { set; get; }
        /// <summary>
        /// Private and set only by this initializer, so callers cannot change the version string
        /// from outside the class.
        /// </summary>
        private String Version = "2.0";
        /// <summary>
        /// Maps a string key to a sort direction. As a Dictionary it holds each key at most once,
        /// and its enumeration order is not guaranteed.
        /// </summary>
        public Dictionary<String, OrderDirection> OrderBy = new Dictionary<String, OrderDirection>();
        /// <summary>
        /// The constructor sets this status, and its private setter lets only code inside the class
        /// change it. TransactionStatusCode and TransactionStatusAdditional stay null until that
        /// code fills them.
        /// </summary>
        public String TransactionStatus { get; private set; }
        public String TransactionStatusCode { get; private set; }
        public String TransactionStatusAdditional { get; private set; }
        /// <summary>
        /// Page and Limit are nullable, so null stands for not given, as opposed to zero.
        /// </summary>
        public int? Page { set; get; }
        public int? Limit { set; get; }
        /// <summary>
        /// Starts as an empty list, not null, so callers can enumerate it before any records are
        /// added.
        /// </summary>
        public List<Emails> ReturnData = new List<Emails>();
        /// <summary>
        /// String-to-string map that starts empty. Add throws on a duplicate key, while the indexer
        /// overwrites the earlier value.
        /// </summary>
        public Dictionary<String, String> Attachments = new Dictionary<String, String>();

        // return message
        public String Hash { get; private set; }
        /// <summary>
        /// Result values with private setters. Each stays null until code inside the class assigns
        /// it, which lets a zero count be told apart from a value that was never filled in.
        /// </summary>
        public int? DateCreated { get; private set; }
        public int? SendDate { get; private set; }
        public int? ApprovalRequestDate { get; private set; }
        public int? ApprovalDate { get; private set; }
        public int? TotalSent { get; private set; }
        public int? TotalFailed { get; private set; }
        public int? TotalToBeQueued { get; private set; }
        public int? TotalQueued { get; private set; }
        public int? TotalInQueue { get; private set; }
        public int? TotalLinkClicks { get; private set; }
        public int? TotalLinkClicksUnique { get; private set; }
        public int? TotalReads { get; private set; }
        public int? TotalReadsInferred { get; private set; }
        public int? TotalReadsUnique { get; private set; }
        public int? TotalUnsubscribes { get; private set; }
        public int? TotalBounces { get; private set; }
        public int? TotalBouncesHard { get; private set; }
        public int? TotalBouncesSoft { get; private set; }
        public int? TotalBouncesPolicy { get; private set; }
        public int? TotalBouncesBlacklist { get; private set; }
        public int? TotalComplaints { get; private set; }
        public int? TotalComplaintsReal { get; private set; }
        public int? TotalComplaintsFBL { get; private set; }
        public int? TotalForwards { get; private set; }
        public int? TotalAutoresponders { get; private set; }
        public int? TotalBouncesUnidentified { get; private set; }
        public int? SpamDisplayScore { get; private set; }
        /// <summary>
        /// Kept as a plain string, separate from the MessageEncoding enum that callers set on the
        /// request.
        /// </summary>
        public String ReturnMessageEncoding { get; private set; }
        public String PublicReportURL { get; private set; }
        public String ExportReportURL { get; private set; }

        /// <summary>
        /// Creates an instance whose TransactionStatus already reads "Successful", while every
        /// other property starts unset. The status therefore reports success until code in the
        /// class records a different outcome.
        /// </summary>
        public Emails()
        {
            TransactionStatus = "Successful";
        }
    }
}
