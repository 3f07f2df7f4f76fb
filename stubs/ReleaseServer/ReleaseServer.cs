// Stand-in for the release server that MiroLix installs from (Setup.LatestRelease, Setup.Download).
// It serves one file, with the version given at its start, on 127.0.0.1:
//   mono ReleaseServer.exe PORT [FILE VERSION]
// Without FILE, /api/release/latest answers 404: the server has no release yet.
// Size and sha256 are taken from FILE at the start; each download reads FILE again, as a server
// serves from disk.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace ReleaseServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            string file = args.Length > 2 ? args[1] : null;
            string latest = null, sha = null;
            if (file != null)
            {
                byte[] bytes = File.ReadAllBytes(file);
                using (var hash = SHA256.Create())
                    sha = BitConverter.ToString(hash.ComputeHash(bytes)).Replace("-", "").ToLowerInvariant();
                latest = "{\"version\":\"" + args[2] + "\",\"sha256\":\"" + sha + "\",\"size\":" + bytes.Length + "}";
            }

            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/");
            listener.Start();
            Console.WriteLine("listening");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                byte[] body = null;
                string path = context.Request.Url.AbsolutePath;
                if (latest != null && path == "/api/release/latest")
                {
                    context.Response.ContentType = "application/json";
                    body = Encoding.UTF8.GetBytes(latest);
                }
                else if (sha != null && path == "/api/release/download" && context.Request.QueryString["sha"] == sha)
                    body = File.ReadAllBytes(file);
                context.Response.StatusCode = body == null ? 404 : 200;
                if (body != null) context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }
    }
}
