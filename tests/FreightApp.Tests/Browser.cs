using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

// The tests share one running application and one database, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FreightApp.Tests
{
    /// <summary>A client that keeps its cookies (the application keeps its state in Session), as a browser does.</summary>
    public class Browser
    {
        public const string Root = "http://127.0.0.1:8080";
        readonly HttpClient http;

        /// <summary>The address the last answer came from, after redirects.</summary>
        public string Url { get; private set; }

        /// <summary>The status of the last answer.</summary>
        public HttpStatusCode Status { get; private set; }

        public Browser()
        {
            http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(Root) };
        }

        public string Get(string url) => Send(new HttpRequestMessage(HttpMethod.Get, url));

        /// <summary>Posts a form; fields are name, value pairs.</summary>
        public string Post(string url, params string[] fields) =>
            Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = Form(fields) });

        /// <summary>Fields (name, value pairs) encoded as a form sends them.</summary>
        static FormUrlEncodedContent Form(string[] fields)
        {
            var pairs = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < fields.Length; i += 2)
                pairs.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
            return new FormUrlEncodedContent(pairs);
        }

        /// <summary>Posts a multipart form with one file, as an upload form does.</summary>
        public string PostFile(string url, string field, string fileName, string content)
        {
            var form = new MultipartFormDataContent();
            form.Add(new ByteArrayContent(Encoding.UTF8.GetBytes(content)), field, fileName);
            return Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = form });
        }

        string Send(HttpRequestMessage request)
        {
            var response = http.SendAsync(request).Result;
            Url = response.RequestMessage.RequestUri.AbsolutePath;
            Status = response.StatusCode;
            return WebUtility.HtmlDecode(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Submits, by its method, the form of page that goes to action (its action, or a button's
        /// formaction), as a user fills it in: each field must be one of the form's.
        /// </summary>
        public string Submit(string page, string action, params string[] fields)
        {
            string target = "action=\"([^\"]*/" + action + ")\"";
            var form = Regex.Matches(page, "<form([^>]*)>(.*?)</form>", RegexOptions.Singleline).Cast<Match>()
                .FirstOrDefault(f => Regex.IsMatch(f.Value, target));
            if (form == null) throw new InvalidOperationException("No form of the page goes to " + action);
            for (int i = 0; i < fields.Length; i += 2)
                if (!form.Groups[2].Value.Contains("name=\"" + fields[i] + "\"")) throw new InvalidOperationException("The form has no field " + fields[i]);
            string url = Regex.Match(form.Value, target).Groups[1].Value;
            return form.Groups[1].Value.Contains("method=\"post\"") ? Post(url, fields) : Get(url + "?" + Form(fields).ReadAsStringAsync().Result);
        }

        /// <summary>The antiforgery token of the form in a page.</summary>
        public static string Token(string html) =>
            Regex.Match(html, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]*)\"").Groups[1].Value;

        public string SignIn(string userid, string pass) => Post("/Login/Login", "userid", userid, "pass", pass);

        /// <summary>
        /// Signs in as admin with the seeded first password. That answer is Change_Pass, but the
        /// session already holds the admin, which is all the admin pages read.
        /// </summary>
        public static Browser Admin()
        {
            var b = new Browser();
            b.SignIn("admin", "PASSWORD");
            return b;
        }

        /// <summary>A short suffix that keeps one test's names apart from another's.</summary>
        public static string Unique() => Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper();
    }
}
