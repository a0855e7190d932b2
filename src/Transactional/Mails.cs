/*
 * Wraps a REST API for transactional mail, using paths under URL + "/api/2.0/trans_mails". Callers
 * set URL, Username, Password and the request fields first, then call one of four methods: fetch
 * one mail, list mails with filters and ordering, create a mail, or send a stored template. Each
 * method turns the public fields into a parameter dictionary and passes it to REST.Get or
 * REST.Post with the credentials and "JSON". It returns the raw response string and parses the
 * reply into new Mails objects in ReturnData, marked "Successful" or "Error". Most checks that
 * fail before a request return a plain message instead of the service's JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRio.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;

namespace ZenteRio.Transactional
{
    /// <summary>
    /// One type plays two roles: the instance the caller fills in builds the request, and the
    /// instances placed in ReturnData hold one parsed mail record each.
    /// </summary>
    public class Mails
    {
        #region Properties & Enums
        /// <summary>
        /// Inserted into every request path, so a URL of "X" gives "X/api/2.0/trans_mails".
        /// </summary>
        private string Version = "2.0";
        public int? MailID { get; set; }
        public string TransactionID { get; set; }
        /// <summary>
        /// NA means "no filter": ListTransactionalMails sends any other member's name as
        /// filters[send_status], so bounced is sent as "bounced".
        /// </summary>
        public enum StatusValue
        {
            NA,
            include,
            sent,
            failed,
            bounced,
            suppressed
        }
        /// <summary>
        /// Filled only on result objects, from the response's send_status text.
        /// </summary>
        public string SendStatus { get; private set; }
        /// <summary>
        /// Public backing field for TransactionSendStatus, and the field ListTransactionalMails
        /// reads as its status filter.
        /// </summary>
        public StatusValue SendStatusValue;
        public StatusValue TransactionSendStatus
        {
            get { return SendStatusValue; }
            set { SendStatusValue = value; }
        }
        /// <summary>
        /// NA leaves the option out of the request, and YES or NO are sent lowercased as "yes" or
        /// "no".
        /// </summary>
        public enum YesNoValue
        {
            NA,
            YES,
            NO
        }
        /// <summary>
        /// Kept as text: the list parser stores the JSON token's ToString() form, and the
        /// single-mail parser assigns the dynamic value.
        /// </summary>
        public string CountOpens { get; private set; }
        public string CountLinkClicks { get; private set; }
        public string SendMTAStatus { get; private set; }
        /// <summary>
        /// Enter the URL supplied by "Bridario - API & Developer".
        /// </summary>
        public string URL { get; set; }
        /// <summary>
        /// Sent as the "identifier" parameter by SendTransTemplate, even when it is null.
        /// </summary>
        public string TemplateHash { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// "Successful" or "Error" on parsed results. It is also set on the calling instance when
        /// GetTransactionalMail has no TransactionID, and holds the service's error message on a
        /// failed template send.
        /// </summary>
        public string TransactionStatus { get; private set; }
        public string TransactionStatusCode { get; private set; }
        public string TransactionStatusAdditional { get; private set; }

        /// <summary>
        /// Page and Limit are sent as "page" and "count" only when they have a value.
        /// </summary>
        public int? Page { get; set; }
        public int? Limit { get; set; }
        public string EmailSentFrom { get; set; }
        public string EmailSentTo { get; set; }
        public string Subject { get; set; }
        public string TransGroupName { get; set; }
        public string BodyText { get; set; }
        public string BodyHTML { get; set; }
        public int HTTPStatusCode { get; set; }
        public string HTTPStatusDescription { get; set; }

        /// <summary>
        /// ClicksGT and OpensGT go out unchanged as filters[link_clicks] and filters[opens] when
        /// set.
        /// </summary>
        public int? ClicksGT { get; set; }
        public int? OpensGT { get; set; }
        public int? GroupID { get; set; }
        public int DateQueued { get; set; }
        /// <summary>
        /// Unix-style integer read from send_date, and left at 0 when the field is missing or not
        /// an integer.
        /// </summary>
        public int DateSent { get; set; }
        public string ReturnEmail { get; set; }

        /// <summary>
        /// Member names match the response field names, and the chosen member is added to the
        /// parameters as an enum object under "order".
        /// </summary>
        public enum OrderField
        {
            id,
            send_email_from,
            send_email_to,
            send_date,
            send_status,
            total_opens,
            total_link_clicks
        }
        public enum OrderDirection
        {
            ASC,
            DESC
        }
        public Dictionary<OrderField, OrderDirection> OrderBy = new Dictionary<OrderField, OrderDirection>();

        /// <summary>
        /// Replaced with a new list by every call that reaches parsing, so results from an earlier
        /// call do not carry over, except in the list-parsing failure case noted below.
        /// </summary>
        public List<Mails> ReturnData = new List<Mails>();
        /// <summary>
        /// For create and template calls, each key and value becomes headers[from][key] or
        /// settings[from][key] = value. ListTransactionalMails sends only the key as a filter, so
        /// it accepts at most one entry, since a second Add with the same parameter name throws.
        /// </summary>
        public Dictionary<string, string> FromEmail = new Dictionary<string, string>();
        public Dictionary<string, string> ReplyEmail = new Dictionary<string, string>();
        public Dictionary<string, string> ToEmail = new Dictionary<string, string>();
        public Dictionary<string, string> CCEmail = new Dictionary<string, string>();
        /// <summary>
        /// Each entry is sent as headers[trans-key], so a key of "ref" becomes
        /// "headers[trans-ref]".
        /// </summary>
        public Dictionary<string, string> TransCustomField = new Dictionary<string, string>();

        /// <summary>
        /// Key is the file name without extension and value is a file path. The path's extension is
        /// appended, so key "invoice" with a path ending ".pdf" is sent as "invoice.pdf".
        /// </summary>
        public Dictionary<string, string> Attachments = new Dictionary<string, string>();
        /// <summary>
        /// Key is the content id and value is a file path. The sent file name is made up as
        /// "default" + position + extension.
        /// </summary>
        public Dictionary<string, string> EmbeddedImages = new Dictionary<string, string>();
        public YesNoValue TrackOpens = YesNoValue.NA;
        public YesNoValue TrackLinks = YesNoValue.NA;
        public YesNoValue BatchSend = YesNoValue.NA;

        /// <summary>
        /// Each entry becomes settings[key], and only SendTransTemplate uses it.
        /// </summary>
        public Dictionary<string, string> Settings = new Dictionary<string, string>();

        public Dictionary<string, string> Tags = new Dictionary<string, string>();
        /// <summary>
        /// Outer key must equal a ToEmail key to be used, and inner pairs become per-recipient
        /// emails[address][tag] values.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> UniqueTags = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// Filled on the result object from collection.transaction_id.data of a create response.
        /// </summary>
        public Dictionary<string, string> NewTransactionID = new Dictionary<string, string>();

        /// <summary>
        /// Each key is the start and each value the end of a send-date range.
        /// </summary>
        public Dictionary<int, int> FilterDayBetween = new Dictionary<int, int>();
        #endregion



        /// <summary>
        /// Get details about a specific transactional mail.
        /// </summary>
        public string GetTransactionalMail()
        {
            // SET THE URL
            string RequestURL = URL;
            if (!string.IsNullOrEmpty(URL))
            {
                // URL is assigned to RequestURL above, so this only adds the versioned path when a
                // base URL is present.
                RequestURL = URL + "/api/" + Version + "/trans_mails";
            }

            // Returns a plain sentence rather than JSON, so callers that parse the return value
            // must check for it.
            if (this.Username == "" || this.Password == "")
            {
                return "Username and Password are required.";
            }
            // This status goes on the calling instance, not in ReturnData, and ReturnData is left
            // as it was.
            if (string.IsNullOrEmpty(TransactionID))
            {
                TransactionStatus = "A transaction id must be supplied";
                return TransactionStatus;
            }

            // TransactionID is passed as the identifier argument next to the base path.
            string ReturnFromService = REST.Get(RequestURL, Username, Password, TransactionID, "JSON");

            // Dynamic access on the parsed JSON yields null for a missing property, so a reply
            // with no "item" throws on the first member access below and lands in the catch.
            dynamic json = JsonConvert.DeserializeObject(ReturnFromService);
            Mails DataReturned = new Mails();
            ReturnData = new List<Mails>();
            try
            {
                // Fields are copied one by one into the same object, so a failure partway leaves
                // the earlier fields filled when the catch marks it "Error".
                DataReturned.TransactionID = json.item.id;
                DataReturned.EmailSentFrom = json.item.send_email_from;
                DataReturned.EmailSentTo = json.item.send_email_to;
                DataReturned.GroupID = json.item.group_id;
                DataReturned.SendStatus = json.item.send_status;
                DataReturned.DateSent = json.item.send_date;
                DataReturned.CountOpens = json.item.opens;
                DataReturned.CountLinkClicks = json.item.link_clicks;
                DataReturned.SendMTAStatus = json.item.send_mta_status;
                DataReturned.TransactionStatus = "Successful";
                ReturnData.Add(DataReturned);
            }
            catch
            {
                // The inner guard covers a reply that did not parse into an object at all, in
                // which case nothing is added and ReturnData stays empty.
                try
                {
                    DataReturned.TransactionStatus = "Error";
                    DataReturned.TransactionStatusAdditional = json.original_message;
                    ReturnData.Add(DataReturned);
                }
                catch { }
            }
            // The raw service text is returned whether parsing succeeded or not, and ReturnData
            // carries the parsed outcome.
            return ReturnFromService;
        }
        
        /// <summary>
        /// List all transactional mails.
        /// </summary>
        public string ListTransactionalMails()
        {
            // SET THE URL
            string RequestURL = URL;
            // This method refuses to send without a base URL.
            if (!string.IsNullOrEmpty(URL))
            {
                RequestURL = URL + "/api/" + Version + "/trans_mails";
            }
            else
            {
                return "URL is required";
            }

            if (this.Username == "" || this.Password == "")
            {
                return "Username and Password are required.";
            }

            // Keys are the service's bracketed parameter names, and the values are boxed ints,
            // strings or enums.
            Dictionary<string, object> ExtraRequestParams = new Dictionary<string, object>();

            #region SETUP VARIABLES

            if (Page.HasValue)
            {
                ExtraRequestParams.Add("page", Page);
            }

            if (Limit.HasValue)
            {
                ExtraRequestParams.Add("count", Limit);
            }

            // OrderBy
            foreach (KeyValuePair<OrderField, OrderDirection> pair in OrderBy)
            {
                // ExtraRequestParams is a dictionary, so only the first OrderBy entry is sent.
                ExtraRequestParams.TryAdd("order", pair.Key);
                ExtraRequestParams.TryAdd("direction", pair.Value);
            }

            //FilterDayBetween
            if (FilterDayBetween.Count > 0)
            {
                foreach (KeyValuePair<int, int> Between in FilterDayBetween)
                {
                    // The key and value are joined with a comma, e.g. 1400000000 and 1400086400
                    // give "1400000000,1400086400". Only the first pair is sent.
                    ExtraRequestParams.TryAdd("filters[send_date]", Between.Key + "," + Between.Value);
                }
            }

            // Sent as filters[trans_group_id] only when set.
            if (GroupID.HasValue)
            {
                ExtraRequestParams.Add("filters[trans_group_id]", GroupID);
            }
            if (FromEmail.Count > 0)
            {
                foreach (KeyValuePair<string, string> pair in FromEmail)
                {
                    ExtraRequestParams.Add("filters[send_email_from]", pair.Key);
                }
            }
            if (ToEmail.Count > 0)
            {
                foreach (KeyValuePair<string, string> pair in ToEmail)
                {
                    ExtraRequestParams.Add("filters[send_email_to]", pair.Key);
                }
            }
            // Any member other than NA adds the status filter, using the enum name as written.
            switch (SendStatusValue)
            {
                case StatusValue.NA:
                    break;
                default:
                    ExtraRequestParams.Add("filters[send_status]", SendStatusValue.ToString());
                    break;
            }
            if (ClicksGT.HasValue)
            {
                ExtraRequestParams.Add("filters[link_clicks]", ClicksGT);
            }
            if (OpensGT.HasValue)
            {
                ExtraRequestParams.Add("filters[opens]", OpensGT);
            }

            #endregion

            // An empty identifier is passed, so the request goes to the collection path with the
            // parameters built above.
            string ReturnFromService = REST.Get(RequestURL, Username, Password, "", ExtraRequestParams, "JSON");

            #region PROCESS RETURN

            // Parsing happens outside the try, so a non-JSON reply throws to the caller instead of
            // producing an "Error" entry.
            JObject resultsObject = JObject.Parse(ReturnFromService);

            try
            {
                // A missing "collection" gives a null array, so .Count throws and the catch runs.
                // That happens before ReturnData is reset, so the Error entry is appended to the
                // previous call's results.
                JArray resultsObjectArray = (JArray)resultsObject["collection"];
                ReturnData = new List<Mails>();
                
                // Each field has its own guard, so a missing or mistyped field leaves its default
                // (null, or 0 for DateSent) without dropping the record.
                for (int i = 0; i < resultsObjectArray.Count; i++)
                {
                    Mails DataReturned = new Mails();

                    try
                    {
                        DataReturned.TransactionID = (string)resultsObject["collection"][i]["data"]["id"];
                    }
                    catch { }
                    try
                    {
                        DataReturned.EmailSentFrom = (string)resultsObject["collection"][i]["data"]["send_email_from"];
                    }
                    catch { }
                    try
                    {
                        DataReturned.EmailSentTo = (string)resultsObject["collection"][i]["data"]["send_email_to"];
                    }
                    catch { }
                    try
                    {
                        DataReturned.Subject = (string)resultsObject["collection"][i]["data"]["subject"];
                    }
                    catch { }
                    try
                    {
                        DataReturned.SendStatus = (string)resultsObject["collection"][i]["data"]["send_status"];
                    }
                    catch { }
                    try
                    {
                        // An explicit int cast of a missing or null token throws, which is caught
                        // here and leaves DateSent at 0.
                        DataReturned.DateSent = (int)resultsObject["collection"][i]["data"]["send_date"];
                    }
                    catch { }
                    try
                    {
                        // ToString() on a missing token throws, so the count stays null, and a
                        // present number is stored as its text form.
                        DataReturned.CountOpens = resultsObject["collection"][i]["data"]["total_opens"].ToString();
                    }
                    catch { }
                    try
                    {
                        DataReturned.CountLinkClicks = resultsObject["collection"][i]["data"]["total_link_clicks"].ToString();
                    }
                    catch { }
                    // Every element in the array is marked "Successful", however many of its
                    // fields were missing.
                    DataReturned.TransactionStatus = "Successful";
                    ReturnData.Add(DataReturned);
                }
            }
            catch
            {
                try
                {
                    // Added when the reply holds no usable collection array, with a fixed
                    // explanatory message.
                    Mails DataReturned = new Mails();
                    DataReturned.TransactionStatus = "Error";
                    DataReturned.TransactionStatusAdditional = "No transactional mails to display.";
                    ReturnData.Add(DataReturned);
                }
                catch { }
            }

            #endregion

            return ReturnFromService;
        }
        
        /// <summary>
        /// Create a transactional mail.
        /// </summary>
        public string CreateTransactionalMail()
        {
            // Parameter names follow the service's headers[...], body[...], attachments[n][...]
            // and options[...] form.
            Dictionary<string, object> ExtraRequestParams = new Dictionary<string, object>();
            
            // SET THE URL
            string RequestURL = URL;
            if (!string.IsNullOrEmpty(URL))
            {
                RequestURL = URL + "/api/" + Version + "/trans_mails";
            }

            // Checks run in order from credentials through sender, recipient and subject, and the
            // first missing one ends the call before any request is sent.
            if (this.Username == "" || this.Password == "")
            {
                return "Username and Password are required.";
            }

            #region SETUP MANDATORY VARIABLES

            //  check sender email
            if (FromEmail.Count > 0)
            {
                // With FromEmail {"k":"v"} the parameter "headers[from][k]" = "v" is added, and
                // reply-to entries are added in both branches below.
                foreach (KeyValuePair<string, string> pair in FromEmail)
                {
                    ExtraRequestParams.Add("headers[from][" + pair.Key + "]", pair.Value);
                }
                if (ReplyEmail.Count > 0)
                {
                    foreach (KeyValuePair<string, string> pair in ReplyEmail)
                    {
                        ExtraRequestParams.Add("headers[reply_to][" + pair.Key + "]", pair.Value);
                    }
                }
            }
            else
            {
                if (ReplyEmail.Count > 0)
                {
                    foreach (KeyValuePair<string, string> pair in ReplyEmail)
                    {
                        ExtraRequestParams.Add("headers[reply_to][" + pair.Key + "]", pair.Value);
                    }
                }
                else
                {
                    // Validation failures return a JSON-shaped status with status_code "0", in the
                    // same shape the service uses, and leave ReturnData unchanged.
                    return "{\"status\":{\"status_code\":\"0\",\"status_description\":\"From or Reply email is required\"}}";
                }
            }

            // At least one recipient is required. Each key and value becomes headers[to][key] =
            // value.
            if (ToEmail.Count > 0)
            {
                foreach (KeyValuePair<string, string> pair in ToEmail)
                {
                    ExtraRequestParams.Add("headers[to][" + pair.Key + "]", pair.Value);
                }
            }
            else
            {
                return "{\"status\":{\"status_code\":\"0\",\"status_description\":\"To email is required\"}}";
            }

            // CC entries are optional and use the same key and value layout as To.
            foreach (KeyValuePair<string, string> pair in CCEmail)
            {
                ExtraRequestParams.Add("headers[cc][" + pair.Key + "]", pair.Value);
            }

            // An empty or null Subject is rejected.
            if (!string.IsNullOrEmpty(Subject))
            {
                ExtraRequestParams.Add("headers[subject]", Subject);
            }
            else
            {
                return "{\"status\":{\"status_code\":\"0\",\"status_description\":\"Subject is required\"}}";
            }

            //  transaction mail group name
            if (!string.IsNullOrEmpty(TransGroupName))
            {
                ExtraRequestParams.Add("headers[trans-group-name]", TransGroupName);
            }
            
            //  Custom fields
            foreach (KeyValuePair<string, string> pair in TransCustomField)
            {
                ExtraRequestParams.Add("headers[trans-" + pair.Key + "]", pair.Value);
            }

            // setup the body params
            if (!string.IsNullOrEmpty(BodyText))
            {
                // Neither body part is required, and both are sent when both are set.
                ExtraRequestParams.Add("body[text]", BodyText);
            }

            if (!string.IsNullOrEmpty(BodyHTML))
            {
                ExtraRequestParams.Add("body[html]", BodyHTML);
            }

            #endregion

            #region SETUP OPTIONAL VARIABLES
            // set up attachments
            int index = 0;
            foreach (KeyValuePair<string, string> pair in Attachments)
            {
                try
                {
                    // Each file is read fully into memory and sent as Base64 text.
                    byte[] bytes = System.IO.File.ReadAllBytes(pair.Value);
                    String file = Convert.ToBase64String(bytes);
                    System.IO.FileInfo file_info = new System.IO.FileInfo(pair.Value);
                    ExtraRequestParams.Add("attachments[" + index + "][filename]", pair.Key + file_info.Extension);
                    ExtraRequestParams.Add("attachments[" + index + "][data]", file);
                    index++;
                }
                catch
                {
                    // Any unreadable file stops the whole call before sending, sets ReturnData to
                    // a single "Error" entry and returns plain text.
                    Mails ErrorReturned = new Mails();
                    ReturnData = new List<Mails>();
                    ErrorReturned.TransactionStatus = "Error";
                    ErrorReturned.TransactionStatusAdditional = "An error occurred, please check that all the files exist, and security settings are correct.";
                    ReturnData.Add(ErrorReturned);
                    return "An error occurred, please check that all the files exist, and security settings are correct.";
                }
            }

            // setup embedded images
            foreach (KeyValuePair<string, string> pair in EmbeddedImages)
            {
                try
                {
                    byte[] bytes = System.IO.File.ReadAllBytes(pair.Value);
                    String file = Convert.ToBase64String(bytes);
                    System.IO.FileInfo file_info = new System.IO.FileInfo(pair.Value);
                    // At index 2, a path ending ".png" is sent as "default2.png" with content_id
                    // set to the dictionary key.
                    ExtraRequestParams.Add("attachments[" + index + "][filename]", "default" + index.ToString() + file_info.Extension);
                    ExtraRequestParams.Add("attachments[" + index + "][data]", file);
                    ExtraRequestParams.Add("attachments[" + index + "][content_id]", pair.Key);
                    index++;
                }
                catch
                {
                    Mails ErrorReturned = new Mails();
                    ReturnData = new List<Mails>();
                    ErrorReturned.TransactionStatus = "Error";
                    ErrorReturned.TransactionStatusAdditional = "An error occurred, please check that all the files exist, and security settings are correct.";
                    ReturnData.Add(ErrorReturned);
                    return "An error occurred, please check that all the files exist, and security settings are correct.";
                }
            }

            // setup optional options params
            if (TrackOpens != YesNoValue.NA)
            {
                // Only options set to YES or NO are sent, as "yes" or "no".
                ExtraRequestParams.Add("options[track_opens]", TrackOpens.ToString().ToLower());
            }
            if (TrackLinks != YesNoValue.NA)
            {
                ExtraRequestParams.Add("options[track_links]", TrackLinks.ToString().ToLower());
            }
            if (BatchSend != YesNoValue.NA)
            {
                ExtraRequestParams.Add("options[batch_send]", BatchSend.ToString().ToLower());
            }

            #endregion

            // post to the service
            string ReturnFromService = REST.Post(RequestURL, Username, Password, ExtraRequestParams, "JSON");

            #region PROCESS RETURN

            dynamic json = JsonConvert.DeserializeObject(ReturnFromService);
            Mails DataReturned = new Mails();
            ReturnData = new List<Mails>();
            try
            {
                // The data object is turned back into text and read as a string-to-string map, so
                // a missing or differently shaped value throws and the reply is recorded as an
                // error.
                DataReturned.NewTransactionID = JsonConvert.DeserializeObject<Dictionary<string, string>>(json.collection.transaction_id.data.ToString());
                DataReturned.TransactionStatus = "Successful";
                // Set after "Successful", so a status code that will not convert still sends the
                // same object to the catch, which changes its status to "Error".
                DataReturned.HTTPStatusCode = json.status.status_code;
                ReturnData.Add(DataReturned);
            }
            catch
            {
                try
                {
                    // The fixed message is stored, and the service's status code and description
                    // are copied when they are present.
                    DataReturned.TransactionStatus = "Error";
                    DataReturned.TransactionStatusAdditional = "No transactional mails to display.";
                    try
                    {
                        DataReturned.HTTPStatusCode = json.status.status_code;
                        DataReturned.HTTPStatusDescription = json.status.status_description;
                    }
                    catch { }
                    ReturnData.Add(DataReturned);
                }
                catch { }
            }

            #endregion

            return ReturnFromService;
        }

        /// <summary>
        /// Send a transaction mail template.
        /// </summary>
        public string SendTransTemplate()
        {
            Dictionary<string, object> ExtraRequestParams = new Dictionary<string, object>();

            // SET THE URL
            string RequestURL = URL;
            if (!string.IsNullOrEmpty(URL))
            {
                // Uses the template path under trans_mails and needs no subject or body fields.
                RequestURL = URL + "/api/" + Version + "/trans_mails/template";
            }

            if (this.Username == "" || this.Password == "")
            {
                return "Username and Password are required.";
            }

            // url params
            ExtraRequestParams.Add("identifier", TemplateHash);
            
            // process emails and unique emails
            foreach (KeyValuePair<string, string> pair in ToEmail)
            {
                ExtraRequestParams.Add("emails[" + pair.Key + "][name]", pair.Value);
                foreach (KeyValuePair<string, Dictionary<string, string>> UniqueTagsPair in UniqueTags)
                {
                    if (UniqueTagsPair.Key == pair.Key)
                    {
                        foreach (KeyValuePair<string, string> innerPair in UniqueTagsPair.Value)
                        {
                            ExtraRequestParams.Add("emails[" + UniqueTagsPair.Key + "][" + innerPair.Key + "]", innerPair.Value);
                        }
                    }
                }
            }

            // process from email to
            if (FromEmail.Count > 0)
            {
                foreach (KeyValuePair<string, string> pair in FromEmail)
                {
                    ExtraRequestParams.Add("settings[from][" + pair.Key + "]", pair.Value);
                }
                if (ReplyEmail.Count > 0)
                {
                    foreach (KeyValuePair<string, string> pair in ReplyEmail)
                    {
                        ExtraRequestParams.Add("settings[reply_to][" + pair.Key + "]", pair.Value);
                    }
                }
            }

            // process attachments
            int index = 0;
            // Builds attachments like CreateTransactionalMail and stops on the first unreadable
            // file, while embedded images are not sent by this method.
            foreach (KeyValuePair<string, string> pair in Attachments)
            {
                try
                {
                    byte[] bytes = System.IO.File.ReadAllBytes(pair.Value);
                    String file = Convert.ToBase64String(bytes);
                    System.IO.FileInfo file_info = new System.IO.FileInfo(pair.Value);
                    ExtraRequestParams.Add("attachments[" + index + "][filename]", pair.Key + file_info.Extension);
                    ExtraRequestParams.Add("attachments[" + index + "][data]", file);
                    index++;
                }
                catch
                {
                    Mails ErrorReturned = new Mails();
                    ReturnData = new List<Mails>();
                    ErrorReturned.TransactionStatus = "Error";
                    ErrorReturned.TransactionStatusAdditional = "An error occurred, please check that all the files exist, and security settings are correct.";
                    ReturnData.Add(ErrorReturned);
                    return "An error occurred, please check that all the files exist, and security settings are correct.";
                }
            }

            // process extra settings
            foreach (KeyValuePair<string, string> pair in Settings)
            {
                ExtraRequestParams.Add("settings[" + pair.Key + "]", pair.Value);
            }

            // process tags
            foreach (KeyValuePair<string, string> pair in Tags)
            {
                // Each tag becomes tags[key], shared by all recipients, while UniqueTags holds
                // per-recipient values.
                ExtraRequestParams.Add("tags[" + pair.Key + "]", pair.Value);
            }

            string ReturnFromService = REST.Post(RequestURL, Username, Password, ExtraRequestParams, "JSON");
            
            #region PROCESS RETURN

            dynamic json = JsonConvert.DeserializeObject(ReturnFromService);
            Mails DataReturned = new Mails();
            ReturnData = new List<Mails>();
            try
            {
                // The transaction id is optional in a success reply, but item.value is required,
                // and its absence or failed conversion sends the call to the error branch.
                try
                {
                    DataReturned.TransactionID = json.item.transaction_id;
                }
                catch { }
                
                DataReturned.MailID = json.item.value;
                DataReturned.TransactionStatus = "Successful";
                ReturnData.Add(DataReturned);
            }
            catch
            {
                try
                {
                    // TransactionStatus holds the service's error message rather than "Error". If
                    // any of these members is missing, the guard swallows the failure and
                    // ReturnData stays empty.
                    DataReturned.TransactionStatusCode = json.error.code;
                    DataReturned.TransactionStatus = json.error.message;
                    DataReturned.TransactionStatusAdditional = json.error.additional;
                    DataReturned.TransactionID = json.item.transaction_id;
                    ReturnData.Add(DataReturned);
                }
                catch { }
            }

            #endregion

            // The raw reply is returned in every case that reached the service.
            return ReturnFromService;
        }
    }
}
