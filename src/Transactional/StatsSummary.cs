/*
 * Fetches transactional statistics summaries from a REST service and keeps the connection
 * settings, request options and parsed results on one object. GetTransactionalStatsSummary reads a
 * single summary by TransactionID, while ListTransactionalStatsSummaries reads a collection shaped
 * by Page, Limit, OrderBy and the day filters. Both build the request address from URL and the
 * fixed Version segment, send it through REST.Get and return the raw response text. Each parsed
 * record becomes a new StatsSummary in ReturnData, marked "Successful", or the list gets a single
 * "Error" entry. A validation failure returns a message string instead and leaves ReturnData
 * untouched.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZenteRio.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZenteRio.Transactional
{
    public class StatsSummary
    {
        #region required properties

        public string TransactionID { get; set; }
        public string URL { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Goes between "/api/" and the resource name, so a base URL X gives
        /// X/api/2.0/trans_stats_summaries.
        /// </summary>
        private string Version = "2.0";

        /// <summary>
        /// These are set only inside this class: on result entries as "Successful" or "Error", and
        /// on the calling object only when TransactionID is missing.
        /// </summary>
        public string TransactionStatus { get; private set; }
        public string TransactionStatusCode { get; private set; }
        public string TransactionStatusAdditional { get; private set; }

        #endregion
        #region pagination

        /// <summary>
        /// A null value leaves the parameter out of the request; Limit is sent under the name
        /// "count".
        /// </summary>
        public int? Page { get; set; }
        public int? Limit { get; set; }

        #endregion
        #region ordering

        public enum OrderDirection { ASC, DESC };

        /// <summary>
        /// Only the first entry takes effect, because the parameters are added with TryAdd and
        /// later pairs find the keys already present.
        /// </summary>
        public Dictionary<string, OrderDirection> OrderBy = new Dictionary<string, OrderDirection>();

        #endregion

        public string StatID { get; set; }
        public string StatGroupID { get; set; }
        public string StatCustomerID { get; set; }
        public string StatTotalSent { get; set; }
        public string StatTotalFailed { get; set; }
        public string StatTotalOpensUnique { get; set; }
        public string StatTotalOpensInferred { get; set; }
        public string StatTotalOpens { get; set; }
        public string StatTotalLinkClicks { get; set; }
        public string StatTotalLinkClicksUnique { get; set; }
        public string StatTotalBounces { get; set; }
        public string StatTotalHardBounces { get; set; }
        public string StatTotalSoftBounces { get; set; }
        public string StatTotalPolicyBounces { get; set; }
        public string StatTotalBlackListBounces { get; set; }
        public string StatTotalAutorespondersBounces { get; set; }
        public string StatTotalUnidentifiedBounces { get; set; }
        public string StatDay { get; set; }
        public string StatHour { get; set; }
        /// <summary>
        /// Used only when FilterDayBetween is empty; a null list throws inside a try whose empty
        /// catch sends no day filter at all.
        /// </summary>
        public ArrayList FilterDay { get; set; }
        /// <summary>
        /// The key is sent as the lower day bound and the value as the upper bound; only the first
        /// pair counts.
        /// </summary>
        public Dictionary<string, string> FilterDayBetween = new Dictionary<string, string>();
        /// <summary>
        /// Replaced with a new list by each call that gets past validation, so results never build
        /// up across calls.
        /// </summary>
        public List<StatsSummary> ReturnData = new List<StatsSummary>();


        /// <summary>
        /// Needs URL, Username, Password and TransactionID; returns the raw response, or a message
        /// string when a check fails.
        /// </summary>
        public string GetTransactionalStatsSummary()
        {
            string RequestURL;
            if (string.IsNullOrEmpty(URL))
            {
                return "URL Required.";
            }
            else
            {
                RequestURL = URL + "/api/" + Version + "/trans_stats_summaries";
            }
            // Only the missing-TransactionID case also stores its message in TransactionStatus.
            if (Username == "" || Password == "")
            {
                return "Username and Password are required.";
            }
            else if (String.IsNullOrEmpty(TransactionID))
            {
                TransactionStatus = "Transactional id is required";
                return TransactionStatus;
            }

            string rData = ZenteRio.Services.REST.Get(RequestURL, Username, Password, this.TransactionID, ZenteRio.Services.REST.DataType.JSON.ToString());
            // If the response has no item object, reading its members throws and the catch below
            // records an Error entry instead.
            dynamic dobj = JsonConvert.DeserializeObject(rData);

            StatsSummary ss = new StatsSummary();
            ReturnData = new List<StatsSummary>();
            try
            {
                ss.StatID = dobj.item.tstat_id;
                ss.StatGroupID = dobj.item.tstat_group_id;
                ss.StatCustomerID = dobj.item.tstat_customer_id;
                ss.StatTotalSent = dobj.item.tstat_total_sent;
                ss.StatTotalFailed = dobj.item.tstat_total_failed;
                ss.StatTotalOpensUnique = dobj.item.tstat_opens_unique;
                ss.StatTotalOpensInferred = dobj.item.tstat_inferred;
                ss.StatTotalOpens = dobj.item.tstat_opens;
                ss.StatTotalLinkClicks = dobj.item.tstat_link_clicks;
                ss.StatTotalLinkClicksUnique = dobj.item.tstat_link_clicks_unique;
                ss.StatTotalBounces = dobj.item.tstat_bounces;
                ss.StatTotalHardBounces = dobj.item.tstat_bounces_hard;
                ss.StatTotalSoftBounces = dobj.item.tstat_bounces_soft;
                ss.StatTotalPolicyBounces = dobj.item.tstat_bounces_policy;
                ss.StatTotalBlackListBounces = dobj.item.tstat_bounces_blacklist;
                ss.StatTotalAutorespondersBounces = dobj.item.tstat_bounces_autoresponders;
                ss.StatTotalUnidentifiedBounces = dobj.item.tstat_bounces_unidentified;
                ss.StatDay = dobj.item.tstat_day;
                ss.StatHour = dobj.item.tstat_hour;

                ss.TransactionStatus = "Successful";
                ReturnData.Add(ss);
            }
            catch
            {
                // If original_message cannot be read either, for example when the response parsed
                // to null, nothing is added and ReturnData stays empty.
                try
                {
                    ss.TransactionStatus = "Error";
                    ss.TransactionStatusAdditional = dobj.original_message;
                    ReturnData.Add(ss);
                }
                catch
                {
                }
            }
            // The raw text is returned whether or not parsing succeeded, so callers should check
            // ReturnData for the outcome.
            return rData;
        }


        /// <summary>
        /// Checks only URL and sends an empty identifier, so the service's own rules decide which
        /// summaries come back.
        /// </summary>
        public string ListTransactionalStatsSummaries()
        {
            string RequestURL;
            if (string.IsNullOrEmpty(URL))
            {
                return "URL Required.";
            }
            else
            {
                RequestURL = URL + "/api/" + Version + "/trans_stats_summaries";
            }

            // Collects the optional query parameters; any option left unset is simply left out.
            Dictionary<string, object> parm = new Dictionary<string, object>();
            // Apply optional pagination and ordering parameters:

            if (Page != null)
            {
                parm.Add("page", Page);
            }
            if (Limit != null)
            {
                parm.Add("count", Limit);
            }
            if (OrderBy.Count > 0)
            {
                foreach (KeyValuePair<string, OrderDirection> kvp in OrderBy)
                {
                    // With several OrderBy entries, TryAdd keeps only the first key and direction.
                    parm.TryAdd("order", kvp.Key);
                    parm.TryAdd("direction", kvp.Value);
                }
            }
            if (FilterDayBetween.Count > 0)
            {
                foreach (KeyValuePair<string, string> kvp in FilterDayBetween)
                {
                    // The key is sent as the lower bound and the value as the upper bound of the
                    // day filter; only the first pair is sent.
                    parm.TryAdd("filters[day][gt]", kvp.Key);
                    parm.TryAdd("filters[day][lt]", kvp.Value);
                }
            }
            else
            {
                try
                {
                    if (FilterDay.Count > 0)
                    {
                        string days = string.Empty;
                        for (int i = 0; i < FilterDay.Count; i++)
                        {
                            // Days 3 and 4 give "3,4," here, and TrimEnd turns that into "3,4".
                            days = days + FilterDay[i] + ",";
                        }
                        parm.Add("filters[day]", days.TrimEnd(new char[] { ',' }));
                    }
                }
                catch
                {
                }
            }
            string rData = ZenteRio.Services.REST.Get(RequestURL, Username, Password, "", parm, ZenteRio.Services.REST.DataType.JSON.ToString());
            // Parsing is outside the try, so a response that is not a JSON object throws to the
            // caller.
            JObject jobj = JObject.Parse(rData);
            // A missing "collection" casts to null, so a.Count throws inside the try and yields
            // the Error entry.
            JArray a = (JArray)jobj["collection"];
            ReturnData = new List<StatsSummary>();
            try
            {
                for (int i = 0; i < a.Count; i++)
                {
                    StatsSummary ss = new StatsSummary();
                    // A missing key inside "data" gives a null string, but a missing "data" object
                    // throws and ends the loop.
                    ss.StatID = (string)jobj["collection"][i]["data"]["tstat_id"];
                    ss.StatGroupID = (string)jobj["collection"][i]["data"]["tstat_group_id"];
                    ss.StatCustomerID = (string)jobj["collection"][i]["data"]["tstat_customer_id"];
                    ss.StatTotalSent = (string)jobj["collection"][i]["data"]["tstat_total_sent"];
                    ss.StatTotalFailed = (string)jobj["collection"][i]["data"]["tstat_total_failed"];
                    ss.StatTotalOpensUnique = (string)jobj["collection"][i]["data"]["tstat_opens_unique"];
                    ss.StatTotalOpensInferred = (string)jobj["collection"][i]["data"]["tstat_inferred"];
                    ss.StatTotalOpens = (string)jobj["collection"][i]["data"]["tstat_opens"];
                    ss.StatTotalLinkClicks = (string)jobj["collection"][i]["data"]["tstat_link_clicks"];
                    ss.StatTotalLinkClicksUnique = (string)jobj["collection"][i]["data"]["tstat_link_clicks_unique"];
                    ss.StatTotalBounces = (string)jobj["collection"][i]["data"]["tstat_bounces"];
                    ss.StatTotalHardBounces = (string)jobj["collection"][i]["data"]["tstat_bounces_hard"];
                    ss.StatTotalSoftBounces = (string)jobj["collection"][i]["data"]["tstat_bounces_soft"];
                    ss.StatTotalPolicyBounces = (string)jobj["collection"][i]["data"]["tstat_bounces_policy"];
                    ss.StatTotalBlackListBounces = (string)jobj["collection"][i]["data"]["tstat_bounces_blacklist"];
                    ss.StatTotalAutorespondersBounces = (string)jobj["collection"][i]["data"]["tstat_bounces_autoresponders"];
                    ss.StatTotalUnidentifiedBounces = (string)jobj["collection"][i]["data"]["tstat_bounces_unidentified"];
                    ss.StatDay = (string)jobj["collection"][i]["data"]["tstat_day"];
                    ss.StatHour = (string)jobj["collection"][i]["data"]["tstat_hour"];

                    ss.TransactionStatus = "Successful";
                    ReturnData.Add(ss);
                }
            }
            catch
            {
                // Entries added before a failure stay in ReturnData, and this Error entry is
                // appended after them.
                try
                {
                    StatsSummary ss = new StatsSummary();
                    ss.TransactionStatus = "Error";
                    ss.TransactionStatusAdditional = "No transactional groups to display";
                    ReturnData.Add(ss);
                }
                catch
                {
                }
            }
            // Like the single-record call, this returns the unparsed response body.
            return rData;
        }
    }
}
