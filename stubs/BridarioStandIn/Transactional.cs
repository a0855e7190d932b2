// Stand-in for the Bridario API, which can't be reached here: the transactional paths (settings,
// mails, templates, callback events, groups and stats summaries), kept in memory. A "sent" mail is
// only recorded; nothing is delivered, opened or called back, so opens, clicks and bounces stay 0.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace BridarioStandIn
{
    public static partial class StandIn
    {
        static readonly List<JsonObject> Mails = new List<JsonObject>();
        static readonly List<JsonObject> Groups = new List<JsonObject>();
        static readonly List<JsonObject> CallbackEvents = new List<JsonObject>();
        static readonly List<JsonObject> StatsSummaries = new List<JsonObject>();
        static readonly Dictionary<string, JsonObject> SummaryOfMail = new Dictionary<string, JsonObject>();
        static readonly JsonObject TransSettings = NewSettings();

        static JsonObject NewSettings()
        {
            JsonObject settings = Record("id customer_id", "callbacks_url callbacks_on_bounced_url callbacks_on_bounced_email callbacks_on_delivered usage_report notifications",
                "callbacks_enabled callbacks_on_sent callbacks_on_failed callbacks_on_open callbacks_on_click callbacks_bounced_enabled track_opens track_links group_by_subject",
                "callbacks_on_bounced");
            settings["id"] = 1L;
            settings["customer_id"] = 1L;
            return settings;
        }

        /// <summary>
        /// The id of the group with this name, created on first use; 0 when no name is given.
        /// </summary>
        static long GroupId(string name)
        {
            if (string.IsNullOrEmpty(name)) return 0;
            JsonObject group = Groups.FirstOrDefault(g => Text(g["name"]) == name);
            if (group == null)
            {
                group = new JsonObject { ["id"] = NextId("group"), ["hash"] = NewHash(), ["name"] = name, ["create_date"] = Now() };
                Groups.Add(group);
            }
            return Number(group["id"]);
        }

        /// <summary>
        /// Records one sent mail, counts it in the stats summary of its group, day and hour, and
        /// records a callback event when the settings ask for one on sent mails.
        /// </summary>
        static JsonObject Send(string from, string to, string subject, long groupId)
        {
            JsonObject mail = Record("group_id send_date opens link_clicks total_opens total_link_clicks", "id send_email_from send_email_to subject send_status send_mta_status");
            mail["id"] = NewHash();
            mail["send_email_from"] = from;
            mail["send_email_to"] = to;
            mail["subject"] = subject;
            mail["group_id"] = groupId;
            mail["send_status"] = "sent";
            mail["send_date"] = Now();
            Mails.Add(mail);

            DateTime sent = DateTimeOffset.FromUnixTimeSeconds(Number(mail["send_date"])).UtcDateTime;
            string day = sent.ToString("yyyy-MM-dd");
            JsonObject summary = StatsSummaries.FirstOrDefault(s => Number(s["tstat_group_id"]) == groupId && Text(s["tstat_day"]) == day && Number(s["tstat_hour"]) == sent.Hour);
            if (summary == null)
            {
                summary = Record("tstat_id tstat_group_id tstat_customer_id tstat_total_sent tstat_total_failed tstat_opens_unique tstat_inferred tstat_opens tstat_link_clicks tstat_link_clicks_unique tstat_bounces tstat_bounces_hard tstat_bounces_soft tstat_bounces_policy tstat_bounces_blacklist tstat_bounces_autoresponders tstat_bounces_unidentified tstat_hour", "tstat_day");
                summary["tstat_id"] = NextId("stat");
                summary["tstat_group_id"] = groupId;
                summary["tstat_customer_id"] = 1L;
                summary["tstat_day"] = day;
                summary["tstat_hour"] = (long)sent.Hour;
                StatsSummaries.Add(summary);
            }
            summary["tstat_total_sent"] = Number(summary["tstat_total_sent"]) + 1;
            SummaryOfMail[Text(mail["id"])] = summary;

            if (Text(TransSettings["callbacks_enabled"]) == "yes" && Text(TransSettings["callbacks_on_sent"]) == "yes")
            {
                JsonObject callbackEvent = Record("callback_event_id callback_event_customer_id callback_event_date",
                    "callback_event_trans_id callback_event_url callback_event_type callback_event_callback_type callback_event_bounced_url callback_event_bounced_email callback_event_status callback_event_send_data callback_event_failure_message");
                callbackEvent["callback_event_id"] = NextId("callback_event");
                callbackEvent["callback_event_customer_id"] = 1L;
                callbackEvent["callback_event_trans_id"] = mail["id"].DeepClone();
                callbackEvent["callback_event_date"] = mail["send_date"].DeepClone();
                callbackEvent["callback_event_url"] = TransSettings["callbacks_url"].DeepClone();
                callbackEvent["callback_event_type"] = "sent";
                callbackEvent["callback_event_status"] = "pending";
                callbackEvent["callback_event_send_data"] = mail.ToJsonString();
                CallbackEvents.Add(callbackEvent);
            }
            return mail;
        }

        /// <summary>
        /// A group with its totals counted from its mails; last_month holds the previous calendar
        /// month's figures.
        /// </summary>
        static JsonObject GroupRow(JsonObject group)
        {
            List<JsonObject> mails = Mails.Where(m => Number(m["group_id"]) == Number(group["id"])).ToList();
            JsonObject row = Record("total_queued total_failed total_opens total_opens_unique total_opens_inferred total_bounces bounce_hard_count bounce_soft_count bounce_policy_count bounce_blacklist_count bounce_autoresponder_count bounce_unidentified_count trans_group_total_link_clicks trans_group_total_link_clicks_unique", "");
            foreach (KeyValuePair<string, JsonNode> field in group) row[field.Key] = field.Value.DeepClone();
            row["total_sent"] = (long)mails.Count(m => Text(m["send_status"]) == "sent");
            row["last_send_date"] = mails.Count == 0 ? 0L : mails.Max(m => Number(m["send_date"]));

            DateTime thisMonth = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, 1, 0, 0, 0, DateTimeKind.Utc);
            long from = new DateTimeOffset(thisMonth.AddMonths(-1)).ToUnixTimeSeconds(), to = new DateTimeOffset(thisMonth).ToUnixTimeSeconds();
            JsonObject lastMonth = Record("total_failed unique_opens total_opens unique_clicks total_clicks total_bounces hard_bounces soft_bounces", "");
            lastMonth["month"] = thisMonth.AddMonths(-1).ToString("yyyy-MM");
            lastMonth["total_sent"] = (long)mails.Count(m => Text(m["send_status"]) == "sent" && Number(m["send_date"]) >= from && Number(m["send_date"]) < to);
            row["last_month"] = lastMonth;
            return row;
        }

        static void MapTransactional(WebApplication app)
        {
            const string v2 = "/api/2.0/";

            app.MapPost(v2 + "trans_settings", async (HttpContext context) =>
            {
                foreach (KeyValuePair<string, string> field in await Form(context)) Set(TransSettings, field.Key, field.Value);
                return Item(TransSettings);
            });
            app.MapGet(v2 + "trans_settings", () =>
            {
                JsonObject item = new JsonObject();
                foreach (KeyValuePair<string, JsonNode> field in TransSettings) item["tsetting_" + field.Key] = field.Value.DeepClone();
                return Item(item);
            });

            #region Mails

            app.MapPost(v2 + "trans_mails", async (HttpContext context) =>
            {
                Dictionary<string, string> form = await Form(context);
                Func<string, List<string>> addresses = header => form.Keys.Where(k => k.StartsWith("headers[" + header + "][")).Select(k => k.Substring(header.Length + 10).TrimEnd(']')).ToList();
                string from = addresses("from").Concat(addresses("reply_to")).FirstOrDefault();
                List<string> to = addresses("to");
                if (from == null) return Error(400, "A from or reply_to address is required");
                if (to.Count == 0) return Error(400, "A to address is required");
                if (string.IsNullOrEmpty(form.GetValueOrDefault("headers[subject]"))) return Error(400, "A subject is required");

                long groupId = GroupId(form.GetValueOrDefault("headers[trans-group-name]"));
                JsonObject sent = new JsonObject();
                foreach (string address in to)
                {
                    sent[address] = Send(from, address, form["headers[subject]"], groupId)["id"].DeepClone();
                }
                return Json(new JsonObject
                {
                    ["collection"] = new JsonObject { ["transaction_id"] = new JsonObject { ["data"] = sent } },
                    ["status"] = new JsonObject { ["status_code"] = 200, ["status_description"] = "Sent " + to.Count + " mail(s)" }
                });
            });
            app.MapPost(v2 + "trans_mails/template", async (HttpContext context) =>
            {
                Dictionary<string, string> form = await Form(context);
                string template = form.GetValueOrDefault("identifier");
                List<string> to = form.Keys.Where(k => k.StartsWith("emails[")).Select(k => k.Substring(7, k.IndexOf(']') - 7)).Distinct().ToList();
                if (string.IsNullOrEmpty(template)) return Error(400, "A template identifier is required");
                if (to.Count == 0) return Error(400, "At least one email is required");
                string from = form.Keys.Where(k => k.StartsWith("settings[from][") || k.StartsWith("settings[reply_to][")).Select(k => k.Substring(k.IndexOf("][") + 2).TrimEnd(']')).FirstOrDefault() ?? "";
                string subject = form.GetValueOrDefault("settings[subject]", "Template " + template);
                long groupId = GroupId(form.GetValueOrDefault("settings[trans-group-name]"));
                List<string> ids = to.Select(address => Text(Send(from, address, subject, groupId)["id"])).ToList();
                return Json(new JsonObject { ["item"] = new JsonObject { ["transaction_id"] = string.Join(",", ids), ["value"] = ids.Count } });
            });
            app.MapGet(v2 + "trans_mails/{id}", (string id) =>
            {
                JsonObject mail = Mails.FirstOrDefault(m => Text(m["id"]) == id);
                return mail == null ? Error(404, "Transactional mail not found") : Item(mail);
            });
            app.MapGet(v2 + "trans_mails", (HttpContext context) =>
            {
                IEnumerable<JsonObject> found = Mails;
                IQueryCollection query = context.Request.Query;
                string[] between = query["filters[send_date]"].ToString().Split(',');
                if (between.Length == 2) found = found.Where(m => Number(m["send_date"]) >= Number(between[0]) && Number(m["send_date"]) <= Number(between[1]));
                foreach ((string filter, string field) in new[] { ("trans_group_id", "group_id"), ("send_email_from", "send_email_from"), ("send_email_to", "send_email_to"), ("send_status", "send_status") })
                {
                    string value = query["filters[" + filter + "]"];
                    if (!string.IsNullOrEmpty(value)) found = found.Where(m => Text(m[field]) == value);
                }
                foreach (string field in new[] { "opens", "link_clicks" })
                {
                    string value = query["filters[" + field + "]"];
                    if (!string.IsNullOrEmpty(value)) found = found.Where(m => Number(m[field]) > Number(value));
                }
                return Collection(context, found);
            });

            #endregion

            #region Callback events, groups and stats summaries

            app.MapGet(v2 + "trans_callback_events/{id}", (string id) =>
            {
                JsonObject callbackEvent = CallbackEvents.FirstOrDefault(e => Text(e["callback_event_trans_id"]) == id);
                return callbackEvent == null ? Error(404, "Callback event not found") : Item(callbackEvent);
            });
            app.MapGet(v2 + "trans_callback_events", (HttpContext context) => Collection(context, CallbackEvents));

            app.MapGet(v2 + "trans_groups/{id:long}", (long id) =>
            {
                JsonObject group = Find(Groups, id);
                if (group == null) return Error(404, "Transactional group not found");
                JsonObject row = GroupRow(group);
                JsonObject collection = new JsonObject();
                foreach ((string name, string field) in new[] { ("id", "id"), ("group_hash", "hash"), ("group_name", "name"), ("create_date", "create_date"), ("last_send_date", "last_send_date"),
                    ("total_queued", "total_queued"), ("total_sent", "total_sent"), ("total_failed", "total_failed"), ("total_opens", "total_opens"), ("total_unique_opens", "total_opens_unique"),
                    ("total_clicks", "trans_group_total_link_clicks"), ("total_unique_clicks", "trans_group_total_link_clicks_unique"), ("total_bounces", "total_bounces"),
                    ("total_hard_bounces", "bounce_hard_count"), ("total_soft_bounces", "bounce_soft_count"), ("last_month", "last_month") })
                {
                    collection[name] = new JsonObject { ["data"] = row[field].DeepClone() };
                }
                return Json(new JsonObject { ["collection"] = collection });
            });
            app.MapGet(v2 + "trans_groups", (HttpContext context) =>
            {
                string search = context.Request.Query["search"];
                return Collection(context, Groups.Where(g => string.IsNullOrEmpty(search) || Text(g["name"]).Contains(search, StringComparison.OrdinalIgnoreCase)).Select(GroupRow));
            });

            app.MapGet(v2 + "trans_stats_summaries/{id}", (string id) =>
            {
                return SummaryOfMail.TryGetValue(id, out JsonObject summary) ? Item(summary) : Error(404, "Transactional mail not found");
            });
            app.MapGet(v2 + "trans_stats_summaries", (HttpContext context) =>
            {
                IEnumerable<JsonObject> found = StatsSummaries;
                IQueryCollection query = context.Request.Query;
                string after = query["filters[day][gt]"], before = query["filters[day][lt]"], days = query["filters[day]"];
                if (!string.IsNullOrEmpty(after)) found = found.Where(s => string.CompareOrdinal(Text(s["tstat_day"]), after) > 0);
                if (!string.IsNullOrEmpty(before)) found = found.Where(s => string.CompareOrdinal(Text(s["tstat_day"]), before) < 0);
                if (!string.IsNullOrEmpty(days)) found = found.Where(s => days.Split(',').Select(d => d.Trim()).Contains(Text(s["tstat_day"])));
                return Collection(context, found);
            });

            #endregion
        }
    }
}
