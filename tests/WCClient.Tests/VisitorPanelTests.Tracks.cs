using System;
using System.Collections.Specialized;
using System.Linq;
using Net.HtmlUI;
using Newtonsoft.Json.Linq;
using WCClient.Code;
using WCClient.Code.Models;
using WCClient.Forms;
using Xunit;

namespace WCClient.Tests
{
    // The visitor panel's tracks. The sync keeps the tracks the stand-in holds; selecting a session as the
    // page does (jsMainObject.openChat) hands that session's tracks to the panel's frame (frmTracks.OnLoad).
    public partial class VisitorPanelTests
    {
        /// <summary>A session of the visitor with its own session id (the track cache outlives each test's window).</summary>
        private JObject OfferWithTracks(string visitorid, params string[] trackids)
        {
            JObject session = server.Offer(new JObject { ["visitorid"] = visitorid, ["sessionid"] = DateTime.Now.Ticks });
            foreach (string trackid in trackids)
            {
                Seed("track", new NameValueCollection { { "sessionid", session["sessionid"].ToString() }, { "trackid", trackid }, { "pageurl", "http://site/" + trackid } });
            }
            return session;
        }

        private static bool TracksCached(JObject session, int count)
        {
            return TrackCacheManager.GetCacheList<TmpTrackItem>("sessionid = " + session["sessionid"]).Count == count;
        }

        /// <summary>Selects the visitor as the page does and returns what frmTracks.OnLoad was then told.</summary>
        private static JToken SelectAndReadTracks(frmMain frm, string visitorid)
        {
            const string load = "frmTracks.OnLoad(";
            int before = JSRegistry.Scripts(frm).Count(s => s.StartsWith(load));
            JSRegistry.Call(frm, "jsMainObject.openChat", new JObject { ["id"] = visitorid }.ToString());
            Assert.True(StartTests.Pump(() => JSRegistry.Scripts(frm).Count(s => s.StartsWith(load)) > before), string.Join("\n", JSRegistry.Scripts(frm)));
            string script = JSRegistry.Scripts(frm).Where(s => s.StartsWith(load)).Last();
            return JToken.Parse(script.Substring(load.Length, script.Length - load.Length - 2));
        }

        private static string[] TrackIds(JToken loaded)
        {
            return loaded["track"].Select(t => (string)t["trackid"]).ToArray();
        }

        [Fact]
        public void SelectedSessionShowsItsTracks()
        {
            JObject other = OfferWithTracks("vTrackOther", "tOther");
            JObject session = OfferWithTracks("vTrack", "tHome", "tPrice");
            var frm = StartMain();
            Assert.True(StartTests.Pump(() => Cached("vTrack") && TracksCached(session, 2) && TracksCached(other, 1)));
            JToken loaded = SelectAndReadTracks(frm, "vTrack");
            Assert.Equal((long)session["sessionid"], (long)loaded["sessionid"]);
            Assert.Equal("vTrack", (string)loaded["visitor"]["visitorid"]);
            // oldest first; another visitor's track is not shown
            Assert.Equal(new[] { "tHome", "tPrice" }, TrackIds(loaded));
            Assert.Equal("http://site/tHome", (string)loaded["track"][0]["pageurl"]);
        }

        [Fact]
        public void SwitchingSessionLoadsItsTracksFromStartAndNoSessionLoadsNull()
        {
            // the first visitor's track is older than the second's, so it shows only if the switch starts again from 0
            JObject first = OfferWithTracks("vTrackFirst", "tFirst");
            JObject second = OfferWithTracks("vTrackSecond", "tSecond");
            var frm = StartMain();
            Assert.True(StartTests.Pump(() => TracksCached(first, 1) && TracksCached(second, 1) && Cached("vTrackFirst") && Cached("vTrackSecond")));
            Assert.Equal(new[] { "tSecond" }, TrackIds(SelectAndReadTracks(frm, "vTrackSecond")));
            Assert.Equal(new[] { "tFirst" }, TrackIds(SelectAndReadTracks(frm, "vTrackFirst")));
            // a visitor without a cached session: the panel is told null
            Assert.Equal(JTokenType.Null, SelectAndReadTracks(frm, "vTrackNobody").Type);
        }
    }
}
