using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Privobex.Web.Handlers;
using WebExample;
using Xunit;

namespace Privobex.Tests.Web
{
    /// <summary>
    /// Each job of the web framework, asked of the running example application.
    /// </summary>
    public sealed class WebExampleTests : IClassFixture<WebExampleHost>
    {
        private readonly HttpClient client;
        private readonly WebExampleHost host;

        public WebExampleTests(WebExampleHost host)
        {
            this.host = host;
            this.client = host.Client;
        }

        private HttpResponseMessage Get(string url) => this.client.GetAsync(url).Result;
        private HttpResponseMessage Send(HttpRequestMessage request) => this.client.SendAsync(request).Result;
        private static string Body(HttpResponseMessage response) => response.Content.ReadAsStringAsync().Result;
        private HttpResponseMessage PostForm(string url, params string[] pairs)
        {
            var fields = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < pairs.Length; i += 2)
                fields.Add(new KeyValuePair<string, string>(pairs[i], pairs[i + 1]));
            return this.client.PostAsync(url, new FormUrlEncodedContent(fields)).Result;
        }
        private HttpResponseMessage PostDp(string type, string json, string validateProperty = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, "/dp") { Content = new StringContent(json, Encoding.UTF8, "application/json") };
            if (type != null)
                request.Headers.Add("x-inedodp-ptype", type);
            if (validateProperty != null)
                request.Headers.Add("x-inedodp-vprop", validateProperty);
            return this.Send(request);
        }

        [Fact]
        public void Routing_RegisteredHandlersAnswer()
        {
            var hello = this.Get("/hello");
            Assert.Equal(HttpStatusCode.OK, hello.StatusCode);
            Assert.Equal("Hello from a Handler", Body(hello));

            var redirect = this.Get("/old-home?x=1");
            Assert.Equal(HttpStatusCode.Found, redirect.StatusCode);
            Assert.Equal("/?x=1", redirect.Headers.Location.OriginalString);

            Assert.Equal("pong", Body(this.Get("/ping")));
        }

        [Fact]
        public void Routing_UnhandledPathAndFailingHandlerGetAnswers()
        {
            var missing = this.Get("/nothing/here");
            Assert.Equal(HttpStatusCode.NotFound, missing.StatusCode);
            Assert.Contains("/nothing/here", Body(missing));

            var failing = this.Get("/ping?fail=1");
            Assert.Equal(HttpStatusCode.InternalServerError, failing.StatusCode);
            Assert.Equal("ERROR: Ping failed as asked.", Body(failing));

            Assert.Equal(HttpStatusCode.NotFound, this.Get("/resources/Privobex/no/such.js").StatusCode);
        }

        [Fact]
        public void ClientResources_EmbeddedFileIsCachedAndAnswers304()
        {
            var first = this.Get("/resources/Privobex/AH/AH.js");
            Assert.Equal(HttpStatusCode.OK, first.StatusCode);
            Assert.Contains("AhValidation", Body(first));
            Assert.Equal("public", first.Headers.CacheControl.ToString());
            Assert.NotNull(first.Headers.ETag);
            var lastModified = first.Content.Headers.LastModified.Value;

            var again = new HttpRequestMessage(HttpMethod.Get, "/resources/Privobex/AH/AH.js");
            again.Headers.IfModifiedSince = lastModified;
            Assert.Equal(HttpStatusCode.NotModified, this.Send(again).StatusCode);

            var old = new HttpRequestMessage(HttpMethod.Get, "/resources/Privobex/AH/AH.js");
            old.Headers.IfModifiedSince = lastModified.AddDays(-1);
            Assert.Equal(HttpStatusCode.OK, this.Send(old).StatusCode);
        }

        [Fact]
        public void ClientResources_GzipTwinOnDiskIsSentCompressedOrUnpacked()
        {
            var folder = Path.Combine(this.host.AppDirectory, "resources", "Privobex", "gztest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var text = "var packed = true;";
                using (var file = File.Create(Path.Combine(folder, "packed.js.gz")))
                using (var gzip = new GZipStream(file, CompressionMode.Compress))
                    gzip.Write(Encoding.UTF8.GetBytes(text), 0, text.Length);
                var url = "/resources/Privobex/" + Path.GetFileName(folder) + "/packed.js";

                var compressed = new HttpRequestMessage(HttpMethod.Get, url);
                compressed.Headers.AcceptEncoding.ParseAdd("gzip");
                var response = this.Send(compressed);
                Assert.Equal("gzip", response.Content.Headers.ContentEncoding.Single());
                using (var body = new GZipStream(response.Content.ReadAsStreamAsync().Result, CompressionMode.Decompress))
                using (var reader = new StreamReader(body))
                    Assert.Equal(text, reader.ReadToEnd());

                var plain = this.Get(url);
                Assert.Empty(plain.Content.Headers.ContentEncoding);
                Assert.Equal(text, Body(plain));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Theory]
        [InlineData("/")]
        [InlineData("/dp")]
        public void ClientResources_PageLinksEachResourceOnceInOrderAndAllAreServed(string page)
        {
            var html = Body(this.Get(page));
            var urls = Regex.Matches(html, "(?:src|href)=\"(/resources/[^\"]+)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToList();

            Assert.NotEmpty(urls);
            Assert.Equal(urls.Count, urls.Distinct().Count());
            int IndexOf(string part) => urls.FindIndex(u => u.Contains(part));
            Assert.True(IndexOf("jquery-1.11.3") < IndexOf("jquery-ui.min.js"));
            Assert.True(IndexOf("jquery-ui.min.js") < IndexOf("inedojq_frameddialog.js"));
            foreach (var url in urls)
                Assert.True(this.Get(url).StatusCode == HttpStatusCode.OK, url);
        }

        [Fact]
        public void PageFree_CanonicalAlternateAndRegexUrlsMapToPages()
        {
            var home = this.Get("/");
            Assert.Equal(HttpStatusCode.OK, home.StatusCode);
            Assert.Contains("<title>Privobex web example</title>", Body(home));

            Assert.Contains("<title>Privobex web example</title>", Body(this.Get("/index")));

            var moved = this.Get("/home");
            Assert.Equal(HttpStatusCode.MovedPermanently, moved.StatusCode);
            Assert.Equal("/", moved.Headers.Location.OriginalString);

            var item = Body(this.Get("/items/7"));
            Assert.Contains("This is item 7.", item);
            Assert.Contains("class=\"modalpage\"", item);
            Assert.Contains("inedojq_initmodal.js", item);
        }

        [Fact]
        public void ModalPage_WritesItsInitModalCallWithTheAttributeSizes()
        {
            var item = Body(this.Get("/items/7"));
            Assert.Contains("$(function(){inedojq_initmodal({\"helpUrl\":null,\"minw\":null,\"minh\":null,\"w\":400,\"h\":300});});", item);
        }

        [Fact]
        public void SimplePage_BindsQueryArgumentsAndValidPost()
        {
            Assert.Contains("Greeting: hi", Body(this.Get("/form?greeting=hi")));

            var saved = Body(this.PostForm("/form", "PRIVOBEXAUTH", "uninclused", "name", "Ann", "age", "4"));
            Assert.Contains("Saved Ann.", saved);
            Assert.Contains("value=\"Ann\"", saved);
        }

        [Fact]
        public void SimplePage_PostShowsValidationErrorsAndRejectsBadToken()
        {
            var rejected = Body(this.PostForm("/form", "PRIVOBEXAUTH", "uninclused", "name", "", "age", "x"));
            Assert.Contains("<li>Name is required.</li>", rejected);
            Assert.Contains("<li>Age must be a whole number.</li>", rejected);
            Assert.DoesNotContain("Saved", rejected);

            var forged = this.PostForm("/form", "PRIVOBEXAUTH", "forged", "name", "Ann");
            Assert.Equal(HttpStatusCode.InternalServerError, forged.StatusCode);
            Assert.DoesNotContain("Saved", Body(forged));
        }

        [Fact]
        public void SimplePage_PartialRenderWritesOnlyTheNamedControl()
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "/form");
            request.Headers.Add("inedojq-partialrender", "age");
            var part = Body(this.Send(request));
            Assert.StartsWith("<input ", part);
            Assert.Contains("name=\"age\"", part);
            Assert.DoesNotContain("<html>", part);

            var unknown = new HttpRequestMessage(HttpMethod.Get, "/form");
            unknown.Headers.Add("inedojq-partialrender", "nothing");
            var response = this.Send(unknown);
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Contains("(Data = nothing)", Body(response));
        }

        [Fact]
        public void Delegates_AjaxMethodAndContextMethodAnswer()
        {
            var add = DynamicHttpHandling.GetJavascriptDataUrl<int, int, object>(ExampleCalls.Add);
            Assert.Equal("/0x44/WebExample/WebExample.ExampleCalls/Add", add);

            var byQuery = this.Get(add + "?a=2&b=3");
            Assert.Equal("application/json", byQuery.Content.Headers.ContentType.MediaType);
            Assert.Equal("{\"Sum\":5}", Body(byQuery));
            Assert.Equal("{\"Sum\":9}", Body(this.PostForm(add, "a", "4", "b", "5")));

            var echo = DynamicHttpHandling.GetJavascriptDataUrl((Action<HttpContext>)ExampleCalls.Echo);
            Assert.Equal("echo hi", Body(this.Get(echo + "?text=hi")));
            Assert.Equal(HttpStatusCode.InternalServerError, this.Get("/0x44/WebExample/WebExample.ExampleModule/NotFound").StatusCode);
        }

        [Fact]
        public void DpPage_RendersOnGetAndAnswersJsonPosts()
        {
            var page = Body(this.Get("/dp"));
            Assert.Contains("\"Data\":{\"Name\":\"World\",\"Greeting\":\"Hello, World\"}", page);
            Assert.Contains("<div id=\"dp-root\">", page);
            Assert.Contains("data-bind=\"dp: 'Post'\"", page);

            var posted = this.PostDp("default", "{\"Name\":\"Bob\"}");
            Assert.Equal("application/json", posted.Content.Headers.ContentType.MediaType);
            Assert.Equal("{\"Name\":\"Bob\",\"Greeting\":\"Hello, Bob\"}", Body(posted));
        }

        [Fact]
        public void DpPage_ServerValidatorReadsThePostedInputAndBadPostsFail()
        {
            Assert.Equal("{\"IsValid\":false,\"Message\":\"Name may not contain digits.\"}", Body(this.PostDp("validate", "{\"Name\":\"B0b\"}", "Name")));
            Assert.Equal("{\"IsValid\":true,\"Message\":null}", Body(this.PostDp("validate", "{\"Name\":\"Bob\"}", "Name")));

            Assert.Equal(HttpStatusCode.InternalServerError, this.PostDp(null, "{}").StatusCode);
            Assert.Equal(HttpStatusCode.InternalServerError, this.PostDp("validate", "{}", "Greeting").StatusCode);
        }

        [Fact]
        public void WebFormsPage_RendersControlsInTheMasterPage()
        {
            // A browser's user agent makes the validators link ASP.NET's own scripts too.
            var request = new HttpRequestMessage(HttpMethod.Get, "/webforms");
            request.Headers.UserAgent.ParseAdd("Mozilla/5.0 (X11; Linux x86_64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/120.0 Safari/537.36");
            var html = Body(this.Send(request));
            Assert.Contains("<title>WebForms example</title>", html);
            Assert.Contains("<div class=\"info-box info\">", html);
            Assert.Contains("<table class=\"styled\">", html);
            Assert.Contains("name=\"city\"", html);
            Assert.Contains("placeholder=\"City\"", html);
            Assert.Contains("onclick=\"inedojq_frameddialog(this.href,", html);
            Assert.Contains("/resources/Privobex/AH/AH.js", html);
            Assert.Contains("__VIEWSTATE", html);
            var scripts = Regex.Matches(html, "src=\"(/[^\"]+)\"").Cast<Match>().Select(m => HttpUtility.HtmlDecode(m.Groups[1].Value)).ToList();
            Assert.Contains(scripts, s => s.StartsWith("/WebResource.axd"));
            foreach (var url in scripts)
                Assert.True(this.Get(url).StatusCode == HttpStatusCode.OK, url);
        }

        [Fact]
        public void WebFormsPage_PostbackKeepsValuesAndShowsTheValidatorsMessage()
        {
            var html = Body(this.Get("/webforms"));
            string Hidden(string name) => HttpUtility.HtmlDecode(Regex.Match(html, "name=\"" + name + "\" id=\"" + name + "\" value=\"([^\"]*)\"").Groups[1].Value);
            HttpResponseMessage Post(string city) => this.PostForm("/webforms", "__VIEWSTATE", Hidden("__VIEWSTATE"), "__EVENTVALIDATION", Hidden("__EVENTVALIDATION"), "city", city, "save", "Save");
            Assert.Contains("type=\"submit\" name=\"save\"", html);

            var kept = Body(Post("Berlin"));
            Assert.Contains("value=\"Berlin\" name=\"city\"", kept);
            Assert.DoesNotContain("validating-textbox-error", kept);

            Assert.Contains("class=\"validating-textbox-error\" style=\"color:Red;\">*</span>", Body(Post("")));
        }
    }
}
