// Stand-in for the Bridario e-mail marketing and transactional API, which can't be reached here.
// It answers the library's calls on this machine from an in-memory store: what the library creates
// is what it returns. No mail leaves the machine. This file: start-up, basic auth, the store and
// the reply shapes shared by every path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace BridarioStandIn
{
    public static partial class StandIn
    {
        static readonly SemaphoreSlim Gate = new SemaphoreSlim(1);
        static readonly Dictionary<string, long> Ids = new Dictionary<string, long>();
        static string Username;
        static string Password;

        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>
        /// Builds the server from the command line: --urls (default http://127.0.0.1:80),
        /// --username, --password and --contacts (a JSON file whose "contacts" array is loaded at start).
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://127.0.0.1:80");
            Username = builder.Configuration["username"] ?? "demo";
            Password = builder.Configuration["password"] ?? "demo-password";
            string contactsFile = builder.Configuration["contacts"] ?? Path.Combine(AppContext.BaseDirectory, "contacts.json");
            foreach (JsonNode contact in JsonNode.Parse(File.ReadAllText(contactsFile))["contacts"].AsArray())
            {
                JsonObject record = NewContact();
                foreach (KeyValuePair<string, JsonNode> field in contact.AsObject())
                {
                    record[field.Key] = field.Value?.DeepClone();
                }
                Contacts.Add(record);
                Ids["contact"] = Math.Max(Ids.GetValueOrDefault("contact"), (long)record["id"]);
            }

            WebApplication app = builder.Build();
            // One request at a time, so the store needs no other locking.
            app.Use(async (context, next) =>
            {
                await Gate.WaitAsync();
                try
                {
                    string expected = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(Username + ":" + Password));
                    if (context.Request.Headers.Authorization.ToString() != expected)
                    {
                        await Error(401, "Unauthorized", "Wrong username or password").ExecuteAsync(context);
                        return;
                    }
                    await next(context);
                }
                finally
                {
                    Gate.Release();
                }
            });
            MapMarketing(app);
            MapTransactional(app);
            return app;
        }

        static long NextId(string kind)
        {
            return Ids[kind] = Ids.GetValueOrDefault(kind) + 1;
        }

        static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        static string NewHash()
        {
            return Guid.NewGuid().ToString("N");
        }

        static string Text(JsonNode node)
        {
            return node?.ToString() ?? "";
        }

        static long Number(JsonNode node)
        {
            return long.TryParse(Text(node), out long value) ? value : 0;
        }

        /// <summary>
        /// A record with every field its readers read: numbers and dates 0, text "", yes/no
        /// options "no", and other unset choices "NA".
        /// </summary>
        static JsonObject Record(string numbers, string texts, string yesNo = "", string choices = "")
        {
            JsonObject record = new JsonObject();
            foreach (string name in numbers.Split(' ', StringSplitOptions.RemoveEmptyEntries)) record[name] = 0L;
            foreach (string name in texts.Split(' ', StringSplitOptions.RemoveEmptyEntries)) record[name] = "";
            foreach (string name in yesNo.Split(' ', StringSplitOptions.RemoveEmptyEntries)) record[name] = "no";
            foreach (string name in choices.Split(' ', StringSplitOptions.RemoveEmptyEntries)) record[name] = "NA";
            return record;
        }

        /// <summary>
        /// Stores a request field under its record name, as a number where the record holds one.
        /// </summary>
        static void Set(JsonObject record, string key, string value)
        {
            if (key.StartsWith("contact_") || key.StartsWith("message_")) key = key.Substring(8);
            if (key == "is_send_scheduled") key = "is_scheduled";
            if (key == "send_schedule_recurrence") key = "scheduled_recurrence";
            bool numeric = record[key] is JsonValue old && old.GetValueKind() == JsonValueKind.Number;
            record[key] = numeric && long.TryParse(value, out long number) ? number : value;
        }

        static async Task<Dictionary<string, string>> Form(HttpContext context)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            if (context.Request.HasFormContentType)
            {
                foreach (KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> field in await context.Request.ReadFormAsync())
                {
                    form[field.Key] = field.Value.ToString();
                }
            }
            return form;
        }

        static async Task<string> Body(HttpContext context)
        {
            using (StreamReader reader = new StreamReader(context.Request.Body))
            {
                return (await reader.ReadToEndAsync()).Trim();
            }
        }

        static IResult Json(JsonNode body, int status = 200)
        {
            return Results.Content(body.ToJsonString(), "application/json", Encoding.UTF8, status);
        }

        static IResult Item(JsonObject record)
        {
            return Json(new JsonObject { ["item"] = record.DeepClone() });
        }

        static IResult Error(int status, string message, string additional = "")
        {
            return Json(new JsonObject
            {
                ["error"] = new JsonObject { ["code"] = status, ["message"] = message, ["additional"] = additional },
                ["original_message"] = message
            }, status);
        }

        /// <summary>
        /// One page of records, ordered by the query's order and direction, as
        /// {"collection":[{"data":{...}},...]}; page counts from 1 and count defaults to 20.
        /// </summary>
        static IResult Collection(HttpContext context, IEnumerable<JsonObject> records)
        {
            IQueryCollection query = context.Request.Query;
            string order = query["order"];
            if (!string.IsNullOrEmpty(order))
            {
                Comparer<JsonNode> comparer = Comparer<JsonNode>.Create((a, b) =>
                    a is JsonValue x && b is JsonValue y && x.GetValueKind() == JsonValueKind.Number && y.GetValueKind() == JsonValueKind.Number
                        ? Number(a).CompareTo(Number(b))
                        : string.CompareOrdinal(Text(a), Text(b)));
                records = string.Equals(query["direction"], "DESC", StringComparison.OrdinalIgnoreCase)
                    ? records.OrderByDescending(r => r[order], comparer)
                    : records.OrderBy(r => r[order], comparer);
            }
            int page = int.TryParse(query["page"], out int p) && p > 0 ? p : 1;
            int count = int.TryParse(query["count"], out int c) && c > 0 ? c : 20;
            JsonArray collection = new JsonArray();
            foreach (JsonObject record in records.Skip((page - 1) * count).Take(count))
            {
                collection.Add(new JsonObject { ["data"] = record.DeepClone() });
            }
            return Json(new JsonObject { ["collection"] = collection });
        }
    }
}
