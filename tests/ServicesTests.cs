using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Facebook.Unity;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ServicesTests : SceneTest
    {
        /// <summary>A one-shot HTTP server on 127.0.0.1; as a proxy it answers for any address.</summary>
        private static int Serve(string body)
        {
            // Port 0 lets the operating system choose a free port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    // Reads the request once, up to 4096 bytes, without parsing it, so any method
                    // or path gets the same reply.
                    stream.Read(new byte[4096], 0, 4096);
                    // Content-Length uses the string length, which matches the byte count only
                    // because the body is ASCII.
                    byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body);
                    stream.Write(answer, 0, answer.Length);
                }
                // The listener stops after its single connection, so any later request to this
                // port fails.
                listener.Stop();
            });
            // The listener is already started when the port is returned, so a client that connects
            // before the accept runs is queued, not refused.
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        private static int ClosedPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The port is read before Stop, so nothing is listening on it once the method returns.
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void AdmobIdsAreSavedAndLoadBannerAndInterstitial()
        {
            Boot("Menu");
            // Saves both IDs; the third field leads to InterstitialAdCount3 being stored as 7, and
            // the banner loads and shows.
            Run("call AdsManager SetAdmobID banner-1 inter-1 3-5-7");
            Assert.Equal("inter-1", PlayerPrefs.GetString("LastInterstitialID"));
            Assert.Equal(7, PlayerPrefs.GetInt("InterstitialAdCount3"));
            Assert.Contains("LOADED\nShowBanner", Output);

            Run("call Support ShowInterstitialAd", "call Support ShowInterstitialAd");
            Assert.Equal(2, InterstitialAd.ShownCount);
        }

        [Fact]
        public void EmptyAdmobIdsFallBackToTheLastSavedOrNothing()
        {
            Boot("Menu");
            // With empty IDs and no saved ones, the manager reports NOID and shows no
            // interstitial.
            Run("call AdsManager SetAdmobID \"\" \"\" \"\"", "call Support ShowInterstitialAd");
            Assert.Contains("NOID", Output);
            Assert.Equal(0, InterstitialAd.ShownCount);

            // Empty IDs fall back to the last saved ones, so the saved interstitial is shown.
            Run("pref LastBannerID saved-b", "pref LastInterstitialID saved-i", "call AdsManager SetAdmobID \"\" \"\" \"\"", "call Support ShowInterstitialAd");
            Assert.Contains("[admob] interstitial saved-i shown", Output);
        }

        [Fact]
        public void AdsPrefTurnsAdmobOff()
        {
            Boot("Menu");
            // With the Ads pref set to 1, no banner is requested and no interstitial is shown,
            // even with valid IDs.
            Run("pref Ads 1", "call AdsManager SetAdmobID banner-1 inter-1 3-5-7", "call Support ShowInterstitialAd");
            Assert.DoesNotContain("REQEST BANNER", Output);
            Assert.Equal(0, InterstitialAd.ShownCount);
        }

        [Fact]
        public void FacebookLoginSharesAndEventsCarryTheirParameters()
        {
            Boot("Menu");
            Run("call Support Share");
            Assert.True(FB.IsLoggedIn);
            Assert.Contains("Inviting succesfuly", Output);

            // LogRated true logs a RATE event that has no value.
            Run("call FBManager LogAdClick CONTINUE_GAME", "call FBManager LogRated true");
            AppEvent click = FB.LoggedEvents.Find(e => e.Name == "AD_CLICK");
            Assert.Equal("CONTINUE_GAME", click.Parameters["Type"]);
            Assert.Null(FB.LoggedEvents.Find(e => e.Name == "RATE").Value);
        }

        [Fact]
        public void SdkExampleMenusAnswerTheirButtons()
        {
            Boot("FacebookExample");
            // Each gui command clicks the example menu's button that has this label.
            Run("gui Refresh Access Token", "gui Log FB App Event", "gui Get App Link", "gui Fetch Deferred App Link");
            Assert.Contains("AccessTokenMenu: {\"access_token\"", Output);
            Assert.Equal(AppEventName.AchievementUnlocked, FB.LoggedEvents[0].Name);
            Assert.Contains("AppLinks: {\"url\"", Output);
            Assert.DoesNotContain("deferred_link", Output);

            // The deferred app link is only returned on a mobile platform.
            Application.isMobilePlatform = true;
            Run("gui Fetch Deferred App Link");
            Assert.Contains("AppLinks: {\"deferred_link\"", Output);
        }

        [Fact]
        public void InternetCheckAgainstLocalServerAndClosedPort()
        {
            Boot("Menu");
            // The check goes to the one-shot server, and two frames give the request time to
            // finish.
            Run("pref InternetCheckingServer http://127.0.0.1:" + Serve("ok") + "/", "call CheckInternet CheckInternetAvailablity", "frames 2");
            // Call returns only the text printed by these calls, so earlier output cannot match.
            Assert.Contains("CheckInternet.IsConnected -> True", Call("IsDone", "IsConnected"));

            IWebProxy proxy = HttpClient.DefaultProxy;
            // Both the proxy and the target are closed ports, so the request fails whichever route
            // it takes.
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ClosedPort());
            try
            {
                Boot("Menu");
                Run("pref InternetCheckingServer http://127.0.0.1:" + ClosedPort() + "/", "call CheckInternet CheckInternetAvailablity", "frames 2");
            }
            finally
            {
                HttpClient.DefaultProxy = proxy;
            }
            Assert.Contains("NO CONNECTION", Output);
            Assert.Contains("CheckInternet.IsDone -> True\nCheckInternet.IsConnected -> False", Call("IsDone", "IsConnected"));
        }

        [Fact]
        public void OnlineTimeLogsThePage()
        {
            IWebProxy proxy = HttpClient.DefaultProxy;
            // Any address fetched through this proxy gets the one-shot server's fixed body, a
            // number.
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + Serve("1765650000"));
            try
            {
                Boot("Menu");
                Run("call DateTime2 GetOnlineTime", "frames 2");
            }
            finally
            {
                HttpClient.DefaultProxy = proxy;
            }
            // The logged line holds the body exactly as the server sent it.
            Assert.Contains("10   1765650000", Output);
        }

        private string Call(params string[] methods)
        {
            // The output length is recorded first, so the substring keeps only what the getter
            // calls printed.
            int start = Output.Length;
            foreach (string method in methods)
            {
                Run("call CheckInternet " + method);
            }
            return Output.Substring(start);
        }
    }
}
