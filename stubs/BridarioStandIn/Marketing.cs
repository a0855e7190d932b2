// Stand-in for the Bridario API, which can't be reached here: the e-mail marketing paths (lists,
// list actions, e-mails, contacts, list subscriptions and their export), kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace BridarioStandIn
{
    public static partial class StandIn
    {
        static readonly List<JsonObject> Lists = new List<JsonObject>();
        static readonly List<JsonObject> Emails = new List<JsonObject>();
        static readonly List<JsonObject> Contacts = new List<JsonObject>();
        static readonly List<JsonObject> Subscriptions = new List<JsonObject>();
        static readonly string[] SubscriptionStatuses = { "subscribed", "unsubscribed", "confirmed", "unconfirmed", "forwarded" };

        static JsonObject NewContact()
        {
            JsonObject contact = Record("id country_id city_id date_create rating email_bounce_hard_count email_bounce_soft_count email_bounce_consecutive_count sms_bounce_hard_count sms_bounce_soft_count sms_bounce_consecutive_count complaints_count forward_count invite_count update_count bounce_unidentified_count autoresponder_count email_message_count sms_message_count message_reads message_reads_inferred message_reads_unique message_link_clicks message_link_clicks_unique date_of_birth score",
                "name lastname email mobile email_message_ids sms_message_ids title company_position company_name department industry address city country state zip telephone_office telephone_home telephone_fax education_level hash unique_id");
            contact["status"] = "on";
            contact["email_status"] = "none";
            contact["sms_status"] = "none";
            contact["preferred_email_format"] = "html";
            contact["gender"] = "unknown";
            contact["marital_status"] = "unknown";
            contact["hash"] = NewHash();
            contact["date_create"] = Now();
            return contact;
        }

        static JsonObject Find(List<JsonObject> records, long id)
        {
            return records.FirstOrDefault(r => Number(r["id"]) == id);
        }

        /// <summary>
        /// Fills a list's email_ and sms_ contact counts from its subscriptions.
        /// </summary>
        static JsonObject Counted(JsonObject list)
        {
            List<JsonObject> subscriptions = Subscriptions.Where(s => Number(s["list_id"]) == Number(list["id"])).ToList();
            foreach ((string prefix, string field) in new[] { ("email", "email_status"), ("sms", "mobile_status") })
            {
                Func<string, long> with = status => subscriptions.Count(s => Text(s[field]) == status);
                list[prefix + "_contacts"] = (long)subscriptions.Count(s => SubscriptionStatuses.Contains(Text(s[field])));
                list[prefix + "_active_contacts"] = with("subscribed") + with("confirmed");
                list[prefix + "_contacts_unsubscribed"] = with("unsubscribed");
                list[prefix + "_contacts_unconfirmed"] = with("unconfirmed");
            }
            return list;
        }

        /// <summary>
        /// Creates or updates a known contact's subscription to a known list; an empty status
        /// leaves that channel as it is. Returns the outcome, or an error message with its code.
        /// </summary>
        static (int code, string message) Subscribe(long listId, long contactId, string emailStatus, string mobileStatus)
        {
            if (Find(Lists, listId) == null) return (404, "List not found");
            if (Find(Contacts, contactId) == null) return (404, "Contact not found");
            foreach (string status in new[] { emailStatus, mobileStatus })
            {
                if (!string.IsNullOrEmpty(status) && !SubscriptionStatuses.Contains(status)) return (400, "Unknown status " + status);
            }
            if (string.IsNullOrEmpty(emailStatus) && string.IsNullOrEmpty(mobileStatus)) return (400, "An email_status or mobile_status is required");

            JsonObject subscription = Subscriptions.FirstOrDefault(s => Number(s["list_id"]) == listId && Number(s["contact_id"]) == contactId);
            bool created = subscription == null;
            if (created)
            {
                subscription = Record("list_id contact_id date_create date_opt_in date_opt_in_request email_unsubscribed_date mobile_unsubscribed_date",
                    "email_unsubscribed_reason mobile_unsubscribed_reason", "", "email_status mobile_status");
                subscription["list_id"] = listId;
                subscription["contact_id"] = contactId;
                subscription["date_create"] = Now();
                Subscriptions.Add(subscription);
            }
            foreach ((string status, string channel) in new[] { (emailStatus, "email"), (mobileStatus, "mobile") })
            {
                if (string.IsNullOrEmpty(status)) continue;
                subscription[channel + "_status"] = status;
                if (status == "unsubscribed") subscription[channel + "_unsubscribed_date"] = Now();
                if ((status == "subscribed" || status == "confirmed") && Number(subscription["date_opt_in"]) == 0) subscription["date_opt_in"] = Now();
            }
            return (200, created ? "Subscription created" : "Subscription updated");
        }

        static void MapMarketing(WebApplication app)
        {
            const string v2 = "/api/2.0/";

            #region Lists

            app.MapPost(v2 + "lists", async (HttpContext context) =>
            {
                Dictionary<string, string> form = await Form(context);
                if (string.IsNullOrEmpty(form.GetValueOrDefault("name"))) return Error(400, "The list name is required");
                JsonObject list = Record("id customer_id list_group_id email_contacts_bounced email_contacts_off sms_contacts_bounced sms_contacts_off spam_true_score_average spam_evaluated_messages total_facebook_opens total_twitter_opens total_linkedin_opens rating",
                    "hash name public_name owner_name owner_email owner_reply_email company_name company_address company_city company_state company_country company_postal_code company_telephone company_mobile company_fax company_email company_url redirect_url_on_unsubscribe",
                    "notify_owner_on_list_subscribe notify_owner_on_list_unsubscribe ask_for_unsubscribe_reason send_unsubscribe_confirmation");
                foreach (KeyValuePair<string, string> field in form) Set(list, field.Key, field.Value);
                list["id"] = NextId("list");
                list["customer_id"] = 1L;
                list["hash"] = NewHash();
                Lists.Add(list);
                return Item(Counted(list));
            });
            app.MapGet(v2 + "lists", (HttpContext context) => Collection(context, Lists.Select(Counted)));
            app.MapGet(v2 + "lists/{id:long}", (long id) =>
            {
                JsonObject list = Find(Lists, id);
                return list == null ? Error(404, "List not found") : Item(Counted(list));
            });
            app.MapPut(v2 + "lists/{id:long}", async (HttpContext context, long id) =>
            {
                JsonObject list = Find(Lists, id);
                if (list == null) return Error(404, "List not found");
                foreach (KeyValuePair<string, string> field in await Form(context)) Set(list, field.Key, field.Value);
                return Item(Counted(list));
            });
            app.MapDelete(v2 + "lists/{id:long}", (long id) =>
            {
                JsonObject list = Find(Lists, id);
                if (list == null) return Error(404, "List not found");
                Lists.Remove(list);
                Subscriptions.RemoveAll(s => Number(s["list_id"]) == id);
                return Item(list);
            });
            app.MapPost(v2 + "list_actions/empty", async (HttpContext context) =>
            {
                JsonObject list = Find(Lists, Number(await Body(context)));
                if (list == null) return Error(404, "List not found");
                Subscriptions.RemoveAll(s => Number(s["list_id"]) == Number(list["id"]));
                return Item(Counted(list));
            });
            app.MapPost(v2 + "list_actions/merge/{from:long}/{into:long}", (long from, long into) =>
            {
                JsonObject target = Find(Lists, into);
                if (Find(Lists, from) == null || target == null) return Error(404, "List not found");
                foreach (JsonObject moved in Subscriptions.Where(s => Number(s["list_id"]) == from).ToList())
                {
                    Subscriptions.RemoveAll(s => Number(s["list_id"]) == into && Number(s["contact_id"]) == Number(moved["contact_id"]));
                    moved["list_id"] = into;
                }
                return Item(Counted(target));
            });

            #endregion

            #region Emails

            app.MapPost(v2 + "emails", async (HttpContext context) =>
            {
                Dictionary<string, string> form = await Form(context);
                string[] listIds = form.GetValueOrDefault("list_ids", "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                if (listIds.Length == 0) return Error(400, "At least one list id is required", "list_ids");
                if (listIds.Any(id => Find(Lists, Number(id)) == null)) return Error(404, "List not found", form["list_ids"]);
                JsonObject email = Record("id filter_id template_id create_date send_schedule_date send_date approval_request_date approval_date total_sent total_failed total_to_be_queued total_queued total_in_queue total_link_clicks total_link_clicks_unique total_reads total_reads_inferred total_reads_unique total_unsubscribes total_bounces total_bounces_hard total_bounces_soft total_bounces_policy total_bounces_blacklist total_complaints total_complaints_real total_complaints_fbl total_forwards total_autoresponders total_bounces_unidentified spam_display_score",
                    "hash campaign_name subject from_email from_name reply_email html_original text_prepared html_fetch_url text_fetch_url list_ids approval_name approval_email character_set encoding public_report_url export_report_url",
                    "is_html_fetch_from_url is_text_fetch_from_url is_copy_text_auto is_scheduled approval_required inline_css embed_images track_links track_reads insert_unsubscribe_link can_spam_footer include_analytics",
                    "html_fetch_when text_fetch_when scheduled_recurrence priority");
                foreach (KeyValuePair<string, string> field in form.Where(f => !f.Key.StartsWith("files["))) Set(email, field.Key, field.Value);
                email["attachments"] = new JsonArray(form.Where(f => f.Key.EndsWith("][filename]")).Select(f => (JsonNode)f.Value).ToArray());
                email["id"] = NextId("email");
                email["hash"] = NewHash();
                email["type"] = "email";
                email["status"] = "composing";
                email["create_date"] = Now();
                Emails.Add(email);
                return Item(email);
            });
            app.MapGet(v2 + "emails", (HttpContext context) => Collection(context, Emails));
            app.MapGet(v2 + "emails/{id:long}", (long id) =>
            {
                JsonObject email = Find(Emails, id);
                return email == null ? Error(404, "Email not found") : Item(email);
            });
            app.MapPut(v2 + "emails/{id:long}", async (HttpContext context, long id) =>
            {
                JsonObject email = Find(Emails, id);
                if (email == null) return Error(404, "Email not found");
                foreach (KeyValuePair<string, string> field in await Form(context)) Set(email, field.Key, field.Value);
                return Item(email);
            });
            app.MapPost(v2 + "email_actions/send", async (HttpContext context) =>
            {
                JsonObject email = Find(Emails, Number(await Body(context)));
                if (email == null) return Error(404, "Email not found");
                HashSet<long> listIds = Text(email["list_ids"]).Split(',', StringSplitOptions.RemoveEmptyEntries).Select(id => Number(id.Trim())).ToHashSet();
                List<JsonObject> recipients = Subscriptions
                    .Where(s => listIds.Contains(Number(s["list_id"])) && (Text(s["email_status"]) == "subscribed" || Text(s["email_status"]) == "confirmed"))
                    .Select(s => Find(Contacts, Number(s["contact_id"]))).Distinct().ToList();
                foreach (JsonObject contact in recipients)
                {
                    string ids = Text(contact["email_message_ids"]);
                    contact["email_message_ids"] = ids == "" ? Text(email["id"]) : ids + "," + Text(email["id"]);
                    contact["email_message_count"] = Number(contact["email_message_count"]) + 1;
                }
                email["status"] = "sent";
                email["send_date"] = Now();
                email["total_sent"] = (long)recipients.Count;
                return Item(email);
            });

            #endregion

            #region Contacts

            app.MapGet(v2 + "contacts/{id:long}", (long id) =>
            {
                JsonObject contact = Find(Contacts, id);
                return contact == null ? Error(404, "Contact not found") : Item(contact);
            });
            app.MapPut(v2 + "contacts/{id:long}", async (HttpContext context, long id) =>
            {
                JsonObject contact = Find(Contacts, id);
                if (contact == null) return Error(404, "Contact not found");
                foreach (KeyValuePair<string, string> field in await Form(context)) Set(contact, field.Key, field.Value);
                return Item(contact);
            });

            #endregion

            #region List subscriptions

            app.MapPost(v2 + "list_subscriptions/{list:long}", async (HttpContext context, long list) =>
            {
                Dictionary<string, string> form = await Form(context);
                (int code, string message) = Subscribe(list, Number(form.GetValueOrDefault("contact_id")), form.GetValueOrDefault("email_status"), form.GetValueOrDefault("mobile_status"));
                return code == 200 ? Json(new JsonObject { ["value"] = message }) : Error(code, message);
            });
            app.MapGet(v2 + "list_subscriptions/{list:long}/{contact:long}", (long list, long contact) =>
            {
                JsonObject subscription = Subscriptions.FirstOrDefault(s => Number(s["list_id"]) == list && Number(s["contact_id"]) == contact);
                return subscription == null ? Error(404, "Subscription not found") : Item(subscription);
            });
            Func<HttpContext, long?, IResult> showSubscriptions = (context, list) =>
            {
                IEnumerable<JsonObject> found = Subscriptions.Where(s => list == null || Number(s["list_id"]) == list);
                foreach (KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> filter in context.Request.Query.Where(q => q.Key.StartsWith("filters[") && q.Key.EndsWith("]")))
                {
                    string field = filter.Key.Substring(8, filter.Key.Length - 9);
                    found = found.Where(s => !s.ContainsKey(field) || Text(s[field]) == filter.Value.ToString());
                }
                return Collection(context, found);
            };
            app.MapGet(v2 + "list_subscriptions", (HttpContext context) => showSubscriptions(context, null));
            app.MapGet(v2 + "list_subscriptions/{list:long}", (HttpContext context, long list) => showSubscriptions(context, list));
            app.MapPost(v2 + "list_subscriptions/{list:long}/bulk", async (HttpContext context, long list) =>
            {
                XElement reply = new XElement("subscriptions");
                foreach (KeyValuePair<string, JsonNode> entry in JsonNode.Parse(await Body(context))["subscriptions"].AsObject())
                {
                    long listId = entry.Value["list_id"] == null ? list : Number(entry.Value["list_id"]);
                    (int code, string message) = Subscribe(listId, Number(entry.Value["contact_id"]), Text(entry.Value["email_status"]), Text(entry.Value["mobile_status"]));
                    reply.Add(new XElement("subscription", new XAttribute("key", entry.Key),
                        new XElement("list_id", listId), new XElement("contact_id", Text(entry.Value["contact_id"])),
                        new XElement("code", code), new XElement("message", message)));
                }
                return Results.Content(new XDocument(new XElement("response", reply)).ToString(), "application/xml");
            });

            #endregion

            app.MapPost("/api/3.0/subscriptions/export", async (HttpContext context) =>
            {
                JsonNode request = JsonNode.Parse(await Body(context));
                HashSet<long> listIds = request["list_ids"].AsArray().Select(id => Number(id)).ToHashSet();
                string[] fields = request["fields"].AsArray().Select(f => Text(f)).ToArray();
                List<string> lines = new List<string> { string.Join(",", fields) };
                foreach (JsonObject subscription in Subscriptions.Where(s => listIds.Contains(Number(s["list_id"]))))
                {
                    JsonObject contact = Find(Contacts, Number(subscription["contact_id"]));
                    lines.Add(string.Join(",", fields.Select(f =>
                        subscription.ContainsKey(f) ? Text(subscription[f])
                        : f.StartsWith("cmapping_") ? Text(subscription[f.Substring(9)])
                        : f.StartsWith("contact_") ? Text(contact[f.Substring(8)])
                        : "")));
                }
                string file = Path.Combine(Path.GetTempPath(), "bridario-export-" + NewHash() + ".csv");
                File.WriteAllLines(file, lines);
                return Json(new JsonObject { ["file"] = file });
            });
        }
    }
}
