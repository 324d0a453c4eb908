// Stand-in for the vendor's WDM.aspx, which is out of reach here: a small HttpListener server for loopback.
// usage: mono WdmServer.exe http://127.0.0.1:PORT/WDM.aspx/ ROOT GROUP=PASSWORD ...
// The files waiting for a group are those under ROOT/GROUP; the group and password come as HTTP Basic credentials,
// the command as the header WDM-Command, a failed one is answered with the header Error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;

namespace WdmServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var passwords = new Dictionary<string, string>();
            foreach (string arg in args.Skip(2)) passwords[arg.Substring(0, arg.IndexOf('='))] = arg.Substring(arg.IndexOf('=') + 1);

            var listener = new HttpListener();
            listener.Prefixes.Add(args[0]);
            listener.AuthenticationSchemes = AuthenticationSchemes.Basic;
            listener.Start();
            Console.WriteLine("WDM stand-in listening on " + args[0]);
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    Answer(context, args[1], passwords);
                }
                catch (Exception x)
                {
                    Console.WriteLine("Error: " + x.Message);
                    context.Response.Headers["Error"] = x.Message;
                }
                context.Response.Close();
            }
        }

        private static void Answer(HttpListenerContext context, string root, Dictionary<string, string> passwords)
        {
            var identity = (HttpListenerBasicIdentity)context.User.Identity;
            string password;
            if (!passwords.TryGetValue(identity.Name, out password) || password != identity.Password) throw new Exception("wrong group or password");
            string folder = Path.GetFullPath(Path.Combine(root, identity.Name));
            string command = context.Request.Headers["WDM-Command"];
            var response = context.Response;
            switch (command)
            {
                case "Echo":
                    context.Request.InputStream.CopyTo(response.OutputStream);
                    break;
                case "Read":
                    // the oldest file waiting for the group
                    var file = Directory.Exists(folder) ? new DirectoryInfo(folder).GetFiles("*", SearchOption.AllDirectories).OrderBy(f => f.LastWriteTimeUtc).ThenBy(f => f.FullName).FirstOrDefault() : null;
                    if (file == null) break;
                    byte[] data = File.ReadAllBytes(file.FullName);
                    response.Headers["FileName"] = file.FullName.Substring(folder.Length + 1).Replace('\\', '/');
                    response.ContentLength64 = data.Length;
                    response.OutputStream.Write(data, 0, data.Length);
                    break;
                case "Delete":
                    var request = new XmlDocument();
                    request.Load(context.Request.InputStream);
                    string filename = Path.GetFullPath(Path.Combine(folder, request.DocumentElement.InnerText));
                    if (!filename.StartsWith(folder + Path.DirectorySeparatorChar, StringComparison.Ordinal)) throw new Exception("file name outside the group's folder");
                    File.Delete(filename);
                    break;
                case "Uninstall":
                    Console.WriteLine("The client of group " + identity.Name + " was uninstalled.");
                    break;
                default:
                    throw new Exception("unknown command " + command);
            }
            Console.WriteLine(identity.Name + ": " + command);
        }
    }
}
