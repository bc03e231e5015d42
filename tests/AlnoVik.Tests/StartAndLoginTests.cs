/*
 * Drives the app through a Phone against an API server started fresh in each test, then asserts on
 * the text of phone.Screen after each action. Each test disposes its own server with await using,
 * so no server is shared between tests. The LogIn helper types the test username and a given
 * password, then taps the button named by Login. The last test shares a PhoneHome between two
 * phones to check that a remembered sign-in survives a restart.
 */
using System.Threading.Tasks;
using AlnoVik.ApiServer;
using Xunit;

namespace AlnoVik.Tests
{
    /// <summary>The app's start and the login job, through the phone's screen.</summary>
    public class StartAndLoginTests
    {
        /// <summary>
        /// Screen label of the login button; the tests append " (disabled)" to it to check whether
        /// the button can be used.
        /// </summary>
        const string Login = "button \"LOGIN\"";

        static void LogIn(Phone phone, string password)
        {
            phone.Type("Username", "tech1@alnovik.test");
            phone.Type("Password", password);
            phone.Tap(Login);
        }

        [Fact]
        public async Task TheLaunchEndsOnTheLoginPage()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = new Phone(server.Url);
            Assert.Contains("(LoginPage)", phone.Screen);
            Assert.Contains(Login + " (disabled)", phone.Screen);
        }

        [Fact]
        public async Task AGoodPasswordLandsOnTheTechniciansWorkOrders()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.Url);
            Assert.Contains("CAI-3001-0001", phone.Screen);
            phone.Do("menu");
            Assert.Contains("# menu", phone.Screen);
            Assert.Contains("tech1", phone.Screen);
        }

        [Fact]
        public async Task AnEmptyFieldKeepsLoginDisabled()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = new Phone(server.Url);
            phone.Type("Username", "tech1@alnovik.test");
            Assert.Contains(Login + " (disabled)", phone.Screen);
            // The button is enabled only while both fields hold text: filling the password removes
            // the marker, and clearing the username brings it back, after which a tap leaves the
            // phone on the login page.
            phone.Type("Password", "Passw0rd!");
            Assert.DoesNotContain(Login + " (disabled)", phone.Screen);
            phone.Type("Username", "");
            Assert.Contains(Login + " (disabled)", phone.Screen);
            phone.Tap(Login);
            Assert.Contains("(LoginPage)", phone.Screen);
        }

        [Fact]
        public async Task AWrongPasswordShowsTheServersMessage()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = new Phone(server.Url);
            LogIn(phone, "wrong");
            phone.WaitFor("Invalid user name or password.");
            Assert.Contains("(LoginPage)", phone.Screen);
        }

        [Fact]
        public async Task ARememberedUserStartsOnTheMenu()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var home = new PhoneHome();
            // The first phone signs in with rememberMe and is disposed at once. The second phone
            // uses the same PhoneHome, so it starts from what the first one left and shows the
            // work-order list without a login.
            Phone.SignedIn(server.Url, home: home, rememberMe: true).Dispose();
            using var again = new Phone(server.Url, home);
            again.WaitFor("CAI-3001-0001");
            Assert.Contains("(WorkOrderListPage)", again.Screen);
        }
    }
}
