/*
 * Polls a WDM HTTP endpoint on its own thread and moves each waiting file into the work path.
 * Start launches Run, which calls ReadFile repeatedly until it returns false, Stop is signalled or
 * an exception is logged, and then waits five seconds, or until Stop, before the next round. Each
 * file takes two POSTs with the same credentials. The first is a Read, whose response gives the
 * file's name in the FileName header and its bytes as the body. The second is a Delete, which
 * names the file in XML CDATA. A response carrying an Error header becomes an exception, and Stop
 * joins the thread that Start created.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Xml;

namespace WDM
{
    public class HttpReader
    {
        private const int PollSeconds = 5;

        private readonly string Url;
        private readonly string WorkPath;
        private readonly string Username;
        private readonly string Password;
        /// <summary>
        /// Stopped is never reset, so after Stop a second Start on this instance gets a thread
        /// whose Run returns at its first wait.
        /// </summary>
        private readonly ManualResetEvent Stopped = new ManualResetEvent(false);
        private Thread Thread;

        public HttpReader(string url, string workPath, string username, string password)
        {
            Url = url;
            WorkPath = workPath;
            Username = username;
            Password = password;
        }

        public WebRequest CreateRequest(out XmlWriter writer)
        {
            var request = WebRequest.Create(Url);
            request.Method = "POST";
            request.ContentType = "text/xml";
            request.Credentials = new NetworkCredential(Username, Password);
            var settings = new XmlWriterSettings();
            settings.CloseOutput = true;
            // CloseOutput ties the request stream to the writer, so closing the writer also ends
            // the request body before GetResponse is called.
            writer = XmlWriter.Create(request.GetRequestStream(), settings);
            return request;
        }

        public void Start()
        {
            Thread = new Thread(Run);
            Thread.Start();
        }

        public void Stop()
        {
            Stopped.Set();
            Thread.Join();
        }

        public void Run()
        {
            while (true)
            {
                // The inner loop drains the waiting files back to back and checks Stopped only
                // between files, without waiting.
                try
                {
                    while (!Stopped.WaitOne(0) && ReadFile()) ;
                }
                catch (Exception x)
                {
                    U.Log("Reading from " + Url + " failed!", x);
                }
                // This wait comes after the queue is drained or a failure is logged and lasts up
                // to 5 × 1000 = 5000 ms; a Set during it returns true and ends the thread.
                if (Stopped.WaitOne(PollSeconds * 1000)) return;
            }
        }

        // fetches the oldest file waiting for the group, returns false if none waits
        private bool ReadFile()
        {
            XmlWriter writer;
            var request = CreateRequest(out writer);
            request.Headers["WDM-Command"] = "Read";
            // Read sends an empty body, since the writer is closed without writing an element.
            writer.Close();
            string name;
            using (var response = GetResponse(request))
            {
                name = response.Headers["FileName"];
                // A missing FileName header means nothing waits; the using block still disposes
                // the response.
                if (name == null) return false;
                // The separator is appended so the prefix check rejects siblings: with work
                // "/tmp/work" and name "../work2/x", the full name "/tmp/work2/x" starts with
                // "/tmp/work" but not with "/tmp/work/".
                string folder = Path.GetFullPath(WorkPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string filename = Path.GetFullPath(Path.Combine(folder, name));
                if (!filename.StartsWith(folder, StringComparison.Ordinal)) throw new Exception("File name " + name + " is outside the work path!");
                // Names may contain subfolders, such as "sub/b.txt", which are created under the
                // work path.
                Directory.CreateDirectory(Path.GetDirectoryName(filename));
                using (var file = File.Create(filename)) response.GetResponseStream().CopyTo(file);
            }

            // Delete is sent only after the copy finished, so a failed write leaves the file on
            // the server for the next round; if Delete fails, the file is fetched again and
            // File.Create overwrites it.
            request = CreateRequest(out writer);
            request.Headers["WDM-Command"] = "Delete";
            writer.WriteStartElement("Delete");
            writer.WriteCData(name);
            writer.WriteEndElement();
            writer.Close();
            GetResponse(request).Close();
            U.Log("File " + name + " moved.");
            return true;
        }

        private static WebResponse GetResponse(WebRequest request)
        {
            // Only the Error header is checked here; an HTTP error status already makes
            // GetResponse throw a WebException.
            var response = request.GetResponse();
            string error = response.Headers["Error"];
            if (error == null) return response;
            response.Close();
            throw new Exception(error);
        }
    }
}
