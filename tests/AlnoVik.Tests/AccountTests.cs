/*
 * Runs the account, profile, settings, version and shell screens end to end. Each test starts a
 * local API server with ApiServerHost.StartAsync and drives a Phone against its URL with text
 * commands (Do, Tap, Type, Answer, WaitFor). It then checks the screen text and either the
 * server's records in server.State or the phone's SQLite tables read with phone.Local<T>. Tests
 * that need a second app start share one PhoneHome between two Phone objects, so the second one
 * starts from what the first stored. An alert is answered with Answer before the next step.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AlnoVik.ApiServer;
using AlnoVik.DL.SQLite.Tables;
using AlnoVik.MvvM.Models;
using SQLite;
using Xunit;

namespace AlnoVik.Tests
{
    /// <summary>The account and shell jobs (1-13), through the phone's screen.</summary>
    public class AccountTests
    {
        /// <summary>
        /// Returns the server's user with LoginId 100. Tests both read and set its Password through
        /// it, and the value they set is what the server checks at the next sign-in.
        /// </summary>
        static User Tech1(ApiServerHost server) => server.State.Users.Find(u => u.LoginId == 100);

        /// <summary>
        /// Sends "menu" and then taps the named row. Callers use it only to navigate and ignore the
        /// returned text.
        /// </summary>
        static string Open(Phone phone, string menuRow)
        {
            phone.Do("menu");
            return phone.Tap(menuRow);
        }

        /// <summary>
        /// Fills the three fields in screen order, then presses the button. Callers choose which
        /// argument is wrong so that each call meets a different refusal.
        /// </summary>
        static void ChangePassword(Phone phone, string old, string now, string confirm)
        {
            phone.Type("OLD Password", old);
            phone.Type("New Password", now);
            phone.Type("Confirm New Password", confirm);
            phone.Tap("button \"Change Password\"");
        }

        [Fact]
        public async Task LogOutReturnsToTheLoginPageAndForgetsTheUser()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.Url);
            Open(phone, "Log out");
            Assert.Contains("(LoginPage)", phone.Screen);
            // An empty CurrentUserTable means no user is left for the app to sign in with at its
            // next start.
            Assert.Empty(phone.Local<CurrentUserTable>());
        }

        [Fact]
        public async Task ANewPasswordIsStoredOnTheServerAndUsedAtTheNextStart()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var home = new PhoneHome();
            // rememberMe: true together with the shared home is what lets the Phone built at the
            // end start without any sign-in step.
            using (var phone = Phone.SignedIn(server.Url, home: home, rememberMe: true))
            {
                phone.Do("menu");
                // Reaches the form through the menu row. The refusals test reaches the same form
                // through the profile's button instead.
                phone.Tap("\"Change Password\"");
                ChangePassword(phone, "Passw0rd!", "N3w-Secret", "N3w-Secret");
                Assert.Contains("Your password is successfully changed", phone.Screen);
                phone.Answer("OK");
                // Once the success alert is answered, the button shows as disabled, and the server
                // record already holds the new password.
                Assert.Contains("button \"Change Password\" (disabled)", phone.Screen);
                Assert.Equal("N3w-Secret", Tech1(server).Password);
            }
            // The remembered user signs in again at start with the new password.
            using var again = new Phone(server.Url, home);
            // No sign-in call is made on this Phone, so the order number appearing shows that
            // start-up was accepted with the stored password.
            again.WaitFor("CAI-3001-0001");
            Assert.Contains("(WorkOrderListPage)", again.Screen);
        }

        [Fact]
        public async Task TheServersRefusalsOfANewPasswordShowTheirMessages()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.Url);
            Open(phone, "tech1");
            phone.Tap("button \"Change Password\"");
            // Four attempts meet four refusals in turn: a confirmation that differs by one letter,
            // a wrong old password, a new password that is too short, and reuse of the current
            // one.
            ChangePassword(phone, "Passw0rd!", "N3w-Secret", "N3w-Secrets");
            Assert.Contains("Confirmation password doesn't match with the new password.", phone.Screen);
            phone.Answer("OK");
            ChangePassword(phone, "wrong", "N3w-Secret", "N3w-Secret");
            Assert.Contains("Invalid User Name and/or Password.", phone.Screen);
            phone.Answer("OK");
            ChangePassword(phone, "Passw0rd!", "Sh0rt!", "Sh0rt!");
            Assert.Contains("Password must be at least", phone.Screen);
            phone.Answer("OK");
            ChangePassword(phone, "Passw0rd!", "Passw0rd!", "Passw0rd!");
            Assert.Contains("Password Already Used", phone.Screen);
            // None of the four refused attempts changed the stored password.
            Assert.Equal("Passw0rd!", Tech1(server).Password);
        }

        [Fact]
        public async Task TheProfileShowsTheUsersMailAndCompany()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.Url);
            Open(phone, "tech1");
            Assert.Contains("(ProfileUser)", phone.Screen);
            // The mail address and the company come from the user's record on the server.
            Assert.Contains("tech1@alnovik.test", phone.Screen);
            Assert.Contains("Alno Subco Ltd", phone.Screen);
        }

        [Fact]
        public async Task MailSubscriptionsAreStoredOnTheServerAndShownOnReload()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.Url);
            phone.Do("menu");
            phone.Tap("\"Email Notifications\"");
            // Tapping both rows flips them. The save should then leave MailId 1 off and MailIds 2
            // and 3 on, as the dictionary checks below expect.
            Assert.Contains("[x] | A work order is assigned to me", phone.Screen);
            Assert.Contains("[ ] | A milestone is validated or rejected", phone.Screen);
            phone.Tap("A work order is assigned to me");
            phone.Tap("A milestone is validated or rejected");
            phone.Tap("Save Email Notifications.");
            Assert.Contains("Saved successfully", phone.Screen);
            phone.Answer("OK");
            var follows = server.State.MailFollows.Where(f => f.LoginId == 100).ToDictionary(f => f.MailId, f => f.Follow);
            Assert.False(follows[1]);
            Assert.True(follows[2]);
            Assert.True(follows[3]);
            // The second visit comes through the profile's button, a different path. It must show
            // the saved values, not the ones left on the earlier screen.
            phone.Do("back");
            Open(phone, "tech1");
            phone.Tap("button \"Email Notifications\"");
            Assert.Contains("[ ] | A work order is assigned to me", phone.Screen);
            Assert.Contains("[x] | A milestone is validated or rejected", phone.Screen);
        }

        [Fact]
        public async Task SettingsShowTheServerAndStoreTheLimits()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.Url);
            Open(phone, "Settings");
            // "\r" is removed so the label-then-value check holds whichever line ending the screen
            // uses.
            Assert.Contains("Web API Link\nProduction", phone.Screen.Replace("\r", ""));
            // A size of 16 leaves Save disabled, while the 12 typed next lets it save.
            phone.Type("Upload Document Size", "16");
            Assert.Contains("\"Save Settings\" (disabled)", phone.Screen);
            phone.Type("Upload Document Size", "12");
            phone.Type("Maximum Offline WO", "4");
            // phone.Number finds the picker's number, and "pick N 0" chooses its first entry. The
            // stored setting then shows that entry as DataStorage.LocalStorage.
            phone.Do("pick " + phone.Number("picker") + " 0");
            phone.Tap("Save Settings");
            Assert.Contains("Atlas settings saved successfully", phone.Screen);
            phone.Answer("OK");
            var setting = phone.Local<ProfileSetting>().Single();
            // The three stored values are compared as one tuple, so a single mismatch fails the
            // check.
            Assert.Equal((12, 4, Enums.DataStorage.LocalStorage), (setting.MaxUploadDocumentSize, setting.MaxOfflineWoSize, setting.DataStorage));
            Open(phone, "Settings");
            Assert.Contains("\"Upload Document Size\": 12", phone.Screen);
            Assert.Contains("External {", phone.Screen);
        }

        [Fact]
        public async Task DeletingOfflineDataRemovesEveryOfflineCopy()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.Url);
            Open(phone, "Settings");
            // With no offline orders yet, Delete only reports that there are none.
            phone.Tap("Delete Offline Data");
            Assert.Contains("No Offline Work Order(s)", phone.Screen);
            phone.Answer("OK");
            Open(phone, "Work Order(s)");
            phone.Tap("CAI-3001-0001");
            // Turning the order's switch off and answering Yes and then No saves it offline. The
            // local table must then hold exactly one order that is offline and not in online mode.
            phone.Tap("switch off");
            phone.Answer("Yes");
            phone.Answer("No");
            phone.WaitFor("Saved Successfully to Offline");
            phone.Answer("OK");
            Assert.Single(phone.Local<WorkOrderModel>(), w => w.Is_Available_Offline && !w.Is_Online_Mode);
            Open(phone, "Settings");
            phone.Tap("Delete Offline Data");
            phone.Answer("OK");
            phone.WaitFor("All Offline data deleted successfully");
            // After the delete, no local order may still be marked as available offline or as not
            // online.
            Assert.DoesNotContain(phone.Local<WorkOrderModel>(), w => w.Is_Available_Offline || !w.Is_Online_Mode);
            phone.Answer("OK");
            Open(phone, "Work Order(s)");
            phone.Tap("CAI-3001-0001");
            Assert.Contains("[4] switch off", phone.WaitFor("(WOHome)"));
            phone.Tap("Milestones");
            // The wait also stops on an alert, so a failed fetch ends the wait at once and the
            // Contains check fails instead of timing out.
            Assert.Contains("Site Survey", phone.WaitFor(s => s.Contains("Site Survey") || s.Contains("alert")));
        }

        [Fact]
        public async Task HelpDescribesThePageInView()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.Url);
            Open(phone, "Settings");
            // Help shows text for the page in view. The two backs leave Help and the password
            // form, so the last Help belongs to the profile page.
            phone.Tap("Need Help?");
            Assert.Contains("(Help)", phone.Screen);
            Assert.Contains("change some of the settings", phone.Screen);
            Open(phone, "tech1");
            phone.Tap("button \"Change Password\"");
            phone.Tap("Need Help?");
            Assert.Contains("This page allows you to change your password.", phone.Screen);
            phone.Do("back");
            phone.Do("back");
            phone.Tap("Need Help?");
            Assert.Contains("currently logged -in user's email address", phone.Screen);
        }

        [Fact]
        public async Task AboutShowsTheVersionAndChecksIt()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.Url);
            Open(phone, "About");
            // With the server's data unchanged, the check reports that the app is current.
            Assert.Contains("Version\n1.0", phone.Screen.Replace("\r", ""));
            phone.Tap("Check version");
            Assert.Contains("You are up to date", phone.Screen);
        }

        [Fact]
        public async Task ANewerServerVersionBlocksTheAppWhenItResumes()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.Url);
            // The server is running and may be reading State, so the change is made under its
            // lock.
            lock (server.State)
                server.State.AppVersions.Find(v => v.Os == "Android").Version = "2.0";
            Open(phone, "About");
            phone.Tap("Check version");
            Assert.Contains("download version 2.0", phone.Screen);
            // Answering Yes opens the server's Android download address. Going back resumes the
            // app, and the newer version then brings up the blocking page.
            phone.Answer("Yes");
            Assert.Contains("# view " + server.Url + "download/android/", phone.Screen);
            phone.Do("back");
            phone.WaitFor("(VersionIncompatiblePage)");
            Assert.Contains("A new version of the app is available.", phone.Screen);
            phone.Tap("Close Application");
            Assert.Contains("(app closed)", phone.Screen);
        }

        [Fact]
        public async Task BackOnTheWorkOrderListAsksBeforeClosingTheApp()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.Url);
            // Back on the order list asks for confirmation first: No keeps the list, and Yes
            // closes the app.
            phone.Do("back");
            Assert.Contains("Do you want to exit the AlnoVik application ?", phone.Screen);
            phone.Answer("No");
            Assert.Contains("CAI-3001-0001", phone.Screen);
            phone.Do("back");
            phone.Answer("Yes");
            Assert.Contains("(app closed)", phone.Screen);
        }

        [Fact]
        public async Task AFailedVersionCheckShowsTheErrorPagesAndQueuesTheException()
        {
            // The phone signs in and its server is then stopped, so the version check fails. That
            // failure leads to the exception page, one queued LoggerTable row, the connection
            // error page, and finally the login page with no current user.
            using (var phone = await Phone.SignedInThenServerStopped())
            {
                Open(phone, "About");
                phone.Tap("Check version");
                phone.WaitFor("(AtlasCRM)");
                Assert.Contains("ATLAS Exception", phone.Screen);
                Assert.Single(phone.Local<LoggerTable>());
                phone.Do("back");
                Assert.Contains("(ConnectionError)", phone.Screen);
                Assert.Contains("The connection to the Atlas Server is failed", phone.Screen);
                phone.Tap("Retry");
                Assert.Contains("(LoginPage)", phone.Screen);
                Assert.Empty(phone.Local<CurrentUserTable>());
            }
        }

        [Fact]
        public async Task RefusedStoredCredentialsLeadBackToTheLoginPage()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var home = new PhoneHome();
            using (var phone = Phone.SignedIn(server.Url, home: home))
            {
                // Changed elsewhere, and the session expired: the renewal is refused ("Invalid User.").
                lock (server.State)
                {
                    Tech1(server).Password = "Changed-0n-Web";
                    server.State.Sessions.Clear();
                }
                // The pull-to-refresh command is what sends the request that meets the refusal.
                phone.Do("refresh " + phone.Number("list (pull to refresh)"));
                phone.WaitFor("(LoginPage)");
                Assert.Empty(phone.Local<CurrentUserTable>());
                phone.Tap("switch off");
                phone.Type("Username", "tech1@alnovik.test");
                phone.Type("Password", "Changed-0n-Web");
                phone.Tap("button \"LOGIN\"");
                phone.WaitFor("(WorkOrderListPage)");
                // Restoring the old password means the password the phone last signed in with no
                // longer matches at the next start.
                Tech1(server).Password = "Passw0rd!";
            }
            // A remembered user whose password changed elsewhere gets the login page at start.
            using var again = new Phone(server.Url, home);
            again.WaitFor("(LoginPage)");
        }

        [Fact]
        public async Task AnOldInstallsSettingsPointAtTheCurrentServer()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var home = new PhoneHome();
            // Writes a ProfileSetting with another server address and Version 0 into the phone's
            // database file under the home before the app first runs.
            using (var db = new SQLiteConnection(Path.Combine(Directory.CreateDirectory(Path.Combine(home, ".alnovik", "files")).FullName, "AlnoVik.db3")))
            {
                db.CreateTable<ProfileSetting>();
                db.Insert(new ProfileSetting { WebApiLink = "http://127.0.0.1:9/", MaxOfflineWoSize = 3, MaxUploadDocumentSize = 7, Version = 0 });
            }
            using var phone = Phone.SignedIn(server.Url, home: home);
            var setting = phone.Local<ProfileSetting>().Single();
            // Start-up rewrites WebApiLink to the running server and sets Version to 1. It keeps
            // the stored upload size of 7, which the settings page then shows.
            Assert.Equal((server.Url, 1), (setting.WebApiLink, setting.Version));
            Open(phone, "Settings");
            Assert.Contains("Production", phone.Screen);
            Assert.Contains("\"Upload Document Size\": 7", phone.Screen);
        }
    }
}
