/*
 * Runs TwitterApi end to end against TwitterServer.Server, with a new in-process server for each
 * test so that every test starts with no statuses. The constructor points the shared TwitterUrl
 * setting at that server. PostConversation creates statuses 1 to 3, which the tests read back
 * through the client or, in RawTimeline, as plain XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Xml.Linq;
using Ixneren.Twitter.WPF.App.Properties;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace Ixneren.Twitter.WPF.App.Tests
{
    /// <summary>
    /// TwitterApi against the stand-in server, a new one for each test on a free local port.
    /// </summary>
    public class TwitterApiTests : IDisposable
    {
        private readonly WebApplication server;

        public TwitterApiTests()
        {
            // Port 0 lets the system pick a free port, which is read back from Urls after start.
            server = TwitterServer.Server.Create(new[] { "--urls", "http://127.0.0.1:0" });
            server.StartAsync().GetAwaiter().GetResult();
            // The trailing slash is needed because CreateRequest appends paths directly.
            Settings.Default["TwitterUrl"] = server.Urls.First() + "/";
        }

        public void Dispose()
        {
            server.StopAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Alice posts two statuses, and Bob replies to her first.
        /// </summary>
        private void PostConversation()
        {
            TwitterApi alice = new TwitterApi("alice", "secret");
            alice.UpdateStatus("hello @Bob", null);
            alice.UpdateStatus("WPF & more", null);
            // Timelines come newest first, so Last is the first post, id 1, and the reply below
            // carries in_reply_to_status_id 1.
            Status first = alice.GetFriendsTimeline().Last();
            new TwitterApi("bob", "pw").UpdateStatus("@Alice thanks", first);
        }

        [Fact]
        public void PostsAppearInTheFriendsTimelineNewestFirst()
        {
            // created_at keeps only whole seconds, so the parsed time may fall up to a second
            // early; one second of slack on each side covers that.
            DateTime before = DateTime.Now.AddSeconds(-1);
            PostConversation();

            List<Status> timeline = new TwitterApi("carol", "pw").GetFriendsTimeline();

            // The friends timeline is not filtered by caller, so a user who posted nothing still
            // sees all three statuses.
            Assert.Equal(new long[] { 3, 2, 1 }, timeline.Select(s => s.Id));
            Assert.Equal(new[] { "@Alice thanks", "WPF & more", "hello @Bob" }, timeline.Select(s => s.Text));
            Assert.Equal(new[] { "bob", "alice", "alice" }, timeline.Select(s => s.User.ScreenName));
            Assert.All(timeline, s => Assert.Equal("web", s.Source));
            Assert.All(timeline, s => Assert.Equal(DateTimeKind.Local, s.CreatedAt.Kind));
            Assert.All(timeline, s => Assert.InRange(s.CreatedAt, before, DateTime.Now.AddSeconds(1)));
        }

        [Fact]
        public void RepliesGiveOnlyTheStatusesThatNameTheUser()
        {
            PostConversation();

            // Each user gets only the status that names them with @, matched with case ignored.
            Assert.Equal("@Alice thanks", new TwitterApi("alice", "secret").GetReplies().Single().Text);
            Assert.Equal("hello @Bob", new TwitterApi("bob", "pw").GetReplies().Single().Text);
            XElement[] raw = RawTimeline().Elements("status").ToArray();
            // Only the reply, id 3 and first in the raw list, names a status it answers.
            Assert.Equal(new[] { "1", "", "" }, raw.Select(s => s.Element("in_reply_to_status_id").Value));
        }

        [Fact]
        public void SearchGivesOnlyMatchingStatusesWhateverTheCase()
        {
            PostConversation();
            TwitterApi carol = new TwitterApi("carol", "pw");

            Assert.Equal(new[] { "@Alice thanks", "hello @Bob" }, carol.GetSearchResults("@").Select(s => s.Text));
            Assert.Equal("WPF & more", carol.GetSearchResults("& MORE").Single().Text);
        }

        [Fact]
        public void CallsWithAnEmptyPasswordThrow()
        {
            TwitterApi noPassword = new TwitterApi("alice", "");

            // An empty password makes the server answer 401, which GetResponse turns into
            // WebException.
            Assert.Throws<WebException>(() => noPassword.UpdateStatus("hello", null));
            Assert.Throws<WebException>(() => noPassword.GetFriendsTimeline());
            // The rejected post stored nothing, so the timeline is empty.
            Assert.Empty(new TwitterApi("alice", "secret").GetFriendsTimeline());
        }

        private XElement RawTimeline()
        {
            // Reads the XML directly to see in_reply_to_status_id, which Status does not map.
            using (HttpClient client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
                    Convert.ToBase64String(Encoding.UTF8.GetBytes("alice:secret")));
                return XElement.Parse(client.GetStringAsync(Settings.Default.TwitterUrl + "statuses/friends_timeline.xml").Result);
            }
        }
    }
}
