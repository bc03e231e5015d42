/*
 * Tests the contingency list, the add form, deletion, project services and activities of work
 * order CAI-3001-0001, plus the refusal on the not-yet-accepted CAI-3001-0002. Rows.Open is given
 * the server URL, the order, the section row to open and a text to wait for. Each test then finds
 * controls by their screen text, often inside one row through phone.In. The app's alerts are
 * matched through the Alert prefix, and the records the server keeps in server.State are checked
 * directly.
 */
using System.Linq;
using System.Threading.Tasks;
using AlnoVik.ApiServer;
using Xunit;

namespace AlnoVik.Tests
{
    /// <summary>Contingencies, project services and activities (jobs 31-36), through the phone's screen.</summary>
    public class ContingencyAndActivityTests
    {
        /// <summary>
        /// Waiting on Alert plus a message matches only that alert line, not the same words shown
        /// elsewhere on the screen.
        /// </summary>
        const string Alert = "alert \"ATLAS Message\": ";
        /// <summary>
        /// The same button text opens the add form from the list and also submits the form.
        /// </summary>
        const string Add = "button \"Add Contingency\"";

        /// <summary>
        /// Defaults to the accepted order. Only the refusal test passes CAI-3001-0002.
        /// </summary>
        static Phone Contingencies(string url, string wo = "CAI-3001-0001") => Rows.Open(url, wo, "Contingencies", "(ContingencyPage)");

        static Phone Activities(string url)
        {
            // Waits for PS-44600-02 so that row exists before its own Activities button is tapped.
            // It then waits for an activity name before returning.
            var phone = Rows.Open(url, "CAI-3001-0001", "Activities", "PS-44600-02");
            phone.Do("tap " + phone.In("PS-44600-02", "button \"Activities\""));
            phone.WaitFor("Microwave link");
            return phone;
        }

        /// <summary>Opens the add form and chooses the failing service and activity, the failure type and the requested service.</summary>
        static void FillAddForm(Phone phone)
        {
            phone.Tap(Add);
            phone.WaitFor("Transmission");
            // Each wait keeps the next step from running before its data is on screen:
            // Transmission must appear before the picker is used, and Link alignment shows the
            // chosen service's activities have loaded.
            phone.Do("pick " + phone.In("picker \"Service Reference\"", "picker") + " 1");
            phone.WaitFor("Link alignment");
            phone.Do("pick " + phone.In("picker \"Activity\"", "picker") + " 1");
            // The date field is found after the text "] date ". The typed "10/03/2024" is later
            // stored unchanged as FailureDate.
            phone.Do("type " + phone.In("] date ", "date") + " 10/03/2024");
            phone.Tap("Select Failure Type.");
            phone.WaitFor("Material missing");
            phone.Tap("Material missing");
            // A failure type is applied only after Yes is answered, and the picker then shows its
            // name.
            phone.Answer("Yes");
            phone.WaitFor("picker \"Material missing\"");
        }

        [Fact]
        public async Task AWorkOrdersContingenciesAreListed()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Contingencies(server.Url);
            phone.WaitFor("PS-44600-02");
            Assert.Contains("CAI-3001-0001 - Contingency Service(s)", phone.Screen);
            Assert.Contains("PS-44600-01 | Failing Service Name: | Installation | Failure Type | Site access denied | Failure Date: | 3/12/2024 | Requested Service | Crane rental (per day) | QTY | 1 | Comments to the customer | Crane needed", phone.Line("PS-44600-01"));
            // A row in status Created ends with the delete image, and only that row can then be
            // deleted.
            Assert.EndsWith("Status | Created | image \"delete.png\"", phone.Line("PS-44600-01").TrimEnd());
            Assert.Contains("Status | Requested", phone.Line("PS-44600-02"));
        }

        [Fact]
        public async Task AContingencyIsAddedWithItsFailureTypeAndRequestedService()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Contingencies(server.Url);
            FillAddForm(phone);
            phone.Tap("Select Service");
            phone.WaitFor("(ServiceSelectContingency)");
            // Typing "night" filters the list, so Crane rental must disappear.
            phone.Type("Select Service", "night");
            Assert.DoesNotContain("Crane rental", phone.Screen);
            phone.Tap("Night work");
            phone.WaitFor(Alert + "Do you want to request the service NGT-03? {Yes | No}");
            phone.Answer("Yes");
            phone.WaitFor("picker \"Night work\"");
            phone.Type("QTY", "2");
            phone.Type("Comments to the customer", "night shift");
            phone.Tap(Add);
            phone.WaitFor(Alert + "Contingency added successfully");
            var added = server.State.Contingencies.Single(c => c.SubcoComment == "night shift");
            // A single tuple checks the ids recorded for the order, service, slip, failure type
            // and catalog item, along with quantity 2, the typed date and status Created.
            Assert.Equal((44600, 502, 6004, "FT-02", 23, 2, "10/03/2024", "Created"),
                (added.PwoId, added.ServiceId, added.SlipId, added.FailureTypeId, added.CatalogId, added.Qty, added.FailureDate, added.Status));
            phone.Answer("OK");
            phone.WaitFor("Night work");
            Assert.Contains("(ContingencyPage)", phone.Screen);
        }

        [Fact]
        public async Task TheAddFormRefusesMissingFieldsAndBadQuantities()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Contingencies(server.Url);
            FillAddForm(phone);
            // Submitting without a requested service is refused with "Contingency Validation
            // pending".
            phone.Tap(Add);
            phone.WaitFor(Alert + "Contingency Validation pending");
            phone.Answer("OK");
            phone.Tap("Select Service");
            phone.WaitFor("Crane rental");
            phone.Tap("Crane rental");
            // Answering No keeps the selection page open and chooses nothing, so the same row can
            // be tapped again.
            phone.Answer("No");
            Assert.Contains("(ServiceSelectContingency)", phone.Screen);
            phone.Tap("Crane rental");
            phone.Answer("Yes");
            phone.WaitFor("picker \"Crane rental (per day)\"");
            // "abc" and "0" each get their own alert, answered before the next value is typed.
            foreach (var (quantity, message) in new[] { ("abc", "The quantity must contain integer characters only."), ("0", "Quantity not exceed") })
            {
                phone.Type("QTY", quantity);
                phone.Tap(Add);
                phone.WaitFor(Alert + message);
                phone.Answer("OK");
            }
            Assert.Contains("(AddWOContingency)", phone.Screen);
            // Five is the count the test started with, so no refused submission added a record.
            Assert.Equal(5, server.State.Contingencies.Count);
        }

        [Fact]
        public async Task ACreatedContingencyIsDeleted()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Contingencies(server.Url);
            phone.WaitFor("PS-44600-01");
            // phone.In limits the tap to the delete image in the PS-44600-01 row, the record with
            // Id 4001.
            phone.Do("tap " + phone.In("PS-44600-01", "delete.png"));
            phone.Answer("Yes");
            phone.WaitFor(Alert + "Contingency Delete successfully");
            Assert.DoesNotContain(server.State.Contingencies, c => c.Id == 4001);
            phone.Answer("OK");
            // The list refreshes after the alert, so the test waits until the row is gone.
            Assert.DoesNotContain("PS-44600-01", phone.WaitFor(s => !s.Contains("PS-44600-01")));
        }

        [Fact]
        public async Task ARequestedContingencyStaysAndADeclinedDeleteDoesNothing()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Contingencies(server.Url);
            phone.WaitFor("PS-44600-01");
            phone.Do("tap " + phone.In("PS-44600-01", "delete.png"));
            // Declining leaves record 4001. Deleting the Requested record 4002 is refused, and
            // both records stay on the server.
            phone.Answer("No");
            phone.Do("tap " + phone.In("PS-44600-02", "delete.png"));
            phone.Answer("Yes");
            phone.WaitFor(Alert + "The contingency could not be deleted.");
            Assert.Contains(server.State.Contingencies, c => c.Id == 4001);
            Assert.Contains(server.State.Contingencies, c => c.Id == 4002);
        }

        [Fact]
        public async Task AnOrderNotYetAcceptedTakesNoContingency()
        {
            await using var server = await ApiServerHost.StartAsync();
            // This order is not accepted, so the list is empty and Add only shows an alert,
            // leaving the page as it was.
            using var phone = Contingencies(server.Url, "CAI-3001-0002");
            phone.WaitFor("No Data Exists");
            phone.Tap(Add);
            phone.WaitFor(Alert + "You need to accept the work order");
            Assert.Contains("(ContingencyPage)", phone.Screen);
        }

        [Fact]
        public async Task AWorkOrdersProjectServicesAreListed()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Rows.Open(server.Url, "CAI-3001-0001", "Activities", "PS-44600-02");
            Assert.Contains("CAI-3001-0001 - Service(s) (WOProjectServicesPage)", phone.Screen);
            Assert.Contains("PS-44600-01 | Installation | Cairo North | button \"Activities\"", phone.Line("PS-44600-01"));
            Assert.Contains("PS-44600-02 | Transmission | Cairo East | button \"Activities\"", phone.Line("PS-44600-02"));
        }

        [Fact]
        public async Task AServicesActivitiesShowTheirStateHelpAndAddAContingency()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Activities(server.Url);
            Assert.Contains("CAI-3001-0001 - Activities (WOServiceActivitiesPage)", phone.Screen);
            Assert.Contains("Transmission", phone.Screen);
            // The cancelled activity shows the acknowledge image, while the active one shows Add.
            Assert.Contains("Microwave link | Microwave link | Cancelled | image \"acknowledge.png\" | 3/6/2024", phone.Line("Microwave link"));
            Assert.Contains("Link alignment | Link alignment | Active | image \"Add\" | 3/6/2024", phone.Line("Link alignment"));
            phone.Tap("Need Help?");
            phone.WaitFor("all activities of a service");
            phone.Do("back");
            phone.WaitFor("Link alignment");
            // Add on an activity opens the form with PS-44600-02 already chosen, so no service
            // picker is shown.
            phone.Do("tap " + phone.In("Link alignment", "image \"Add\""));
            phone.WaitFor("(AddWOContingency)");
            phone.WaitFor("Link alignment");
            Assert.Contains("PS-44600-02", phone.Screen);
            Assert.DoesNotContain("picker \"Service Reference\"", phone.Screen);
        }

        [Fact]
        public async Task ACancelledActivityIsAcknowledged()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Activities(server.Url);
            phone.Do("tap " + phone.In("Microwave link", "acknowledge.png"));
            phone.WaitFor(Alert + "Activity Microwave link is acknowledged");
            var activity = server.State.Activities.Single(a => a.Id == 8003);
            // Acknowledging sets Ack to 1 and AckBy to the signed-in user's LoginId of 100.
            Assert.Equal((1, 100), (activity.Ack, activity.AckBy));
            phone.Answer("OK");
            // Once acknowledged, the activity no longer offers the acknowledge image.
            Assert.DoesNotContain("acknowledge.png", phone.Screen);
        }
    }
}
