// Stand-in of Facebook's login and Graph API: an HttpListener on 127.0.0.1 that serves the
// addresses the app's FBUris gives. The OAuth dialog is a plain sign-in stand-in: it signs in the
// user of the profile file at once. Codes and tokens live as long as the process.
// Usage: dotnet run --project stubs/Facebook -- PORT PROFILE.json
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace Facebook
{
    internal static class Server
    {
        private static readonly HashSet<string> s_codes = new HashSet<string>();
        private static readonly HashSet<string> s_tokens = new HashSet<string>();

        private static void Main(string[] args)
        {
            string profile = File.ReadAllText(args[1]);
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("Facebook stand-in on http://127.0.0.1:" + args[0] + "/");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                Answer(context.Request, context.Response, profile);
            }
        }

        private static void Answer(HttpListenerRequest request, HttpListenerResponse response, string profile)
        {
            string path = request.Url.AbsolutePath;
            if (path == "/oauth/authorize")
            {
                response.Redirect(request.QueryString["redirect_uri"] + "?code=" + NewId(s_codes));
                response.Close();
            }
            else if (path == "/connect/login_success.html")
            {
                Send(response, 200, "text/html", "<html><body>Success</body></html>");
            }
            else if (path == "/oauth/access_token")
            {
                // Only whether the code was issued is checked, and client_id, client_secret and
                // redirect_uri are ignored, unlike Facebook, which rejects a request whose app id,
                // secret or redirect address doesn't match the app.
                if (s_codes.Remove(request.QueryString["code"] ?? ""))
                {
                    // The expiry is a fixed number that this stub never enforces, unlike Facebook,
                    // where a token stops working once it has expired.
                    Send(response, 200, "text/plain", "access_token=" + NewId(s_tokens) + "&expires=5183");
                }
                else
                {
                    Send(response, 400, "application/json", OAuthException("Invalid verification code format."));
                }
            }
            else if (path == "/me" || path == "/me/feed")
            {
                var parameters = request.QueryString;
                if (request.HttpMethod == "POST")
                {
                    using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    {
                        parameters = HttpUtility.ParseQueryString(reader.ReadToEnd());
                    }
                }
                if (!s_tokens.Contains(parameters["access_token"] ?? ""))
                {
                    Send(response, 400, "application/json", OAuthException("Invalid OAuth access token."));
                }
                else if (path == "/me")
                {
                    Send(response, 200, "application/json", profile);
                }
                else
                {
                    string id = Guid.NewGuid().ToString("N");
                    Console.WriteLine("wall post " + id);
                    foreach (string name in parameters.AllKeys)
                    {
                        if (name != "access_token")
                        {
                            Console.WriteLine(name + ": " + parameters[name]);
                        }
                    }
                    Send(response, 200, "application/json", "{\"id\":\"" + id + "\"}");
                }
            }
            else
            {
                Send(response, 404, "text/plain", "Not found");
            }
        }

        private static string NewId(HashSet<string> issued)
        {
            string id = Guid.NewGuid().ToString("N");
            issued.Add(id);
            return id;
        }

        private static string OAuthException(string message)
        {
            return "{\"error\":{\"message\":\"" + message + "\",\"type\":\"OAuthException\"}}";
        }

        private static void Send(HttpListenerResponse response, int status, string contentType, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            response.StatusCode = status;
            response.ContentType = contentType;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
