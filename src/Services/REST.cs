/*
 * Sends each library request through one shared client and returns the reply body as text. Every
 * public method first builds a URL and an optional body, then hands them to Send. The URL can gain
 * an id as a path segment, several ids as segments, or a query string. The body can be a form,
 * plain text or JSON. Send adds the basic-auth and Accept headers, blocks until the reply is read,
 * and records its status name in RESTStatus. Each call overwrites that shared value, so read it
 * straight after the call it belongs to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace ZenteRio.Services
{
    /// <summary>
    /// Sends the library's requests to the Bridario API with basic authentication and returns the
    /// reply body as text; RESTStatus holds the HTTP status name of the last reply.
    /// </summary>
    public static class REST
    {
        public enum DataType
        {
            JSON,
            XML
        }

        /// <summary>
        /// A single client serves every call, so connections are reused across requests.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();

        public static string RESTStatus { get; private set; }

        public static string Get(string url, string user, string password, string id, string type)
        {
            return Send(HttpMethod.Get, Path(url, id), user, password, null, type);
        }

        public static string Get(string url, string user, string password, string id, Dictionary<string, object> query, string type)
        {
            // Example: {page=2, name="a b"} gives "page=2&name=a%20b". An empty dictionary adds no
            // "?" at all.
            string queryString = string.Join("&", query.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(Text(p.Value))));
            return Send(HttpMethod.Get, Path(url, id) + (queryString == "" ? "" : "?" + queryString), user, password, null, type);
        }

        public static string Get(string url, string user, string password, ArrayList ids, string type)
        {
            // Each id becomes its own segment, in order: ids [5, 7] on ".../lists" give
            // ".../lists/5/7". A null id turns into "" and is skipped.
            foreach (object id in ids)
            {
                url = Path(url, Text(id));
            }
            return Send(HttpMethod.Get, url, user, password, null, type);
        }

        public static string Post(string url, string user, string password, string id, Dictionary<string, object> form, string type)
        {
            return Send(HttpMethod.Post, Path(url, id), user, password, Form(form), type);
        }

        public static string Post(string url, string user, string password, Dictionary<string, object> form, string type)
        {
            return Send(HttpMethod.Post, url, user, password, Form(form), type);
        }

        public static string Post(string url, string user, string password, string body, string type)
        {
            return Send(HttpMethod.Post, url, user, password, new StringContent(body, Encoding.UTF8, "text/plain"), type);
        }

        public static string Put(string url, string user, string password, string id, Dictionary<string, object> form, string type)
        {
            return Send(HttpMethod.Put, Path(url, id), user, password, Form(form), type);
        }

        public static string Delete(string url, string user, string password, string id, string type)
        {
            return Send(HttpMethod.Delete, Path(url, id), user, password, null, type);
        }

        public static string PostWithJson(string url, string user, string password, string json, string type)
        {
            return Send(HttpMethod.Post, url, user, password, new StringContent(json, Encoding.UTF8, "application/json"), type);
        }

        private static string Path(string url, string id)
        {
            // A null or empty id leaves the URL unchanged, so the request goes to the collection
            // path itself.
            return string.IsNullOrEmpty(id) ? url : url + "/" + id;
        }

        private static string Text(object value)
        {
            // The invariant culture keeps numbers such as 1.5 from depending on the machine's
            // locale. A null value gives "".
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static HttpContent Form(Dictionary<string, object> form)
        {
            return new FormUrlEncodedContent(form.Select(p => new KeyValuePair<string, string>(p.Key, Text(p.Value))));
        }

        private static string Send(HttpMethod method, string url, string user, string password, HttpContent content, string type)
        {
            HttpRequestMessage request = new HttpRequestMessage(method, url) { Content = content };
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)));
            // The type is lowercased into the media type: "JSON" gives application/json and "XML"
            // gives application/xml.
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/" + type.ToLowerInvariant()));
            using (HttpResponseMessage response = Client.Send(request))
            {
                // The status name is, for example, "OK" or "NotFound". A non-success reply throws
                // nothing here, and its body is still returned.
                RESTStatus = response.StatusCode.ToString();
                return response.Content.ReadAsStringAsync().Result;
            }
        }
    }
}
