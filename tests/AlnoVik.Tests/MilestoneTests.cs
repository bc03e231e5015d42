/*
 * Checks the milestone screen of a work order through the simulated phone against a fresh server
 * per test. `Rows` finds one control of one row in the screen text, whose controls carry "[n] "
 * markers, and passes its number to `Do` commands such as "tap n", "type n text" and "pick n
 * index". The tests then compare the screen with the milestones held in `server.State`.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AlnoVik.ApiServer;
using Xunit;

namespace AlnoVik.Tests
{
    /// <summary>Finding one part of one list row on the phone's screen.</summary>
    static class Rows
    {
        /// <summary>The number of the element nearest before <paramref name="part"/> on the first line holding <paramref name="row"/>.</summary>
        public static int In(this Phone phone, string row, string part)
        {
            // Uses the first line containing `row`; `First` throws if there is none.
            var line = phone.Screen.Split('\n').First(l => l.Contains(row));
            // Looks for `part` only after the row's text, so a control of the same kind earlier on
            // the line is skipped.
            var at = line.IndexOf(part, line.IndexOf(row));
            // Takes the last marker before `part`. On a line "[4] Installation [5] date … [6]
            // entry …", `In(row: "Installation", part: "entry")` returns 6. If `part` is missing,
            // `IndexOf` gives -1, no marker qualifies and `Last` throws.
            return int.Parse(Regex.Matches(line, @"\[(\d+)\] ").Last(m => m.Index < at).Groups[1].Value);
        }

        /// <summary>The first line holding <paramref name="row"/>, without the element numbers.</summary>
        public static string Line(this Phone phone, string row) => Regex.Replace(phone.Screen.Split('\n').First(l => l.Contains(row)), @"\[\d+\] ", "");

        /// <summary>Signs in, opens a work order and one of its sections.</summary>
        public static Phone Open(string url, string wo, string section, string loaded)
        {
            var phone = Phone.SignedIn(url);
            phone.Tap(wo);
            phone.WaitFor("(WOHome)");
            phone.Tap(section);
            phone.WaitFor(loaded);
            return phone;
        }
    }

    /// <summary>The milestones of a work order (jobs 25-30), through the phone's screen.</summary>
    public class MilestoneTests
    {
        const string Alert = "alert \"ATLAS Message\": ";

        /// <summary>
        /// Waiting for "Site Survey" makes sure the milestone list has loaded before the first
        /// lookup.
        /// </summary>
        static Phone Milestones(string url, string wo = "CAI-3001-0001") => Rows.Open(url, wo, "Milestones", "Site Survey");

        [Fact]
        public async Task TheMilestonesShowTheirDatesStatusesAndActions()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Milestones(server.Url);
            Assert.Contains("CAI-3001-0001 - Milestones (WorkOrderMilestonesPage)", phone.Screen);
            // The actual-date control shows day/month (11/03/2024), while the planned date is
            // shown as 3/10/2024. The status picker offers N/A, Pending and Done at indexes 0, 1
            // and 2.
            Assert.Contains("date 11/03/2024 | 3/10/2024 | picker \"-\": Done {N/A | Pending | Done}", phone.Line("Site Survey"));
            Assert.Contains("Remove | 3/20/2024 | picker \"-\": Pending", phone.Line("Installation"));
            Assert.Contains("picker \"-\": N/A", phone.Line("Commissioning"));
            // Only one row, Installation in the later tests, can be acknowledged.
            Assert.Single(Regex.Matches(phone.Screen, "acknowledge.png"));
            Assert.DoesNotContain("Remove", phone.Line("Site Survey") + phone.Line("Handover"));
            // Every editable control on the Handover row is disabled.
            Assert.Matches("date .* \\(disabled\\).*picker .* \\(disabled\\).*entry .* \\(disabled\\)", phone.Line("Handover"));
            foreach (var button in new[] { "Save All", "Acknowledge All", "Submit" })
                Assert.Contains("button \"" + button + "\"", phone.Screen);
        }

        [Fact]
        public async Task CopiedDatesCommentsAndStatusesAreSavedAll()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Milestones(server.Url);
            // Tapping the planned date 3/20/2024 copies it into the actual date as 20/03/2024.
            phone.Do("tap " + phone.In("Installation", "3/20/2024"));
            Assert.Contains("date 20/03/2024", phone.Line("Installation"));
            phone.Do("type " + phone.In("Installation", "entry") + " ladder & rope = needed");
            // Index 1 sets Commissioning to Pending.
            phone.Do("pick " + phone.In("Commissioning", "picker") + " 1");
            phone.Tap("Save All");
            phone.WaitFor(Alert + "Milestone/Task Saved Successfully. {OK}");
            var installation = server.State.Milestones.Single(m => m.Id == 9002);
            // Installation is stored as Done with the copied date and comment, although only its
            // date and comment were edited.
            Assert.Equal(("20/03/2024", "Done", "ladder & rope = needed"), (installation.Actual, installation.Status, installation.Comment));
            Assert.Equal("Pending", server.State.Milestones.Single(m => m.Id == 9003).Status);
            phone.Answer("OK");
            // Waits for a screen without the alert that shows Done, meaning the list has been
            // refreshed after the save.
            Assert.Contains("picker \"-\": Done", phone.WaitFor(s => s.Contains("picker \"-\": Done") && !s.Contains("alert")));
        }

        [Fact]
        public async Task TheStatusRulesGuardTheActualDate()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Milestones(server.Url);
            // Index 2 is Done. Without an actual date the choice is refused and the picker goes
            // back to N/A.
            phone.Do("pick " + phone.In("Commissioning", "picker") + " 2");
            phone.WaitFor(Alert + "Please check the Actual Dates");
            phone.Answer("OK");
            Assert.Contains("picker \"-\": N/A", phone.Line("Commissioning"));
            phone.Tap("Save All");
            // Since the refused change left nothing to save, Save All reports no change.
            phone.WaitFor(Alert + "Not changed");
            phone.Answer("OK");
            phone.Do("type " + phone.In("Installation", "date") + " 18/03/2024");
            phone.Do("pick " + phone.In("Installation", "picker") + " 2");
            // Removing the date of a Done milestone is refused and the typed date stays on screen.
            phone.Do("tap " + phone.In("Installation", "Remove"));
            phone.WaitFor(Alert + "Actual Date Required");
            phone.Answer("OK");
            Assert.Contains("date 18/03/2024", phone.Line("Installation"));
            // Nothing was saved, so the server's actual date for Installation is still empty.
            Assert.Equal("", server.State.Milestones.Single(m => m.Id == 9002).Actual);
        }

        [Fact]
        public async Task OneMilestoneIsAcknowledged()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Milestones(server.Url);
            phone.Do("tap " + phone.In("Installation", "acknowledge.png"));
            phone.WaitFor(Alert + "Acknowledged {OK}");
            var installation = server.State.Milestones.Single(m => m.Id == 9002);
            // Acknowledging clears `CanAck` and records user 100, and the icon then disappears
            // from the screen.
            Assert.Equal((false, 100), (installation.CanAck, installation.AckBy));
            phone.Answer("OK");
            Assert.DoesNotContain("acknowledge.png", phone.Screen);
        }

        [Fact]
        public async Task AllMilestonesAreAcknowledged()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Milestones(server.Url);
            phone.Tap("Acknowledge All");
            phone.WaitFor(Alert + "Milestone Acknowledged Successfully");
            // Every milestone of work order 44600 loses `CanAck`, not just Installation.
            Assert.All(server.State.Milestones.Where(m => m.PwoId == 44600), m => Assert.False(m.CanAck));
            Assert.Equal(100, server.State.Milestones.Single(m => m.Id == 9002).AckBy);
        }

        [Fact]
        public async Task AllMilestonesAreSubmitted()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Milestones(server.Url);
            phone.Tap("button \"Submit\"");
            phone.WaitFor(Alert + "Milestone Submitted Successfully");
            var validation = server.State.Milestones.Where(m => m.PwoId == 44600).ToDictionary(m => m.Id, m => m.Validation);
            // After submitting, 9002 and 9003 wait for validation while 9001 and 9004 are
            // Validated.
            Assert.Equal(new[] { "Validated", "WaitingValidation", "WaitingValidation", "Validated" }, new[] { 9001, 9002, 9003, 9004 }.Select(i => validation[i]));
        }

        [Fact]
        public async Task AMilestonesHoldHistoryAndAReasonsDescription()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Milestones(server.Url);
            phone.Do("tap " + phone.In("Installation", "PlusIconSquare.png"));
            phone.WaitFor("CUSTOMER");
            Assert.Contains("Installation - Hold Reasons (MilestoneHoldPage)", phone.Screen);
            // The hold history row lists the reason code, the time of the change, and the old and
            // new planned dates.
            Assert.Contains("Change Planned Date | Reason Code | CUSTOMER | Change Date | 3/15/2024 | 14:00:00 | OLD Value | 18/03/2024 | New Value | 20/03/2024", phone.Screen);
            phone.Tap("CUSTOMER");
            phone.WaitFor("(MilestoneHoldInfo)");
            Assert.Contains("CUSTOMER - Reason Information", phone.Screen);
            Assert.Contains("Customer request", phone.Screen);
        }

        [Fact]
        public async Task AnOrderNotYetAcceptedCannotBeSavedNorAcknowledged()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Milestones(server.Url, "CAI-3001-0002");
            // An order that is not accepted has no Save All button, and its Acknowledge All is
            // refused.
            Assert.DoesNotContain("Save All", phone.Screen);
            phone.Tap("Acknowledge All");
            phone.WaitFor(Alert + "You need to accept the work order");
            phone.Answer("OK");
            phone.Do("tap " + phone.In("Site Survey", "PlusIconSquare.png"));
            phone.WaitFor("No Hold Reasons exist");
            // A milestone without hold reasons shows only the "No Hold Reasons exist" message, not
            // "sample string".
            Assert.DoesNotContain("sample string", phone.Screen);
        }
    }
}
