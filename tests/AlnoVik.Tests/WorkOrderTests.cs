/*
 * Tests the work-order list and each order's home page by driving a signed-in Phone against an API
 * server started fresh per test, reading references and labels off phone.Screen. The static
 * WorkOrders helpers pull the reference numbers out of a screen in their order, read an order from
 * the server's State, and open an order's home page. Several tests turn the network off to check
 * that the phone falls back to the orders it keeps locally, which come back in a different order.
 * Tests that read or change server State take its lock first.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AlnoVik.ApiServer;
using AlnoVik.MvvM.Models;
using SQLite;
using Xunit;

namespace AlnoVik.Tests
{
    /// <summary>
    /// Helpers shared by both test classes; none of them keep any state.
    /// </summary>
    static class WorkOrders
    {
        /// <summary>The work-order references on the screen, in their order.</summary>
        public static string[] Refs(string screen) => Regex.Matches(screen, @"CAI-3001-000\d").Select(m => m.Value.Substring(9)).ToArray();

        /// <summary>
        /// Takes the State lock for the lookup, as the other readers and writers of State in these
        /// tests do.
        /// </summary>
        public static AlnoVik.ApiServer.WorkOrder Stored(ApiServerHost server, int id)
        {
            lock (server.State)
                return server.State.WorkOrders.Find(w => w.Id == id);
        }

        /// <summary>A signed-in phone on the home page of one of tech1's work orders.</summary>
        public static Phone Home(ApiServerHost server, string wo)
        {
            // Waits until the reference is on the screen before tapping it, and returns only once
            // the (WOHome) marker is shown.
            var phone = Phone.SignedIn(server.Url);
            phone.WaitFor(wo);
            phone.Tap(wo);
            phone.WaitFor("(WOHome)");
            return phone;
        }
    }

    /// <summary>The work-order list, its search and sort, accept and reject, and the to-do list (jobs 14-19).</summary>
    public class WorkOrderListTests
    {
        [Fact]
        public async Task TheListShowsTheTechniciansOrdersAndKeepsThemForOfflineUse()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.Url);
            phone.WaitFor("CAI-3001-0006");
            // Online, the six orders appear in reference order, and their PWO_Id values 44600 to
            // 44605 are also stored on the phone.
            Assert.Equal(new[] { "0001", "0002", "0003", "0004", "0005", "0006" }, WorkOrders.Refs(phone.Screen));
            Assert.Contains("Online Mode: Connected\n", phone.Screen);
            Assert.Contains("CAI-3001-0002 | LTE Rollout Cairo | Sample Customer A | Assigned | 10/03/2024 | [", phone.Screen);
            // Only one row carries the accept button; the row text above shows 0002 as Assigned.
            Assert.Single(Regex.Matches(phone.Screen, "accept.png"));
            Assert.Equal(new[] { 44600, 44601, 44602, 44603, 44604, 44605 }, phone.Local<WorkOrderModel>().Select(w => w.PWO_Id).OrderBy(i => i));

            // With the network off, the refresh shows the locally kept orders starting from 0005,
            // the same order that the Assigned Date - DESC sort gives below.
            phone.Do("network off");
            phone.Do("refresh " + phone.Number("list"));
            Assert.Equal(new[] { "0005", "0002", "0004", "0003", "0001", "0006" }, WorkOrders.Refs(phone.Screen));
        }

        [Fact]
        public async Task TheSearchShowsTheOrdersOfTheFirstFieldThatMatches()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.Url);
            phone.WaitFor("CAI-3001-0006");
            // Type returns the screen. A reference, a status typed in upper case and a site name
            // in lower case each find their orders. A name that matches nothing leaves the list
            // empty, and an empty search brings back all six.
            Assert.Equal(new[] { "0003" }, WorkOrders.Refs(phone.Type("search", "0003")));
            Assert.Equal(new[] { "0004" }, WorkOrders.Refs(phone.Type("search", "PENDING")));
            Assert.Equal(new[] { "0002", "0005" }, WorkOrders.Refs(phone.Type("search", "cairo east")));
            Assert.Empty(WorkOrders.Refs(phone.Type("search", "lyon")));
            Assert.Equal(6, WorkOrders.Refs(phone.Type("search", "")).Length);
        }

        [Fact]
        public async Task TheSortSheetOrdersByStartOrAssignedDate()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.Url);
            phone.WaitFor("CAI-3001-0006");
            phone.Tap("sort.png");
            // The sheet title names the current sort, Start Date - DESC.
            Assert.Contains("sheet \"Sort By( Start Date - DESC )\"", phone.Screen);
            // Start Date - ASC gives 0006, 0001, 0003, 0004, 0002, 0005; cancelling the next sheet
            // leaves that order unchanged.
            Assert.Equal(new[] { "0006", "0001", "0003", "0004", "0002", "0005" }, WorkOrders.Refs(phone.Answer("Start Date - ASC")));
            phone.Tap("sort.png");
            Assert.Equal(new[] { "0006", "0001", "0003", "0004", "0002", "0005" }, WorkOrders.Refs(phone.Answer("Cancel")));
            phone.Tap("sort.png");
            // Assigned Date - DESC gives the same order as the offline list in the first test.
            Assert.Equal(new[] { "0005", "0002", "0004", "0003", "0001", "0006" }, WorkOrders.Refs(phone.Answer("Assigned Date - DESC")));
        }

        [Fact]
        public async Task AcceptingAnOrderTellsTheServer()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.Url);
            phone.WaitFor("accept.png");
            // The tap first shows a confirmation. The server is called only after OK, and
            // afterwards both the row and the server's record read AcceptedByTech.
            Assert.Contains("Are you sure you want to accept this Work Order?", phone.Tap("accept.png"));
            phone.Answer("OK");
            phone.WaitFor("Work Order accepted successfully");
            Assert.Contains("CAI-3001-0002 | LTE Rollout Cairo | Sample Customer A | AcceptedByTech", phone.Screen);
            Assert.DoesNotContain("accept.png", phone.Screen);
            Assert.Equal("AcceptedByTech", WorkOrders.Stored(server, 44601).Status);
        }

        [Fact]
        public async Task AnAcceptThatCannotReachTheServerSaysSo()
        {
            // The server is stopped before OK is answered, so the accept ends in the ATLAS Message
            // alert and no status change.
            using (var phone = await Phone.SignedInThenServerStopped("accept.png"))
            {
                phone.Tap("accept.png");
                phone.Answer("OK");
                phone.WaitFor("alert \"ATLAS Message\": The connection to the Atlas Server is failed");
            }
        }

        [Fact]
        public async Task RejectingAnOrderSendsTheCommentUnlessThePromptIsCancelled()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.Url);
            phone.WaitFor("reject.png");
            phone.Tap("reject.png");
            // OK on the confirmation opens the Rejection Comment prompt. Cancelling that prompt
            // sends nothing, so the server's status stays Assigned.
            Assert.Contains("prompt \"Rejection Comment\"", phone.Answer("OK"));
            phone.Answer("Cancel");
            Assert.Equal("Assigned", WorkOrders.Stored(server, 44601).Status);

            phone.Tap("reject.png");
            phone.Answer("OK");
            // The comment contains & and =; the server stores it exactly as typed, so these
            // characters reach it unaltered.
            phone.Answer("No crane & crew=2 short");
            phone.WaitFor("Work Order rejected successfully");
            Assert.Contains("CAI-3001-0002 | LTE Rollout Cairo | Sample Customer A | RejectedByTech", phone.Screen);
            Assert.Equal("RejectedByTech", WorkOrders.Stored(server, 44601).Status);
            Assert.Equal("No crane & crew=2 short", WorkOrders.Stored(server, 44601).Comment);
        }

        [Fact]
        public async Task AToDoRowOpensItsOrdersAndAnEmptyOneNothing()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.Url);
            phone.Do("menu");
            phone.Tap("To Do List");
            phone.WaitFor("Ad-hoc Document(s) received");
            // One order is waiting for acceptance and none were rejected by quality, so tapping
            // the empty row keeps the to-do page.
            Assert.Contains("Waiting For Acceptance | 1", phone.Screen);
            Assert.Contains("Work Order Rejected by Quality | 0", phone.Screen);
            Assert.Contains("(ToDoListPage)", phone.Tap("Work Order Rejected by Quality"));

            // Done twice to check that coming back from the filtered list and opening it again
            // still shows only 0002.
            for (var time = 0; time < 2; time++)
            {
                phone.Tap("Waiting For Acceptance");
                phone.WaitFor("(WorkOrderListPage)");
                Assert.Equal(new[] { "0002" }, WorkOrders.Refs(phone.WaitFor("CAI-3001-0002")));
                Assert.Contains("(ToDoListPage)", phone.Do("back"));
            }
            // Offline, the menu's Work Order(s) entry lists all six kept orders again instead of
            // the to-do row's filter.
            phone.Do("network off");
            phone.Do("menu");
            Assert.Equal(new[] { "0005", "0002", "0004", "0003", "0001", "0006" }, WorkOrders.Refs(phone.Tap("Work Order(s)")));
        }

        [Fact]
        public async Task AnOrderNoLongerAssignedLeavesThePhone()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.Url);
            phone.WaitFor("accept.png");
            // With every technician removed from 44601 on the server, the accept fails with
            // Technician Not Assigned. The phone then drops that order and keeps 5 of its 6.
            lock (server.State)
                server.State.WorkOrders.Find(w => w.Id == 44601).Techs.Clear();
            phone.Tap("accept.png");
            phone.Answer("OK");
            phone.WaitFor("Technician Not Assigned");
            Assert.Equal("Assigned", WorkOrders.Stored(server, 44601).Status);
            Assert.DoesNotContain(44601, phone.Local<WorkOrderModel>().Select(w => w.PWO_Id));
            Assert.Equal(5, phone.Local<WorkOrderModel>().Count);
        }
    }

    /// <summary>A work order's home, its details, sites with the map, and items (jobs 20-24).</summary>
    public class WorkOrderHomeTests
    {
        [Fact]
        public async Task TheHomeListsTheSectionsAndEachRowOpensItsPage()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = WorkOrders.Home(server, "CAI-3001-0001");
            Assert.Contains("# CAI-3001-0001 (WOHome)", phone.Screen);
            // The header shows the order's A site and its status.
            Assert.Contains("Cairo North\nAccepted\n", phone.Screen);
            // Section rows are matched from the closing bracket of their "[n] Name" label, so the
            // same words elsewhere on the screen are not counted.
            foreach (var section in new[] { "] Work Order", "] Site Info", "] Milestones", "] Document", "] Contingencies", "] Activities", "] Item" })
                Assert.Contains(section, phone.Screen);
            // Need Help? opens a help text; back returns to the home page before the next row is
            // tapped.
            Assert.Contains("information about the WO's site and status", phone.Tap("Need Help?"));
            phone.Do("back");
            Assert.Contains("(WOSiteInfoPage)", phone.Tap("] Site Info"));
            phone.Do("back");
            Assert.Contains("(WODetailPage)", phone.Tap("] Work Order"));
        }

        [Fact]
        public async Task TheDetailsShowTheOrdersFields()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = WorkOrders.Home(server, "CAI-3001-0001");
            phone.Tap("] Work Order");
            // WaitFor returns the screen once Receipt Date appears, which means the details have
            // loaded; dates are day/month/year, as in 30/04/2024.
            var screen = phone.WaitFor("Receipt Date");
            Assert.Contains("# CAI-3001-0001 (WODetailPage)", screen);
            Assert.Contains("Work Order Reference\nCAI-3001-0001\nProject\nLTE Rollout Cairo\nCustomer\nSample Customer A\nStatus\nOn Going\n", screen);
            Assert.Contains("A Site\nCairo North\nB Site\nCairo East\nStart Date\n05/03/2024\nEnd Date\n30/04/2024\n", screen);
            Assert.Contains("This page lists the WO's basic information.", phone.Tap("Need Help?"));
        }

        [Fact]
        public async Task TheSitePageShowsSiteAAndSiteBAndKeepsThem()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = WorkOrders.Home(server, "CAI-3001-0001");
            phone.Tap("] Site Info");
            var screen = phone.WaitFor("Show on Map");
            // The tab row marks the selected tab with *; A Site is selected first.
            Assert.Contains("tabs: [4] \"A Site\"* [5] \"B Site\"", screen);
            Assert.Contains("Cairo North\nSite ID Code\nCN-001\nAddress\n12 Nile St", screen);
            phone.Tap("\"B Site\"");
            Assert.Contains("Cairo East\nSite ID Code\nCE-002", phone.WaitFor("CE-002"));
            phone.Tap("\"A Site\"");
            phone.WaitFor("CN-001");
            // Both sites, 112364 and 112365, are kept on the phone once their tabs have been
            // viewed.
            var sites = phone.Local<SiteInfoModel>();
            Assert.Equal(new int?[] { 112364, 112365 }, sites.Select(s => s.Site_ID).OrderBy(i => i));
        }

        [Fact]
        public async Task ShowOnMapOpensTheSitesPosition()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = WorkOrders.Home(server, "CAI-3001-0001");
            phone.Tap("] Site Info");
            phone.WaitFor("Show on Map");
            // Show on Map opens a geo: view at the A site's coordinates, and back returns to the
            // site page showing CN-001.
            Assert.Contains("# view geo:30.0626,31.2497?q=30.0626,31.2497", phone.Tap("Show on Map"));
            Assert.Contains("CN-001", phone.Do("back"));
        }

        [Fact]
        public async Task TheItemsListOpensAnItemsPageAndSaysWhenThereAreNone()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = WorkOrders.Home(server, "CAI-3001-0001");
            phone.Tap("] Item");
            var screen = phone.WaitFor("Feeder cable");
            // Item rows read part number | name | QTY | quantity.
            Assert.Contains("4600004644-00420 | Antenna kit | QTY | 2", screen);
            screen = phone.Tap("Feeder cable");
            Assert.Contains("(ItemInfoPage)", screen);
            // After QTY 4 come 35.5 and 142, and 142 is 4 × 35.5.
            Assert.Contains("Site\nCairo East\nPart #\n4600004644-00421\nField Force\nFeeder cable 50 m\nQTY\n4\n35.5\n142\nSupplier Note\nDeliver to site B\nAdditional Service\nYes", screen);
            // Three backs leave the item page, the item list and the home page and return to the
            // work-order list, where 0002 has no items.
            phone.Do("back");
            phone.Do("back");
            phone.Do("back");
            phone.Tap("CAI-3001-0002");
            phone.WaitFor("(WOHome)");
            phone.Tap("] Item");
            Assert.Contains("No Items", phone.WaitFor("No Items"));
        }

        [Fact]
        public async Task AnOrderKeptOfflineOpensOnlyTheSectionsItHoldsAndAnOnlineOneNeedsTheNetwork()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = WorkOrders.Home(server, "CAI-3001-0004");
            // Turning the switch off asks two questions, answered Yes and then No, before the
            // order is saved for offline use.
            phone.Tap("switch off");
            phone.Answer("Yes");
            phone.Answer("No");
            phone.WaitFor("Saved Successfully to Offline");
            phone.Answer("OK");
            // Once 0004 is offline, the Item section asks for the order to be saved first, while
            // Site Info still opens from the kept data.
            Assert.Contains("Please save Work Order before go to offline mode.", phone.Tap("] Item"));
            phone.Answer("OK");
            phone.Tap("] Site Info");
            Assert.Contains("Cairo North\nSite ID Code\nCN-001", phone.WaitFor("CN-001"));
            phone.Do("back");
            phone.Do("back");

            // 0003 was not switched off, so with the network down its Item section reports that
            // there is no connection.
            phone.Tap("CAI-3001-0003");
            phone.WaitFor("(WOHome)");
            phone.Do("network off");
            Assert.Contains("No Internet Connection available", phone.Tap("] Item"));
        }
    }
}
