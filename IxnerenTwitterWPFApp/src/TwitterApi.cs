/*
 * Makes the client's calls: reading the friends timeline, the replies or a search, and posting a
 * status. Every call builds its request in CreateRequest from the TwitterUrl setting, a relative
 * path and a Basic Authorization header. Reads then go through GetStatuses, which turns the XML
 * reply into a list of Status objects, while UpdateStatus posts a form and ignores the reply body.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace Ixneren.Twitter.WPF.App
{
    /// <summary>
    /// Speaks Twitter's REST API (XML) at the TwitterUrl setting, sending the credentials with
    /// HTTP Basic on every call. A failed call throws.
    /// </summary>
    public class TwitterApi
    {
        private String _username;
        private String _password;

        public TwitterApi(String username, String password)
        {
            this._username = username;
            this._password = password;
        }

        public List<Status> GetFriendsTimeline()
        {
            return GetStatuses("statuses/friends_timeline.xml");
        }

        public List<Status> GetReplies()
        {
            return GetStatuses("statuses/replies.xml");
        }

        public List<Status> GetSearchResults(String query)
        {
            // The query is escaped, so "& MORE" is sent as q=%26%20MORE and cannot split the query
            // string.
            return GetStatuses("search.xml?q=" + Uri.EscapeDataString(query));
        }

        /// <summary>
        /// Posts a new status; replyTo is null for a plain post.
        /// </summary>
        public void UpdateStatus(String text, Status replyTo)
        {
            // Escaping keeps an ampersand in the text from starting a new form field: "WPF & more"
            // becomes status=WPF%20%26%20more.
            String form = "status=" + Uri.EscapeDataString(text);
            if (replyTo != null)
            {
                form += "&in_reply_to_status_id=" + replyTo.Id;
            }
            byte[] body = Encoding.UTF8.GetBytes(form);

            HttpWebRequest request = CreateRequest("statuses/update.xml");
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            // The body must be written before GetResponse, which sends the request and throws
            // WebException on an error status such as 401.
            request.GetResponse().Close();
        }

        private List<Status> GetStatuses(String path)
        {
            List<Status> statuses = new List<Status>();
            using (WebResponse response = CreateRequest(path).GetResponse())
            using (Stream stream = response.GetResponseStream())
            {
                // Only the root's direct status children are read; an empty root gives an empty
                // list, and a status that lacks any element read below throws
                // NullReferenceException.
                foreach (XElement element in XDocument.Load(stream).Root.Elements("status"))
                {
                    Status status = new Status();
                    status.Id = long.Parse(element.Element("id").Value, CultureInfo.InvariantCulture);
                    status.Text = element.Element("text").Value;
                    // created_at is UTC, as in "Sun Dec 13 14:02:20 +0000 2026"; parsing the
                    // offset gives local time.
                    status.CreatedAt = DateTime.ParseExact(element.Element("created_at").Value,
                        "ddd MMM dd HH:mm:ss zzz yyyy", CultureInfo.InvariantCulture);
                    status.Source = element.Element("source").Value;
                    status.User = new User();
                    status.User.ScreenName = element.Element("user").Element("screen_name").Value;
                    statuses.Add(status);
                }
            }
            return statuses;
        }

        private HttpWebRequest CreateRequest(String path)
        {
            // The path is appended as it stands, so TwitterUrl must end with a slash.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Properties.Settings.Default.TwitterUrl + path);
            String credentials = this._username + ":" + this._password;
            // The header goes out with every request up front, not in answer to a 401 challenge.
            request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials));
            return request;
        }
    }
}
