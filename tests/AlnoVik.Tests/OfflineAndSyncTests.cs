/*
 * Tests run the device app through a Phone against an ApiServerHost that each test starts and
 * disposes. A Phone sends text commands to the device process and reads back its screens. Results
 * are checked in two places: the phone's local database through Rows, and the server's State. The
 * Offline helpers chain the common steps: OnHome opens the order, Saved puts it in offline mode
 * through its switch, SaveMilestoneDate queues a milestone edit, and BackOnline sends the queue.
 * Several tests change server state partway through to alter what the server returns or accepts,
 * so the order of steps matters.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AlnoVik.ApiServer;
using SQLite;
using Xunit;

namespace AlnoVik.Tests
{
    /// <summary>Steps and checks the offline and sync tests share.</summary>
    static class Offline
    {
        /// <summary>
        /// The order number as the list shows it and Tap looks it up; the local tables key the same
        /// order by Pwo instead.
        /// </summary>
        public const string Wo = "CAI-3001-0001";
        /// <summary>
        /// Bound to the "?" of the Rows conditions that pick out this order's rows.
        /// </summary>
        public const int Pwo = 44600;

        /// <summary>
        /// With home null the Phone makes its own temporary folder and deletes it on Dispose; a
        /// PhoneHome passed in keeps the data for a later start.
        /// </summary>
        public static Phone OnHome(string url, string home = null)
        {
            var phone = Phone.SignedIn(url, home: home);
            // Tap turns the label into the element number found on the current screen, so the list
            // must already show the order.
            phone.Tap(Wo);
            phone.WaitFor("(WOHome)");
            return phone;
        }

        /// <summary>Work order 44600 saved offline through its switch, so it is in offline mode.</summary>
        public static Phone Saved(string url, bool attachments = false, string home = null)
        {
            var phone = OnHome(url, home);
            // The switch first asks to confirm the save, then whether to download attachments, and
            // the answers must come in that order.
            phone.Tap("switch off");
            phone.Answer("Yes");
            phone.Answer(attachments ? "Yes" : "No");
            // The save finishes after the answers return, so WaitFor keeps reading screens until
            // the success alert appears; it must be dismissed before the home takes more taps.
            phone.WaitFor("alert \"ATLAS Message\": Work Order " + Wo + " Saved Successfully to Offline");
            phone.Answer("OK");
            return phone;
        }

        /// <summary>Saves a milestone's actual date, and sets another one's status to Pending with a
        /// comment.</summary>
        public static void SaveMilestoneDate(Phone phone, string milestone, string date, string pending = null)
        {
            phone.Tap("Milestones");
            phone.WaitFor("(WorkOrderMilestonesPage)");
            // The date is typed into the element that In returns for the milestone's date field.
            phone.Do("type " + phone.In(milestone, "date") + " " + date);
            if (pending != null)
            {
                // Picker index 1 and the comment entry both belong to the second milestone's row,
                // found through In.
                phone.Do("pick " + phone.In(pending, "picker") + " 1");
                phone.Do("type " + phone.In(pending, "entry") + " crane & crew late");
            }
            // One Save All stores every edit on the page; while the order is offline or the
            // network is off, the edits land in the local queue, as the success text shows.
            phone.Tap("button \"Save All\"");
            phone.WaitFor("Saved to Offline Successfully");
            phone.Answer("OK");
            // Returning to the order home leaves the caller where its next taps, such as other
            // sections or the switch, can be found.
            phone.Do("back");
        }

        /// <summary>With the network back (whose sync skips orders in offline mode), turns the switch
        /// off: the order goes back online and its queue is sent.</summary>
        public static void BackOnline(Phone phone)
        {
            // Turning the network on starts an automatic sync. Exactly one log row still not
            // started shows that this sync skipped the order in offline mode, so callers must have
            // queued work for this one order.
            phone.Do("network on");
            Assert.Equal(1, phone.Rows("WOSyncLog", "not IsStarted"));
            // The switch puts the order back into online mode and sends its queue; "Finished At"
            // appears in the footer once that sync ends, whether or not it failed.
            phone.Tap("switch on");
            phone.WaitFor("Finished At");
        }
    }

    /// <summary>Jobs 46-48: the offline copy of a work order, saved, refreshed and removed.</summary>
    public class OfflineCopyTests
    {
        [Fact]
        public async Task SavingWithAttachmentsCopiesEverySectionAndTheFiles()
        {
            // Disposal runs in reverse order, so the phone quits the device before the server
            // stops.
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Offline.Saved(server.Url, attachments: true);
            // Element 4 on the order home is the offline switch, and "switch on" there means the
            // order is in offline mode.
            Assert.Contains("[4] switch on", phone.Screen);
            Assert.Contains("button \"Delete from Offline\"", phone.Screen);
            // Attachments download after the save alert, so the test waits for their own report.
            phone.WaitFor("\"Attachment downloaded Successfully\" " + Offline.Wo);
            // Exactly one row of this order must be both available offline and out of online mode.
            Assert.Equal(1, phone.Rows("WorkOrderModel", "PWO_Id = ? and Is_Available_Offline and not Is_Online_Mode", Offline.Pwo));
            Assert.Equal(4, phone.Rows("MilestoneModel", "PWO_Id = ?", Offline.Pwo));
            Assert.Equal(2, phone.Rows("ContingencyModel", "PWO_ID = ?", Offline.Pwo));
            Assert.Equal(2, phone.Rows("WOItemModel", "PWO_Id = ?", Offline.Pwo));
            Assert.Equal(1, phone.Rows("SiteInfoModel", "Site_ID = 112364"));
            Assert.Equal(2, phone.Rows("ProjectServiceModel", "PWO_Id = ?", Offline.Pwo));
            Assert.Equal(4, phone.Rows("ActivityModel", "PWO_Id = ?", Offline.Pwo));
            // Only a lower bound of six placeholders is checked, not an exact count.
            Assert.True(phone.Rows("DocumentPlaceholderModel", "PWO_ID = ?", Offline.Pwo) >= 6);
            // Downloaded files land under the device's data folder in Home, named from the order
            // number.
            Assert.True(File.Exists(Path.Combine(phone.Home, ".alnovik", "files", "ATLAS-DOCs", "survey_report_" + Offline.Wo + ".txt")));
            // No row with a missing or 'failure' path means every download recorded a real file
            // path.
            Assert.Equal(0, phone.Rows("DocumentDwonloadTable", "FilePath is null or FilePath = 'failure'"));
        }

        [Fact]
        public async Task AnAttachmentThatCannotBeWrittenIsReportedAndStaysQueued()
        {
            await using var server = await ApiServerHost.StartAsync();
            // The home is created before the device starts, so the blocking folder is there when
            // the download tries to write.
            using var home = new PhoneHome();
            // A folder in the way of the file makes its write fail.
            Directory.CreateDirectory(Path.Combine(home, ".alnovik", "files", "ATLAS-DOCs", "survey_report_" + Offline.Wo + ".txt"));
            // This is the same save as the first test, but on the prepared home, so the file write
            // hits the folder.
            using var phone = Offline.Saved(server.Url, attachments: true, home: home);
            phone.WaitFor("\"Attachment downloaded failed\" " + Offline.Wo);
            // The attachment stays in its queue table for a later try, and no download row records
            // the file.
            Assert.True(phone.Rows("SaveAttachmentOfflineTable", "PWO_ID = ?", Offline.Pwo) > 0);
            Assert.Equal(0, phone.Rows("DocumentDwonloadTable", "FilePath like '%survey_report%'"));
        }

        /// <summary>The searches behind each section find the local rows with the network off.</summary>
        [Fact]
        public async Task WithTheNetworkOffEverySectionOpensFromTheLocalCopy()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Offline.Saved(server.Url);
            // The network goes off only after the save, so every section below must load from
            // local rows.
            phone.Do("network off");
            Assert.Contains("Offline Mode: Not Connected", phone.Screen);
            Assert.Contains("[4] switch on", phone.Screen);
            // Each pair is a section button and a text its page shows only once its local rows are
            // loaded.
            var sections = new[] { ("Milestones", "Installation"), ("Contingencies", "Crane rental (per day)"), ("Activities", "PS-44600-02"),
                ("Item", "Feeder cable 50 m"), ("Document", "button \"Work Order") };
            foreach (var (section, shows) in sections)
            {
                phone.Tap(section);
                // WaitFor checks the current screen first and returns at once if the tap's reply
                // already holds the text; "back" then returns to the order home for the next tap.
                Assert.Contains(shows, phone.WaitFor(shows));
                phone.Do("back");
            }
            // One level deeper, the work order's document list must also open offline.
            phone.Tap("Document");
            phone.Tap("button \"Work Order");
            phone.WaitFor("CAI-3001-0001-D06 | SAVC form");
        }

        [Fact]
        public async Task TheOfflineLimitAndAMissingConnectionRefuseTheSave()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Offline.OnHome(server.Url);
            // With no network the save is refused before any question is asked.
            phone.Do("network off");
            phone.Tap("button \"Save WO Offline\"");
            phone.WaitFor("No Internet Connection available");
            phone.Answer("OK");
            phone.Do("network on");
            phone.Do("menu");
            phone.Tap("Settings");
            // A limit of 0 leaves room for no order, so the next save is refused with the limit
            // shown in its alert.
            phone.Type("Maximum Offline WO", "0");
            phone.Tap("button \"Save Settings\"");
            phone.Answer("OK");
            // Settings is reached from the menu, so the order has to be reopened through the list.
            phone.Do("menu");
            phone.Tap("Work Order(s)");
            phone.Tap(Offline.Wo);
            phone.Tap("button \"Save WO Offline\"");
            // The refusal comes in the tap's own reply screen, so Screen is checked without
            // waiting.
            Assert.Contains("alert \"ATLAS Message\": Work Order(s): 0. {OK}", phone.Screen);
            phone.Answer("OK");
            // A bare column as the condition counts the rows where it is true; with no condition,
            // as for milestones, the default "1" counts every row, proving nothing was stored.
            Assert.Equal(0, phone.Rows("WorkOrderModel", "Is_Available_Offline"));
            Assert.Equal(0, phone.Rows("MilestoneModel"));
        }

        /// <summary>Saved by the button (online mode), then put offline by the switch with a refresh.</summary>
        [Fact]
        public async Task TheSwitchRefreshesACopyFromTheServerAndPutsItOffline()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Offline.OnHome(server.Url);
            // The button asks only about attachments and leaves the order in online mode, which is
            // why the switch still reads off.
            phone.Tap("button \"Save WO Offline\"");
            phone.Answer("No");
            phone.WaitFor("Work Order " + Offline.Wo + " Saved Successfully to Offline");
            phone.Answer("OK");
            Assert.Contains("[4] switch off", phone.Screen);
            Assert.Equal(1, phone.Rows("WorkOrderModel", "PWO_Id = ? and Is_Available_Offline and Is_Online_Mode", Offline.Pwo));
            // Changing the server's item after the first save lets the check below tell a
            // refreshed copy from the old one.
            server.State.Items.First(i => i.PwoId == Offline.Pwo).Description = "Antenna kit v2";
            phone.Tap("switch off");
            // An order already stored locally gets an overwrite warning before the two usual
            // questions.
            Assert.Contains("Overwrites your local copy", phone.Screen);
            phone.Answer("Yes");
            phone.Answer("No");
            phone.WaitFor("Work Order " + Offline.Wo + " Saved Successfully to Offline");
            phone.Answer("OK");
            Assert.Contains("[4] switch on", phone.Screen);
            Assert.Equal(1, phone.Rows("WorkOrderModel", "PWO_Id = ? and Is_Available_Offline and not Is_Online_Mode", Offline.Pwo));
            // The local item now carries the server's new description, so the switch reloaded the
            // sections instead of keeping the old copy.
            Assert.Equal(1, phone.Rows("WOItemModel", "PWO_Id = ? and Description = 'Antenna kit v2'", Offline.Pwo));
            Assert.Equal(4, phone.Rows("MilestoneModel", "PWO_Id = ?", Offline.Pwo));
        }

        [Fact]
        public async Task DeletingTheCopyClearsItsRowsAndPutsTheOrderBackOnline()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Offline.Saved(server.Url);
            // With the network off, the deletion is shown to need no connection.
            phone.Do("network off");
            phone.Tap("button \"Delete from Offline\"");
            phone.Answer("Yes");
            phone.WaitFor("Work Order deleted from offline successfully");
            phone.Answer("OK");
            // After deletion the home offers the save button again, and the switch is back off.
            phone.WaitFor("button \"Save WO Offline\"");
            Assert.Contains("[4] switch off", phone.Screen);
            Assert.DoesNotContain("alert", phone.Screen);
            Assert.Equal(1, phone.Rows("WorkOrderModel", "PWO_Id = ? and not Is_Available_Offline and Is_Online_Mode", Offline.Pwo));
            // Every table listed must lose this order's rows; the condition spells the column
            // PWO_Id for all of them, which works because SQLite column names ignore case.
            foreach (var table in new[] { "MilestoneModel", "ContingencyModel", "WOItemModel", "ProjectServiceModel", "ActivityModel", "DocumentPlaceholderModel", "DocumentScopeModel", "FailerProjectServices" })
                Assert.Equal(0, phone.Rows(table, "PWO_Id = ?", Offline.Pwo));
            // Site info is counted across the whole table, not by order.
            Assert.Equal(0, phone.Rows("SiteInfoModel"));
            phone.Tap("Milestones");
            // With neither the local copy nor a network, a section cannot open and the phone says
            // so.
            Assert.Contains("No Internet Connection available", phone.Screen);
        }
    }

    /// <summary>Jobs 49-50: work queued offline and sent when the order or the connection comes back.</summary>
    public class OfflineWorkTests
    {
        [Fact]
        public async Task MilestonesAndContingenciesQueuedOfflineAreSentWhenTheOrderGoesBackOnline()
        {
            await using var server = await ApiServerHost.StartAsync();
            // Saving and then turning the network off sends every change below into a local queue.
            using var phone = Offline.Saved(server.Url);
            phone.Do("network off");
            // This call also sets Commissioning to Pending with a comment.
            Offline.SaveMilestoneDate(phone, "Installation", "15/03/2024", pending: "Commissioning");
            phone.Tap("Contingencies");
            phone.WaitFor("(ContingencyPage)");
            // The delete icon is found on the row of that contingency; it is the server row 4001
            // that is later expected to be gone.
            phone.Do("tap " + phone.In("Crane needed", "image \"delete.png\""));
            phone.Answer("Yes");
            phone.WaitFor("Contingency Delete successfully");
            phone.Answer("OK");
            phone.Tap("button \"Add Contingency\"");
            // Index 0 picks the first entry each picker offers; Number finds each picker by its
            // label text.
            phone.Do("pick " + phone.Number("picker \"Service Reference\"") + " 0");
            phone.Do("pick " + phone.Number("picker \"Activity\"") + " 0");
            // "] date " matches the text that follows an element number, so Number takes the
            // nearest number before it on that line.
            phone.Do("type " + phone.Number("] date ") + " 10/03/2024");
            // Each choice from a list is confirmed with Yes.
            phone.Tap("Select Failure Type.");
            phone.Tap("Site access denied");
            phone.Answer("Yes");
            phone.Tap("Select Service");
            phone.Tap("Night work");
            phone.Answer("Yes");
            phone.Type("QTY", "3");
            phone.Tap("button \"Add Contingency\"");
            // The offline message shows the add was queued, not sent.
            phone.WaitFor("Contingency Added successfully to the offline storage.");
            phone.Answer("OK");
            phone.WaitFor("(ContingencyPage)");
            phone.Do("back");
            // Each queue holds one row: the milestone date, the deletion of 4001 and the new
            // contingency.
            Assert.Equal(1, phone.Rows("MilestonesOfflineTable", "PWO_Id = ? and NewValue = '15/03/2024'", Offline.Pwo));
            Assert.Equal(1, phone.Rows("DeleteContingencySyncTable", "SR_WO_Contingency_ID = 4001"));
            // For this table the order id is bound as text.
            Assert.Equal(1, phone.Rows("AddContingencySyncTable", "PWO_ID = ?", Offline.Pwo.ToString()));
            // Tapping the footer opens the sync log, which must list the order as waiting.
            phone.Tap("Mode: ");
            Assert.Contains(Offline.Wo, phone.WaitFor("(SyncLogPage)"));
            Assert.Contains("Waiting for Connection", phone.Screen);
            phone.Do("back");
            Offline.BackOnline(phone);
            // The server now holds every queued milestone change: the date on 9002, and the status
            // and comment on 9003.
            Assert.Equal("15/03/2024", server.State.Milestones.First(m => m.Id == 9002).Actual);
            Assert.Equal(("Pending", "crane & crew late"), (server.State.Milestones.First(m => m.Id == 9003).Status, server.State.Milestones.First(m => m.Id == 9003).Comment));
            Assert.DoesNotContain(server.State.Contingencies, c => c.Id == 4001);
            // The new contingency arrives with the quantity typed and the failure type chosen.
            Assert.Contains(server.State.Contingencies, c => c.PwoId == Offline.Pwo && c.Qty == 3 && c.FailureTypeId == "FT-01");
            foreach (var queue in new[] { "MilestonesOfflineTable", "DeleteContingencySyncTable", "AddContingencySyncTable" })
                Assert.Equal(0, phone.Rows(queue));
            // After sending, the order is in online mode again and all three queues are empty.
            Assert.Equal(1, phone.Rows("WorkOrderModel", "PWO_Id = ? and Is_Online_Mode", Offline.Pwo));
            Assert.Contains("[4] switch off", phone.Screen);
        }

        [Fact]
        public async Task DocumentWorkQueuedOfflineIsSentWhenTheOrderGoesBackOnline()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Offline.Saved(server.Url);
            phone.Do("network off");
            phone.Tap("Document");
            phone.Tap("button \"Work Order");
            phone.WaitFor("(DocumentPlaceholder)");
            // One placeholder is acknowledged and another submitted, and both actions are queued
            // offline.
            phone.Tap("CAI-3001-0001-D04");
            phone.Answer("Acknowledge");
            phone.Tap("CAI-3001-0001-D01");
            phone.Answer("Submit to the customer");
            phone.Tap("button \"Add Document\"");
            phone.Type("Name", "Offline photo");
            // The indexes choose entries on the new document's form, and each picker is found by
            // its label.
            foreach (var (picker, index) in new[] { ("Type", 1), ("Document Type", 1), ("Owner", 2), ("Language", 1) })
                phone.Do("pick " + phone.Number("picker \"" + picker + "\"") + " " + index);
            phone.Tap("button \"Add Document\"");
            phone.WaitFor("Document Added Successfully to the offline storage.");
            phone.Answer("OK");
            phone.Tap("Offline photo");
            phone.Answer("Upload");
            phone.Type("Edition", "1");
            // The switch on the upload form goes with a link instead of a file; the server later
            // shows this version as a link with the typed path.
            phone.Tap("switch off");
            phone.Type("entry \"Document Link\"", "http://docs.alnovik.test/photo");
            phone.Tap("button \"Upload\"");
            phone.WaitFor("New Document Version Added Successfully to the offline storage.");
            phone.Answer("OK");
            // Each kind of document work queues exactly one row.
            foreach (var queue in new[] { "DocumentAcknowldgeModel", "DocumentSubmit_Table", "AddMiscellaneousSyncTable", "DocumentUpload_Sync" })
                Assert.Equal(1, phone.Rows(queue));
            // Two backs return from the document pages to the order home, where BackOnline finds
            // the switch.
            phone.Do("back");
            phone.Do("back");
            phone.WaitFor("(WOHome)");
            Offline.BackOnline(phone);
            Assert.NotNull(server.State.DocLinks.First(l => l.DocumentId == 7103).AckDate);
            Assert.True(server.State.DocVersions.First(v => v.Id == 7200).Submitted);
            // Single also checks that the document was added only once.
            var misc = server.State.Documents.Single(d => d.Name == "Offline photo");
            Assert.True(misc.Misc);
            Assert.Contains(server.State.DocVersions, v => v.DocumentId == misc.Id && v.IsLink && v.Path == "http://docs.alnovik.test/photo");
            foreach (var queue in new[] { "DocumentAcknowldgeModel", "DocumentSubmit_Table", "AddMiscellaneousSyncTable", "DocumentUpload_Sync" })
                Assert.Equal(0, phone.Rows(queue));
        }

        /// <summary>An order in online mode queues a change while the network is off; the connection's
        /// return sends it, and the footer shows the finished sync, then the plain status again.</summary>
        [Fact]
        public async Task TheConnectionsReturnSendsTheQueueAndTheFooterSettles()
        {
            await using var server = await ApiServerHost.StartAsync();
            // OnHome without a save keeps the order in online mode, so the sync started when the
            // network returns sends its queue with no switch involved.
            using var phone = Offline.OnHome(server.Url);
            phone.Tap("Milestones");
            phone.WaitFor("(WorkOrderMilestonesPage)");
            // The network goes off only after Milestones opened, so that page was loaded from the
            // server.
            phone.Do("network off");
            phone.Do("type " + phone.In("Installation", "date") + " 15/03/2024");
            phone.Tap("button \"Save All\"");
            // With no connection, even an online-mode order's save goes to the local queue.
            phone.WaitFor("Saved to Offline Successfully");
            phone.Answer("OK");
            Assert.Equal(1, phone.Rows("MilestonesOfflineTable"));
            phone.Do("back");
            phone.Do("network on");
            // The footer shows the finish time of the sync that the network's return started.
            phone.WaitFor("Online Mode: Connected( Finished At ");
            Assert.Equal("15/03/2024", server.State.Milestones.First(m => m.Id == 9002).Actual);
            Assert.Equal(0, phone.Rows("MilestonesOfflineTable"));
            // The test then waits up to 15 seconds for the footer to drop the time; a newline
            // right after "Connected" tells the plain status apart.
            phone.WaitFor(s => s.Contains("Online Mode: Connected\n"), 15000);
        }

        /// <summary>An exception stored while it could not be sent goes out with the next sync and
        /// leaves the local log.</summary>
        [Fact]
        public async Task AnExceptionLoggedOfflineIsSentWhenTheConnectionReturns()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var home = new PhoneHome();
            // rememberMe lets the restarted app skip the login, and Dispose quits the first app
            // before its database is written from outside.
            Phone.SignedIn(server.Url, home: home, rememberMe: true).Dispose();
            // The logger row goes straight into the phone's database, dated with the current
            // ticks, as if stored when sending failed.
            using (var db = new SQLiteConnection(Path.Combine(home, ".alnovik", "files", "AlnoVik.db3")))
                db.Execute("insert into LoggerTable (UserID, DeviceInfo, ExceptionMessage, StackTrace, Date) values (100, 'Device', ?, 'at WOHome', ?)",
                    "Offline failure", DateTime.Now.Ticks);
            // Started again on the same home, the app opens on the work-order list.
            using var phone = new Phone(server.Url, home);
            phone.WaitFor("(WorkOrderListPage)");
            // Turning the network off and on makes the connection return, which starts a sync.
            phone.Do("network off");
            // The server has nothing yet, so the row was not sent when the app started.
            Assert.Empty(server.State.Exceptions);
            phone.Do("network on");
            phone.WaitFor("Finished At");
            Assert.Contains(server.State.Exceptions, e => e.LoginId == 100 && e.Message == "Offline failure");
            // Once sent, the row leaves the local log.
            Assert.Equal(0, phone.Rows("LoggerTable"));
        }
    }

    /// <summary>Jobs 51-53: the sync log, its details, Retry and Cancel.</summary>
    public class SyncLogTests
    {
        /// <summary>
        /// This is the server's refusal text for a future actual date of Commissioning, as the log
        /// details show it.
        /// </summary>
        const string Refused = "The actual date of Commissioning can't be in the future.";
        /// <summary>
        /// Seven days after the day the tests run, in day/month/year form with the invariant
        /// culture, so the text does not depend on the test machine's culture.
        /// </summary>
        static readonly string Future = DateTime.Today.AddDays(7).ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>An actual date for Commissioning queued offline and sent: the server refuses a date
        /// in the future, or (closed) any date once the office has closed the milestone meanwhile.
        /// The sync ends with an error, shown in the log's details.</summary>
        static Phone FailedSync(ApiServerHost server, bool closed = false)
        {
            // Enabled is set on the server after the change is queued but before it is sent: false
            // closes the milestone, true leaves it open so that only the future date is refused.
            var phone = Offline.Saved(server.Url);
            phone.Do("network off");
            // The closed case uses a past date, so only the closed milestone can cause the
            // refusal.
            Offline.SaveMilestoneDate(phone, "Commissioning", closed ? "01/04/2024" : Future);
            server.State.Milestones.First(m => m.Id == 9003).Enabled = !closed;
            Offline.BackOnline(phone);
            // The log summary reports the failure, and tapping the order opens its details page.
            phone.Tap("Mode: ");
            phone.WaitFor("Synchronisation is finished with failures!");
            phone.Tap(Offline.Wo);
            phone.WaitFor("(SyncLogDetails)");
            Assert.Contains("Milestones", phone.Screen);
            Assert.Contains(closed ? "Milestone Commissioning is not editable." : Refused, phone.Screen);
            return phone;
        }

        [Fact]
        public async Task TheLogShowsPendingWorkAndOpensAFailedOrdersDetailsEachTime()
        {
            await using var server = await ApiServerHost.StartAsync();
            // The order is saved with nothing queued yet, so the log must be empty.
            using var phone = Offline.Saved(server.Url);
            phone.Tap("Mode: ");
            Assert.Contains("No Synchronization Logs found", phone.WaitFor("(SyncLogPage)"));
            phone.Do("back");
            phone.Do("network off");
            // A future Commissioning date and a contingency deletion are both queued, and the
            // details below show both failing.
            Offline.SaveMilestoneDate(phone, "Commissioning", Future);
            phone.Tap("Contingencies");
            phone.WaitFor("(ContingencyPage)");
            phone.Do("tap " + phone.In("Extra cable run", "image \"delete.png\""));
            phone.Answer("Yes");
            // Yes confirms the deletion, and OK dismisses its result.
            phone.Answer("OK");
            phone.Do("back");
            phone.Tap("Mode: ");
            phone.WaitFor("(SyncLogPage)");
            // A waiting row shows the order, the section and the waiting status.
            Assert.Matches(Offline.Wo + " \\| Milestones \\| .*Waiting for Connection", phone.Screen);
            phone.Tap(Offline.Wo);
            // While the work still waits, tapping the order does not open details.
            Assert.Contains("(SyncLogPage)", phone.Screen);
            phone.Do("back");
            Offline.BackOnline(phone);
            phone.Tap("Mode: ");
            phone.WaitFor("Synchronisation is finished with failures!");
            // The start date is shown as month/day/year without leading zeros, unlike the dates
            // typed in.
            Assert.Contains("Start Date | " + DateTime.Today.ToString("M/d/yyyy"), phone.Screen);
            // The loop runs twice to check that the details open again after returning to the log.
            for (var time = 0; time < 2; time++)
            {
                phone.Tap(Offline.Wo);
                Assert.Contains("Milestones | " + Refused, phone.WaitFor("(SyncLogDetails)"));
                Assert.Contains("DeleteContingency | error", phone.Screen);
                phone.Do("back");
                phone.WaitFor("(SyncLogPage)");
            }
        }

        [Fact]
        public async Task RetrySendsTheFailedActionAgain()
        {
            await using var server = await ApiServerHost.StartAsync();
            // In the closed case the change fails because the milestone is closed, not because of
            // its date.
            using var phone = FailedSync(server, closed: true);
            // The failed change stays queued so that Retry can send it.
            Assert.Equal(1, phone.Rows("MilestonesOfflineTable"));
            // Reopening the milestone on the server lets the same change succeed.
            server.State.Milestones.First(m => m.Id == 9003).Enabled = true;
            phone.Tap("button \"Retry\"");
            // The predicate ignores the screen and checks server state each time a new screen
            // arrives, throwing a timeout if none makes it true.
            phone.WaitFor(s => server.State.Milestones.First(m => m.Id == 9003).Actual == "01/04/2024");
            Assert.Equal("Done", server.State.Milestones.First(m => m.Id == 9003).Status);
            Assert.Equal(0, phone.Rows("MilestonesOfflineTable"));
        }

        [Fact]
        public async Task CancelDropsTheQueuedChangeAndItsLog()
        {
            await using var server = await ApiServerHost.StartAsync();
            // This is the future-date failure, which the server would refuse again.
            using var phone = FailedSync(server);
            // Cancel removes the queued row and both log tables, and undoes the local edit.
            phone.Tap("button \"Cancel Action\"");
            phone.WaitFor("No Synchronization Logs found");
            Assert.Equal(0, phone.Rows("MilestonesOfflineTable"));
            Assert.Equal(0, phone.Rows("WOSyncLogDetails"));
            Assert.Equal(0, phone.Rows("WOSyncLog"));
            // The local milestone's actual date is back to null or empty, and the server never
            // received one.
            Assert.Equal(1, phone.Rows("MilestoneModel", "Subco_SR_WO_Milestone_Id = 9003 and (Actual_Date is null or Actual_Date = '')"));
            Assert.Equal("", server.State.Milestones.First(m => m.Id == 9003).Actual);
            phone.Do("back");
            // Back on the log page, the list is empty as well.
            Assert.Contains("No Synchronization Logs found", phone.WaitFor("(SyncLogPage)"));
        }
    }

    /// <summary>Jobs 54-56: push registration, a push message, and the remote wipe.</summary>
    public class PushTests
    {
        [Fact]
        public async Task SigningInRegistersThePhonesPushToken()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.Url);
            // Registration may lag behind the sign-in, so the loop polls up to 40 times at 250 ms,
            // about 10 seconds.
            for (var wait = 0; wait < 40 && !server.State.PushTokens.Any(t => t.LoginId == 100 && !string.IsNullOrEmpty(t.Token)); wait++)
                await Task.Delay(250);
            // The assert runs even when the loop ran out, so a missing token fails here instead of
            // waiting longer.
            Assert.Contains(server.State.PushTokens, t => t.LoginId == 100 && t.Os == 1 && !string.IsNullOrEmpty(t.Token));
        }

        [Fact]
        public async Task APushMessageIsPostedAsANotification()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.Url);
            // The push arrives while the list shows, and the app stays on the list.
            phone.Do("push New work order CAI-3001-0007");
            Assert.Contains("(WorkOrderListPage)", phone.Screen);
            // The notification is tapped by its title and text; afterwards the list shows without
            // the message.
            phone.Tap("\"ATLAS\" New work order CAI-3001-0007");
            Assert.Contains("(WorkOrderListPage)", phone.Screen);
            Assert.DoesNotContain("New work order", phone.Screen);
        }

        [Fact]
        public async Task TheDropTablesMessageWipesTheDataAndClosesTheApp()
        {
            await using var server = await ApiServerHost.StartAsync();
            // The PhoneHome outlives the first phone, so the second start reads the same data.
            using var home = new PhoneHome();
            // Remember-me would let the next start skip the login, which the wipe must undo.
            using (var phone = Phone.SignedIn(server.Url, home: home, rememberMe: true))
            {
                phone.Do("push DropTables");
                // After the wipe the app ends itself and posts a notification about it.
                Assert.StartsWith("(app killed)", phone.Screen);
                Assert.Matches("notification \\d+: \"ATLAS\" ATLAS Data Removed", phone.Screen);
                // sqlite_master lists every table; leaving out SQLite's internal ones, none may
                // remain.
                Assert.Equal(0, phone.Rows("sqlite_master", "type = 'table' and name not like 'sqlite%'"));
            }
            // Started again on the same home, the app asks for a login.
            using var again = new Phone(server.Url, home);
            Assert.Contains("(LoginPage)", again.Screen);
        }
    }
}
