/*
 * Checks how the app's REST transport copes with a lost server session and with a server it cannot
 * reach. The first test empties the server's sessions under the State lock and expects the next
 * refresh to sign in again as login 100 and keep the new token on the phone. The second test ages
 * the saved token directly in the phone's SQLite file, works offline, and then tries a fresh login
 * that cannot succeed.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AlnoVik.ApiServer;
using AlnoVik.DL.SQLite.Tables;
using SQLite;
using Xunit;

namespace AlnoVik.Tests
{
    /// <summary>The rules the REST transport rests on, through the app against the server.</summary>
    public class TransportTests
    {
        [Fact]
        public async Task AnExpiredTokenIsRenewedWithTheStoredCredentials()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.Url);
            // The same lock on State is taken by the helpers in this document whenever they read
            // or change it.
            lock (server.State)
                server.State.Sessions.Clear();
            phone.Do("refresh " + phone.Number("list (pull to refresh)"));
            phone.WaitFor("CAI-3001-0006");
            var session = Assert.Single(server.State.Sessions.Values);
            Assert.Equal(100, session.LoginId);
            Assert.Equal(session.Token, phone.Local<CurrentUserTable>().Single().Token);
        }

        [Fact]
        public async Task AnUnreachableServerIsShownAsNotConnectedAndRefusesTheLogin()
        {
            using (var phone = await Phone.SignedInThenServerStopped())
            {
                // The token is due for renewal: a renewal that cannot reach the server keeps the user.
                using (var db = new SQLiteConnection(Path.Combine(phone.Home, ".alnovik", "files", "AlnoVik.db3")))
                    db.Execute("update CurrentUserTable set Saved_Time = ?", DateTime.Now.AddMinutes(-30));
                // This refresh needs renewal, but it fails; the user row stays in CurrentUserTable
                // and the app shows offline mode.
                phone.Do("refresh " + phone.Number("list (pull to refresh)"));
                phone.WaitFor("Offline Mode: Not Connected");
                Assert.Single(phone.Local<CurrentUserTable>());
                phone.Do("menu");
                phone.Tap("Log out");
                phone.Type("Username", "tech1@alnovik.test");
                phone.Type("Password", "Passw0rd!");
                phone.Tap("button \"LOGIN\"");
                // After logging out, the login cannot reach the stopped server, so the connection
                // message appears and the phone stays on the login page.
                phone.WaitFor("The connection to the Atlas Server is failed");
                Assert.Contains("(LoginPage)", phone.Screen);
            }
        }
    }
}
