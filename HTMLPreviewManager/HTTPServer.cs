/*
 * Serves files from a local folder over HTTP under the "/htmlpreview/" prefix. The constructor
 * picks the first free port from 18080 upward and starts the listener. Run then accepts requests
 * on a pool thread and handles each one in its own work item. HandleRequest maps the URL to a path
 * under currentPath, checks that the path stays inside that folder, and writes the whole file with
 * CORS headers and a MIME type taken from the extension.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.IO;

namespace HTMLPreviewManager
{
    public class HTTPServer
    {
        /// <summary>
        /// Joined directly to the request path, so it needs a trailing separator: "C:\site\" +
        /// "css\a.css".
        /// </summary>
        public string currentPath;
        public string serverUrl = "http://localhost:18080/htmlpreview/";
        public int port = 18080;
        private readonly HttpListener _listener = new HttpListener();

        public HTTPServer()
        {
            if (!HttpListener.IsSupported)
                throw new NotSupportedException("Needs Windows XP SP2, Server 2003 or later.");

            // If 18080 and 18081 both have active TCP listeners, the server binds 18082.
            while(portBusy(port))
                port++;

            // Rebuilt because the field initializer assumes port 18080.
            serverUrl = "http://localhost:" + port + "/htmlpreview/";

            // URI prefixes are required, for example 
            // "http://127.0.0.1:8080/index/".
            _listener.Prefixes.Add(serverUrl);
            _listener.Start();
        }

        public void Run()
        {
            ThreadPool.QueueUserWorkItem((o) =>
            {
                Console.WriteLine("Webserver running on " + serverUrl);
                try
                {
                    while (_listener.IsListening)
                    {
                        // GetContext blocks until a request arrives, and its context becomes the
                        // work item's state, so accepting never waits for a response to finish;
                        // once Stop is called it throws, and the outer catch ends the loop.
                        ThreadPool.QueueUserWorkItem((c) =>
                        {
                            var ctx = c as HttpListenerContext;
                            try
                            {
                                HandleRequest(ctx);
                            }
                            catch(IOException e2) when (e2 is FileNotFoundException || e2 is DirectoryNotFoundException)
                            {
                                // Thrown when the file is opened, before anything is sent.
                                Console.WriteLine(e2.Message);
                                ctx.Response.StatusCode = 404;
                            }
                            catch(Exception e2)
                            {
                                Console.WriteLine(e2.Message);
                            }
                            finally
                            {
                                // always close the stream
                                ctx.Response.OutputStream.Close();

                            }
                        }, _listener.GetContext());

                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            });
        }

        public void HandleRequest(HttpListenerContext ctx)
        {

            HttpListenerRequest request = ctx.Request;

            Console.WriteLine("GET " + request.Url);

            string filename = Path.GetFileName(request.Url.LocalPath);
            // "/htmlpreview/css/site.css" gives relativePath "css\site.css" and filename
            // "site.css".
            string relativePath = request.Url.LocalPath.Replace("/htmlpreview/", "");
            relativePath = relativePath.Replace("/", "\\");

            // The bare prefix URL serves index.html.
            if (relativePath == "")
            {
                relativePath = "index.html";
                filename = relativePath;
            }

            var contents = currentPath + relativePath;

            // Checked before any file is opened, so a path such as "..\secret.txt" that resolves
            // outside the folder only gets a 404.
            if (!IsInsideBaseFolder(contents))
            {
                Console.WriteLine("Rejected path: " + contents);
                ctx.Response.StatusCode = 404;
                return;
            }

            Console.WriteLine("Returning contents: " + contents);
            // The file is read before any header is set, so a missing file throws here and Run can
            // still answer 404.
            byte[] buf = GetFileContents(contents);
            Console.WriteLine("Length: " + buf.Length);
            ctx.Response.ContentLength64 = buf.Length;

            ctx.Response.AddHeader("Access-Control-Allow-Origin", "*");
            ctx.Response.AddHeader("Access-Control-Allow-Methods", "GET, POST, OPTIONS");
            ctx.Response.AddHeader("Access-Control-Allow-Headers", "X-Requested-With");
            ctx.Response.AddHeader("Access-Control-Max-Age", "86400");
            ctx.Response.AddHeader("Content-type", GetFileMimeType(filename));
            ctx.Response.OutputStream.Write(buf, 0, buf.Length);
        }

        private bool IsInsideBaseFolder(string path)
        {
            // Appending "x" and taking the directory yields currentPath's own folder: "C:\site\"
            // becomes "C:\site\x", then "C:\site".
            string baseFolder = Path.GetDirectoryName(Path.GetFullPath(currentPath + "x"));
            // The trailing separator keeps "C:\site2\a" from matching the base "C:\site".
            if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseFolder += Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase);
        }

        public byte[] GetFileContents(string path)
        {

            FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            BinaryReader br = new BinaryReader(fs);
            // The buffer is sized to the whole file; opening a missing file or folder throws, and
            // Run turns that into 404.
            byte[] bArr = new byte[fs.Length];
            while (br.Read(bArr, 0, bArr.Length) != 0)
            {
            }
            br.Close();
            fs.Close();

            return bArr;
        }

        public string GetFileMimeType(string filename)
        {
            // The extension starts at the first dot and is matched case-sensitively, so
            // "app.min.js" gives ".min.js" and falls to the default.
            var index = filename.IndexOf(".");
            if (index < 0)
                return "application/octet-stream";
            string ext = filename.Substring(index);
            switch (ext)
            {
                case ".htm":
                case ".html":
                    return "text/html";
                case ".css":
                    return "text/css";

                case ".bmp":
                case ".jpeg":
                case ".png":
                case ".gif":
                case ".tiff":
                    // ".png" gives "image/png".
                    return "image/" + ext.Substring(1);
                case ".jpg":
                    return "image/jpeg";
                case ".tif":
                    return "image/tiff";
                case ".svg":
                    return "image/svg+xml";

                case ".mp3":
                    return "audio/mpeg";
                case ".wav":
                case ".wave":
                    return "audio/wav";
                case ".wmv":
                    return "video/x-ms-wmv";

                default:
                    return "application/octet-stream";

            }
        }

        public void Stop()
        {
            // Stopping the listener makes the blocked GetContext in Run throw, which ends the
            // accept loop.
            _listener.Stop();
            _listener.Close();
        }

        public void Dispose()
        {
            Stop();
        }

        public bool portBusy(int port)
        {
            // Look through the active TCP listeners (the same information netstat shows)
            // to see whether the port is already taken.
            IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            // Only listening endpoints are counted, not established connections.
            IPEndPoint[] tcpConnInfoArray = ipGlobalProperties.GetActiveTcpListeners();

            return tcpConnInfoArray.Any(tcp => tcp.Port == port);
        }
    }
}
