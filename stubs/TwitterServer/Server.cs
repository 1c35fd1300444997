// A stand-in for Twitter's server: the part of its REST API (XML, HTTP Basic) that the client
// calls. It keeps the posted statuses in memory; it checks no password and keeps no follow lists.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace TwitterServer
{
    public static class Server
    {
        public static void Main(string[] args)
        {
            Create(args).Run();
        }

        /// <summary>
        /// Builds the server with an empty store; args as for any ASP.NET Core program (--urls).
        /// </summary>
        public static WebApplication Create(string[] args)
        {
            WebApplication app = WebApplication.CreateBuilder(args).Build();
            List<XElement> statuses = new List<XElement>();

            app.Use(async (context, next) =>
            {
                string caller = Caller(context.Request);
                if (caller == null)
                {
                    context.Response.StatusCode = 401;
                    context.Response.Headers.WWWAuthenticate = "Basic realm=\"Twitter API\"";
                    return;
                }
                context.Items["caller"] = caller;
                await next();
            });

            app.MapGet("/statuses/friends_timeline.xml", () => Timeline(statuses, ""));
            app.MapGet("/statuses/replies.xml", (HttpContext context) => Timeline(statuses, "@" + context.Items["caller"]));
            app.MapGet("/search.xml", (string q) => Timeline(statuses, q ?? ""));
            app.MapPost("/statuses/update.xml", async (HttpContext context) =>
            {
                IFormCollection form = await context.Request.ReadFormAsync();
                XElement status;
                lock (statuses)
                {
                    status = new XElement("status",
                        new XElement("created_at", DateTime.UtcNow.ToString("ddd MMM dd HH:mm:ss +0000 yyyy", CultureInfo.InvariantCulture)),
                        new XElement("id", statuses.Count + 1),
                        new XElement("text", form["status"].ToString()),
                        new XElement("source", "web"),
                        new XElement("in_reply_to_status_id", form["in_reply_to_status_id"].ToString()),
                        new XElement("user", new XElement("screen_name", context.Items["caller"])));
                    statuses.Add(status);
                }
                return Xml(status);
            });
            return app;
        }

        /// <summary>
        /// The name from the Basic credentials, or null when they are missing or either part is
        /// empty.
        /// </summary>
        private static string Caller(HttpRequest request)
        {
            string header = request.Headers.Authorization.ToString();
            if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            string credentials;
            try
            {
                credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
            }
            catch (FormatException)
            {
                return null;
            }
            int colon = credentials.IndexOf(':');
            if (colon <= 0 || colon == credentials.Length - 1)
            {
                return null;
            }
            return credentials.Substring(0, colon);
        }

        /// <summary>
        /// Every status whose text holds the given words, case ignored, newest first.
        /// </summary>
        private static IResult Timeline(List<XElement> statuses, string words)
        {
            lock (statuses)
            {
                return Xml(new XElement("statuses", new XAttribute("type", "array"),
                    statuses.Where(s => s.Element("text").Value.Contains(words, StringComparison.OrdinalIgnoreCase)).Reverse()));
            }
        }

        private static IResult Xml(XElement element)
        {
            return Results.Text("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + element, "application/xml", Encoding.UTF8);
        }
    }
}
