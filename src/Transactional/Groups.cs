/*
 * Builds requests for transactional email groups from a base URL, sends them through REST.Get and
 * maps the JSON reply back into Groups objects. One Groups instance serves as both the query and
 * the result holder. Callers set URL, Username, Password and either GroupID or the paging, search
 * and ordering fields, then call one of the two select methods. Each method replaces ReturnData
 * with a fresh list of Groups, each carrying its own TransactionStatus, and also returns the raw
 * reply text. Validation failures return a message string instead and leave ReturnData as it was.
 */
using System;
using System.Collections.Generic;
using ZenteRio.Services;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace ZenteRio.Transactional
{
    public class Groups
    {
        #region "Variables."

        /// <summary>
        /// API version segment placed between "/api/" and the resource, so both methods request URL
        /// + "/api/2.0/trans_groups".
        /// </summary>
        private string Version = "2.0";

        #endregion
        #region "Enum"

        /// <summary>
        /// Sort direction for each OrderBy column; ListTransactionalGroups sends its lowercased
        /// name, "asc" or "desc".
        /// </summary>
        public enum OrderDirection
        {
            ASC,
            DESC,
        }

        #endregion

        #region "Properties."

        public int? GroupID { get; set; }
        public String URL { get; set; }


        public String Username { get; set; }
        public String Password { get; set; }
        /// <summary>
        /// Set only inside this class: result entries get "Successful" or "Error", while the query
        /// instance gets a value only when GroupID is missing.
        /// </summary>
        public String TransactionStatus { get; private set; }
        public String TransactionStatusCode { get; private set; }
        public string TransactionStatusAdditional { get; private set; }


        /// <summary>
        /// Sent only when non-null, as the "page" and "count" request parameters.
        /// </summary>
        public int? Page { get; set; }
        public int? Limit { get; set; }

        public string GroupHash { get; set; }
        /// <summary>
        /// Stored as the integers read from the reply; no date conversion happens here.
        /// </summary>
        public int CreateDate { get; set; }
        public int LastSendDate { get; set; }
        public string GroupName { get; set; }
        public int TotalQueued { get; set; }
        public int TotalSent { get; set; }
        public int TotalFailed { get; set; }
        public int TotalOpens { get; set; }
        public int TotalOpensUnique { get; set; }
        public int TotalOpensInferred { get; set; }
        public int TotalBounces { get; set; }
        public int BounceHardCount { get; set; }
        public int BounceSoftCount { get; set; }
        public int BouncePolicyCount { get; set; }
        public int BounceBlacklistCount { get; set; }
        public int BounceAutoresponderCount { get; set; }
        public int BounceUnidentifiedCount { get; set; }
        /// <summary>
        /// Kept as strings, unlike the other totals; the list method casts these two fields to
        /// string.
        /// </summary>
        public string TotalLinkClicks { get; set; }
        public string TotalLinkClicksUnique { get; set; }

        /// <summary>
        /// Filled only by GetTransactionalGroup from the reply's last_month.data object;
        /// ListTransactionalGroups leaves them null.
        /// </summary>
        public string LastMonthMonth { get; set; }
        public string LastMonthTotalSent { get; set; }
        public string LastMonthTotalFailed { get; set; }
        public string LastMonthUniqueOpens { get; set; }
        public string LastMonthTotalOpens { get; set; }
        public string LastMonthUniqueClicks { get; set; }
        public string LastMonthTotalClicks { get; set; }
        public string LastMonthTotalBounces { get; set; }
        public string LastMonthHardBounces { get; set; }
        public string LastMonthSoftBounces { get; set; }


        /// <summary>
        /// Key is the column name to sort by and value its direction; the dictionary keeps column
        /// names unique.
        /// </summary>
        public Dictionary<String, OrderDirection> OrderBy = new Dictionary<String, OrderDirection>();

        /// <summary>
        /// Reassigned to a new list by each call that passes validation, so results from an earlier
        /// call are dropped rather than appended to.
        /// </summary>
        public List<Groups> ReturnData = new List<Groups>();
        #endregion

        #region "Select Methods."

        /// <summary>
        /// Fetches one group by GroupID, which is passed to REST.Get as a string (GroupID 42 sends
        /// "42"), and reads each field from the reply's collection.&lt;field&gt;.data path.
        /// </summary>
        public String GetTransactionalGroup()
        {
            if (String.IsNullOrEmpty(URL))
            {
                return "URL Required.";
            }
            string RequestURL = URL + "/api/" + Version + "/trans_groups";

            // Checks run in order: URL, then credentials, then GroupID; the first failure returns
            // its message.
            if (Username == "" || Password == "")
            {
                return "Username and Password are required.";
            }
            // A missing GroupID sets TransactionStatus on this instance and stops the request.
            if (!GroupID.HasValue)
            {
                TransactionStatus = "A group id must be supplied";
                return TransactionStatus;
            }


            var rData = REST.Get(RequestURL, Username, Password, GroupID.ToString(), "JSON");

            // Deserializing without a target type yields a JSON token tree, so each member access
            // below is resolved at runtime by the dynamic binder.
            dynamic results = JsonConvert.DeserializeObject(rData);
            var mydata = new Groups();
            //Retrieve results.
            ReturnData = new List<Groups>();
            // Any runtime binding or conversion failure in the assignments jumps to the catch with
            // mydata only partly filled.
            try
            {

                mydata.GroupID = results.collection.id.data;
                mydata.GroupHash = results.collection.group_hash.data;
                mydata.GroupName = results.collection.group_name.data;
                mydata.CreateDate = results.collection.create_date.data;
                mydata.LastSendDate = results.collection.last_send_date.data;
                mydata.TotalQueued = results.collection.total_queued.data;
                mydata.TotalSent = results.collection.total_sent.data;
                mydata.TotalFailed = results.collection.total_failed.data;
                mydata.TotalOpens = results.collection.total_opens.data;
                mydata.TotalOpensUnique = results.collection.total_unique_opens.data;
                mydata.TotalLinkClicks = results.collection.total_clicks.data;
                mydata.TotalLinkClicksUnique = results.collection.total_unique_clicks.data;
                mydata.TotalBounces = results.collection.total_bounces.data;
                mydata.BounceHardCount = results.collection.total_hard_bounces.data;
                mydata.BounceSoftCount = results.collection.total_soft_bounces.data;
                mydata.LastMonthMonth = results.collection.last_month.data.month;
                mydata.LastMonthTotalSent = results.collection.last_month.data.total_sent;
                mydata.LastMonthTotalFailed = results.collection.last_month.data.total_failed;
                mydata.LastMonthUniqueOpens = results.collection.last_month.data.unique_opens;
                mydata.LastMonthTotalOpens = results.collection.last_month.data.total_opens;
                mydata.LastMonthUniqueClicks = results.collection.last_month.data.unique_clicks;
                mydata.LastMonthTotalClicks = results.collection.last_month.data.total_clicks;
                mydata.LastMonthTotalBounces = results.collection.last_month.data.total_bounces;
                mydata.LastMonthHardBounces = results.collection.last_month.data.hard_bounces;
                mydata.LastMonthSoftBounces = results.collection.last_month.data.soft_bounces;
                mydata.TransactionStatus = "Successful";
                ReturnData.Add(mydata);
            }
            catch
            {
                // The partly filled mydata is still added, marked "Error", with the reply's
                // original_message; if reading that also fails, the inner catch swallows it and
                // ReturnData stays empty.
                try
                {
                    mydata.TransactionStatus = "Error";
                    mydata.TransactionStatusAdditional = results.original_message;
                    ReturnData.Add(mydata);
                }
                catch { }
            }
            // The raw reply is returned whether or not mapping succeeded, so callers should check
            // ReturnData entries for status.
            return rData;
        }

        /// <summary>
        /// Lists groups using whichever filters are set; here GroupName acts as the search term
        /// sent to the service rather than a result field.
        /// </summary>
        public String ListTransactionalGroups()
        {
            if (String.IsNullOrEmpty(URL))
            {
                return "URL Required.";
            }
            string RequestURL = URL + "/api/" + Version + "/trans_groups";

            if (Username == "" || Password == "")
            {
                return "Username and Password are required.";
            }

            // Only filters that are set become parameters; for example, Page=2 and Limit=10 with
            // no name or ordering sends just page=2 and count=10.
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            if (Page != null)
            {
                parameters.Add("page", Page);
            }
            if (!string.IsNullOrEmpty(GroupName))
            {
                parameters.Add("search", GroupName);
            }
            if (Limit != null)
            {
                parameters.Add("count", Limit);
            }
            if (OrderBy.Count > 0)
            {
                // Each OrderBy entry uses the fixed keys "order" and "direction", so only the first
                // sort column is sent per call.
                foreach (var item in OrderBy)
                {
                    parameters.TryAdd("order", item.Key);
                    parameters.TryAdd("direction", item.Value.ToString().ToLower());
                }
            }
            // An empty string stands where the single-group call passes the ID, so the request
            // targets the whole collection.
            var rData = REST.Get(RequestURL, Username, Password, "", parameters, "JSON");


            // Parsing happens outside the try, so a reply that is not a JSON object throws to the
            // caller; a reply without "collection" leaves collection null, and the Count access
            // then fails inside the try.
            JObject o = JObject.Parse(rData);
            JArray collection = (JArray)o["collection"];
            ReturnData = new List<Groups>();
            try
            {

                // Each item's fields sit under its "data" object, with keys that differ from the
                // single-group reply (hash and name versus group_hash and group_name); an explicit
                // int cast on a missing or null token throws and ends the loop.
                for (int i = 0; i < collection.Count; i++)
                {
                    Groups thisGroup = new Groups();
                    thisGroup.GroupID = (int?)o["collection"][i]["data"]["id"];
                    thisGroup.GroupHash = (string)o["collection"][i]["data"]["hash"];
                    thisGroup.CreateDate = (int)o["collection"][i]["data"]["create_date"];
                    thisGroup.LastSendDate = (int)o["collection"][i]["data"]["last_send_date"];
                    thisGroup.GroupName = (string)o["collection"][i]["data"]["name"];
                    thisGroup.TotalQueued = (int)o["collection"][i]["data"]["total_queued"];
                    thisGroup.TotalSent = (int)o["collection"][i]["data"]["total_sent"];
                    thisGroup.TotalFailed = (int)o["collection"][i]["data"]["total_failed"];
                    thisGroup.TotalOpens = (int)o["collection"][i]["data"]["total_opens"];
                    thisGroup.TotalOpensUnique = (int)o["collection"][i]["data"]["total_opens_unique"];
                    thisGroup.TotalOpensInferred = (int)o["collection"][i]["data"]["total_opens_inferred"];
                    thisGroup.TotalBounces = (int)o["collection"][i]["data"]["total_bounces"];
                    thisGroup.BounceHardCount = (int)o["collection"][i]["data"]["bounce_hard_count"];
                    thisGroup.BounceSoftCount = (int)o["collection"][i]["data"]["bounce_soft_count"];
                    thisGroup.BouncePolicyCount = (int)o["collection"][i]["data"]["bounce_policy_count"];
                    thisGroup.BounceBlacklistCount = (int)o["collection"][i]["data"]["bounce_blacklist_count"];
                    thisGroup.BounceAutoresponderCount = (int)o["collection"][i]["data"]["bounce_autoresponder_count"];
                    thisGroup.BounceUnidentifiedCount = (int)o["collection"][i]["data"]["bounce_unidentified_count"];
                    thisGroup.TotalLinkClicks = (string)o["collection"][i]["data"]["trans_group_total_link_clicks"];
                    thisGroup.TotalLinkClicksUnique = (string)o["collection"][i]["data"]["trans_group_total_link_clicks_unique"];
                    thisGroup.TransactionStatus = "Successful";
                    ReturnData.Add(thisGroup);
                }
            }
            catch
            {
                // Groups added before a failure stay in ReturnData and the error entry follows
                // them; if the third item fails, the list holds two "Successful" groups and then
                // one "Error".
                try
                {
                    Groups thisGroup = new Groups();
                    thisGroup.TransactionStatus = "Error";
                    thisGroup.TransactionStatusAdditional = "No transactional groups to display";
                    ReturnData.Add(thisGroup);
                }
                catch { }

            }
            // Returns the raw reply text regardless of how many groups were mapped.
            return rData;
        }

        #endregion
    }
}
