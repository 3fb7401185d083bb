/*
 * Each test gets a new temporary folder holding an index page and a stylesheet, switches the
 * working directory into it and starts an HTTPServer there. Dispose undoes this in reverse: it
 * stops the server, restores the working directory and deletes the folder. Tests fetch files
 * through Get, which returns the response even for error status codes, so they can assert on
 * status as well as content. Setup order matters: the files and the current directory must be in
 * place before Run.
 */
using System;
using System.IO;
using System.Net;
using HTMLPreviewManager;
using Xunit;

namespace ChatMapper.Tests
{
    public class HTMLPreviewManagerTests : IDisposable
    {
        /// <summary>
        /// The random GUID ("N" format, no hyphens) keeps each test's folder apart. The trailing
        /// separator lets paths be built by plain concatenation, such as _folder + "css".
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        /// <summary>
        /// Read at field initialisation, before the constructor changes the current directory, so
        /// Dispose can put the original back.
        /// </summary>
        private readonly string _startFolder = Directory.GetCurrentDirectory();
        private readonly HTTPServer _server;

        public HTMLPreviewManagerTests()
        {
            Directory.CreateDirectory(_folder + "css");
            File.WriteAllText(_folder + "index.html", "<h1>preview</h1>");
            File.WriteAllText(_folder + "css/site.css", "body{}");
            // Like the start command, the server serves the folder it is started in.
            Directory.SetCurrentDirectory(_folder);
            _server = new HTTPServer();
            _server.Run();
        }

        public void Dispose()
        {
            _server.Stop();
            // The working directory is moved out of the folder before the folder is deleted,
            // because a folder that is still the current directory may not be deletable.
            Directory.SetCurrentDirectory(_startFolder);
            Directory.Delete(_folder, true);
        }

        private HttpWebResponse Get(string path)
        {
            // The path is appended directly to serverUrl, so Get("") requests the server root.
            var request = (HttpWebRequest)WebRequest.Create(_server.serverUrl + path);
            // GetResponse throws WebException for error statuses such as 404. The filter returns
            // the attached response so the caller can read its status. Failures that carry no
            // response, such as a refused connection, still throw.
            try { return (HttpWebResponse)request.GetResponse(); }
            catch (WebException ex) when (ex.Response != null) { return (HttpWebResponse)ex.Response; }
        }

        [Fact]
        public void ServesTheFolderOverHttp()
        {
            // The empty path is expected to serve index.html with content type text/html.
            using (var index = Get(""))
            using (var css = Get("css/site.css"))
            {
                Assert.Equal("text/html", index.ContentType);
                Assert.Equal("<h1>preview</h1>", new StreamReader(index.GetResponseStream()).ReadToEnd());
                Assert.Equal("body{}", new StreamReader(css.GetResponseStream()).ReadToEnd());
            }
        }

        [Fact]
        public void PathLeavingTheFolderIsNotFound()
        {
            // The absolute path points outside the served folder, and the server is expected to
            // answer 404 rather than return the file.
            using (var response = Get("/etc/passwd"))
                Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        }

        [Fact]
        public void SecondServerTakesTheNextFreePort()
        {
            // The second server is never run. It is expected to pick the port one above the first,
            // because that port is taken. The finally block stops it even when the assertion
            // fails.
            var second = new HTTPServer();
            try { Assert.Equal(_server.port + 1, second.port); }
            finally { second.Stop(); }
        }

        /// <summary>
        /// Besides the mapped extensions, a.min.html, upper-case .HTML and a name with no extension
        /// are all expected to fall back to application/octet-stream.
        /// </summary>
        [Theory]
        [InlineData("a.htm", "text/html")]
        [InlineData("a.css", "text/css")]
        [InlineData("a.png", "image/png")]
        [InlineData("a.jpg", "image/jpeg")]
        [InlineData("a.tif", "image/tiff")]
        [InlineData("a.svg", "image/svg+xml")]
        [InlineData("a.wave", "audio/wav")]
        [InlineData("a.min.html", "application/octet-stream")]
        [InlineData("a.HTML", "application/octet-stream")]
        [InlineData("noextension", "application/octet-stream")]
        public void MimeTypeFollowsTheExtension(string filename, string mimeType)
        {
            Assert.Equal(mimeType, _server.GetFileMimeType(filename));
        }
    }
}
