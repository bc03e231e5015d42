/*
 * Drives the document screens of one work order through a simulated phone against a fresh
 * in-process API server, and checks both the screen text and the server's stored state. The static
 * helpers walk from sign-in to the category list or the work order's own list, and open a
 * document's action sheet. Each test starts its own server with `await using`, so edits one test
 * makes to `server.State` never reach another. Tests read the screen through the strings that
 * `WaitFor`, `Tap` and `Answer` return, or through `phone.Screen`.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using AlnoVik.ApiServer;
using Xunit;

namespace AlnoVik.Tests
{
    /// <summary>The document jobs (categories, placeholders, versions, download, upload, acknowledge,
    /// submit, miscellaneous documents) on CAI-3001-0001's documents, through the phone's screen.</summary>
    public class DocumentTests
    {
        /// <summary>
        /// Prefix of the screen line that lists a document's actions; `Choose` waits for it and
        /// `Actions` cuts it off.
        /// </summary>
        const string Sheet = "sheet \"Documents Operations\"";

        /// <summary>tech1 on the document categories of a work order.</summary>
        static Phone AtCategories(string url, string wo = "CAI-3001-0001")
        {
            // Signs in as tech1 and opens `wo`; the category list is reached through the work
            // order's home page. Each wait makes sure the next tap finds its target on screen.
            var phone = Phone.SignedIn(url);
            phone.Tap(wo);
            phone.WaitFor("(WOHome)");
            phone.Tap("] Document");
            phone.WaitFor("(DocumentTypes)");
            return phone;
        }

        /// <summary>tech1 on CAI-3001-0001's own documents.</summary>
        static Phone AtWoDocuments(string url)
        {
            var phone = AtCategories(url);
            // The button label carries the category's document count, so waiting for "Work Order
            // 6" also checks that the order has six documents.
            phone.WaitFor("button \"Work Order 6\"");
            phone.Tap("Work Order 6");
            phone.WaitFor("CAI-3001-0001-D06");
            return phone;
        }

        /// <summary>Taps a document and chooses an action of its sheet.</summary>
        static string Choose(Phone phone, string document, string action)
        {
            // Returns what `Answer` returns, so callers can assert on the alert or viewer that the
            // action leads to.
            phone.Tap(document);
            phone.WaitFor(Sheet);
            return phone.Answer(action);
        }

        static string Actions(Phone phone, string document)
        {
            // Reads the action sheet without acting on it: it keeps the single line starting with
            // the sheet prefix and then cancels, so the next call starts from the document list
            // again.
            phone.Tap(document);
            // `Single` throws if no line, or more than one line, starts with the prefix, which
            // makes the test fail.
            var sheet = phone.WaitFor(Sheet).Split('\n').Single(l => l.StartsWith(Sheet));
            phone.Answer("Cancel");
            // Drops the prefix and the two characters after it, so the result starts at the brace,
            // as in "{Information | Upload | Cancel}".
            return sheet.Substring(Sheet.Length + 2);
        }

        /// <summary>
        /// Puts a file where the phone's pickers look, under `.alnovik/&lt;folder&gt;` in the
        /// phone's home. `File.WriteAllBytes` does not create directories, so `folder` must be one
        /// that already exists there, such as Download, Gallery or Camera.
        /// </summary>
        static string Media(Phone phone, string folder, string name, byte[] content)
        {
            var path = Path.Combine(phone.Home, ".alnovik", folder, name);
            File.WriteAllBytes(path, content);
            return path;
        }

        [Fact]
        public async Task EachCategoryShowsItsCountAndOpensItsDocuments()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = AtCategories(server.Url);
            phone.WaitFor("button \"Project 2\"");
            Assert.Contains("button \"Work Order 6\"", phone.Screen);
            Assert.Contains("button \"Site 2\"", phone.Screen);
            // Site documents show no "Add Document" button; the work order list does, as the next
            // test checks.
            phone.Tap("Site 2");
            phone.WaitFor("CN-001-D02");
            Assert.Contains("# Site Documents", phone.Screen);
            Assert.Contains("CN-001-D01 | Site access rules | access_rules.txt", phone.Screen);
            Assert.DoesNotContain("Add Document", phone.Screen);
            phone.Do("back");
            phone.Tap("Project 2");
            phone.WaitFor("P3001-D02");
            Assert.Contains("# Project Documents", phone.Screen);
            Assert.Contains("P3001-D01 | Project HSE plan | hse_plan.txt", phone.Screen);
        }

        [Fact]
        public async Task EachDocumentOffersTheActionsItsStateAllows()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = AtWoDocuments(server.Url);
            Assert.Contains("# WO Documents", phone.Screen);
            Assert.Contains("CAI-3001-0001-D01 | Site survey report | survey_report.txt | Report | Survey | Version | 1 | English | Created", phone.Screen);
            Assert.Contains("button \"Add Document\"", phone.Screen);
            // The offered actions follow each document's state. Only D01 can be submitted, D02 is
            // a link and offers Open Link, D04 can be acknowledged but not uploaded, and D03
            // offers neither Download nor Submit.
            Assert.Equal("{Information | Upload | Submit to the customer | Download | Cancel}", Actions(phone, "CAI-3001-0001-D01"));
            Assert.Equal("{Information | Upload | Open Link | Cancel}", Actions(phone, "CAI-3001-0001-D02"));
            Assert.Equal("{Information | Upload | Cancel}", Actions(phone, "CAI-3001-0001-D03"));
            Assert.Equal("{Information | Download | Acknowledge | Cancel}", Actions(phone, "CAI-3001-0001-D04"));
            Assert.Equal("{Information | Upload | Download | Cancel}", Actions(phone, "CAI-3001-0001-D05"));
            // After the last Cancel the phone is back on the document list with no sheet left
            // open.
            Assert.Contains("(DocumentPlaceholder)", phone.Screen);
            Assert.DoesNotContain("sheet ", phone.Screen);
        }

        [Fact]
        public async Task InformationListsTheVersionsAndEachVersionsDetails()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = AtWoDocuments(server.Url);
            // The version is submitted first so that it has a Send Date, which is then expected to
            // be today's date in M/d/yyyy form.
            Choose(phone, "CAI-3001-0001-D01", "Submit to the customer");
            phone.Answer("OK");
            Choose(phone, "CAI-3001-0001-D01", "Information");
            phone.WaitFor("survey_report.txt");
            Assert.Contains("# Document Versions", phone.Screen);
            phone.Tap("survey_report.txt");
            var info = phone.WaitFor("(DocumentInfo)");
            Assert.Contains("File Name\nsurvey_report.txt\n", info);
            Assert.Contains("Version\n1\n", info);
            Assert.Contains("Upload by\nTech One\n", info);
            Assert.Contains("Upload Date\n3/11/2024\n", info);
            Assert.Contains("Send Date\n" + System.DateTime.Today.ToString("M/d/yyyy") + "\n", info);
            Assert.Contains("Size\n79 B\n", info);
        }

        [Fact]
        public async Task DownloadSavesTheFileInThePhoneAndOpensIt()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = AtWoDocuments(server.Url);
            var ask = Choose(phone, "CAI-3001-0001-D01", "Download");
            // The prompt shows the size as " 79 B", and the same 79 B appears in the Information
            // details.
            Assert.Contains("Download survey_report.txt ( 79 B) ? {Yes | Cancel}", ask);
            phone.Answer("Cancel");
            // The saved name adds "_" and the work order number before the extension:
            // survey_report.txt becomes survey_report_CAI-3001-0001.txt, under files/ATLAS-DOCs.
            var saved = Path.Combine(phone.Home, ".alnovik", "files", "ATLAS-DOCs", "survey_report_CAI-3001-0001.txt");
            // Cancel must not write anything.
            Assert.False(File.Exists(saved));

            Choose(phone, "CAI-3001-0001-D01", "Download");
            phone.Answer("Yes");
            phone.WaitFor("\"Attachment downloaded Successfully\" survey_report.txt");
            // The downloaded bytes must equal the stored content of version 7200.
            Assert.Equal(server.State.DocVersions.Single(v => v.Id == 7200).Content, File.ReadAllBytes(saved));
            phone.Tap("Attachment downloaded Successfully");
            Assert.Contains("# view file://" + saved + " (text/plain)", phone.Screen);
            phone.Do("back");
            // The saved copy opens without asking again.
            Assert.Contains("# view file://" + saved, Choose(phone, "CAI-3001-0001-D01", "Download"));
        }

        [Fact]
        public async Task ExternalStorageKeepsDownloadsInTheDownloadFolder()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.Url);
            phone.Do("menu");
            phone.Tap("Settings");
            phone.WaitFor("(Profile)");
            // Picks index 0 of the data storage picker. With that setting, downloads go under
            // `.alnovik/Download` instead of `.alnovik/files`.
            phone.Do("pick " + phone.Number("picker \"Setting DataStorage\"") + " 0");
            phone.Tap("Save Settings");
            phone.Answer("OK");
            phone.Do("menu");
            phone.Tap("Work Order(s)");
            phone.WaitFor("CAI-3001-0001");
            phone.Tap("CAI-3001-0001");
            phone.WaitFor("(WOHome)");
            phone.Tap("] Document");
            phone.WaitFor("button \"Work Order 6\"");
            phone.Tap("Work Order 6");
            phone.WaitFor("CAI-3001-0001-D04");
            Choose(phone, "CAI-3001-0001-D04", "Download");
            phone.Answer("Yes");
            phone.WaitFor("Attachment downloaded Successfully");
            // The file keeps the same name pattern and subfolder; only the root folder changes.
            Assert.True(File.Exists(Path.Combine(phone.Home, ".alnovik", "Download", "ATLAS-DOCs", "installation_plan_CAI-3001-0001.txt")));
        }

        [Fact]
        public async Task AFileFromTheBrowserBecomesTheNextVersion()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = AtWoDocuments(server.Url);
            var content = Encoding.UTF8.GetBytes("survey, second take");
            Media(phone, "Download", "report.txt", content);
            Choose(phone, "CAI-3001-0001-D01", "Upload");
            // Edition and comments are stored as the version's Edition and Description.
            phone.Type("Edition", "2");
            phone.Type("Comments", "second take");
            phone.Tap("Choose a File");
            phone.Tap("Download/");
            phone.Tap("report.txt");
            Assert.Contains("File Name\nreport.txt\n", phone.Screen);
            phone.Tap("button \"Upload\"");
            // The compress question is asked for a text file too; "No" uploads the file as it is.
            Assert.Contains("Compress Image before upload? {Yes | No}", phone.Screen);
            phone.Answer("No");
            phone.WaitFor("\"file report.txt Uploaded Successfully\" report.txt");
            // A new upload adds version 2 of document 7100 next to version 1.
            var version = server.State.DocVersions.Single(v => v.DocumentId == 7100 && v.Version == 2);
            Assert.Equal(("report.txt", 2, "second take"), (version.FileName, version.Edition, version.Description));
            Assert.Equal(content, version.Content);
            // The list row then shows the new file name and version number.
            phone.WaitFor("CAI-3001-0001-D01 | Site survey report | report.txt | Report | Survey | Version | 2 |");
        }

        [Fact]
        public async Task APhotoComesBackAsTheUsersFileWhetherCompressedOrNot()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = AtWoDocuments(server.Url);
            // 200 copies of "pixel " make a 1,200-byte file with a .jpg name.
            var photo = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("pixel ", 200)));
            Media(phone, "Gallery", "site.jpg", photo);
            Media(phone, "Camera", "shot.jpg", photo);

            Choose(phone, "CAI-3001-0001-D01", "Upload");
            phone.Tap("Open Gallery");
            phone.Answer("site.jpg");
            phone.Tap("button \"Upload\"");
            // The gallery upload answers "Yes" to compression, yet the stored version and the
            // downloaded copy are expected to match the original bytes exactly.
            phone.Answer("Yes");
            phone.WaitFor("\"file site.jpg Uploaded Successfully\"");
            Assert.Equal(photo, server.State.DocVersions.Single(v => v.DocumentId == 7100 && v.Version == 2).Content);
            Choose(phone, "CAI-3001-0001-D01", "Download");
            phone.Answer("Yes");
            phone.WaitFor("\"Attachment downloaded Successfully\" site.jpg");
            Assert.Equal(photo, File.ReadAllBytes(Path.Combine(phone.Home, ".alnovik", "files", "ATLAS-DOCs", "site_CAI-3001-0001.jpg")));

            Choose(phone, "CAI-3001-0001-D01", "Upload");
            phone.Tap("Open Camera");
            phone.Answer("shot.jpg");
            // A camera pick is renamed to AlnoVikImage followed by digits and .JPG, and that name,
            // not shot.jpg, is stored on the server.
            Assert.Matches("File Name\nAlnoVikImage[0-9]+\\.JPG\n", phone.Screen);
            phone.Tap("button \"Upload\"");
            phone.Answer("No");
            phone.WaitFor("JPG Uploaded Successfully");
            // The camera upload becomes version 3, after the gallery upload's version 2.
            var shot = server.State.DocVersions.Single(v => v.DocumentId == 7100 && v.Version == 3);
            Assert.StartsWith("AlnoVikImage", shot.FileName);
            Assert.Equal(photo, shot.Content);
        }

        [Fact]
        public async Task TheUploadPageRefusesWhatItCannotSendAndSendsALink()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = AtWoDocuments(server.Url);
            Media(phone, "Gallery", "empty.jpg", new byte[0]);
            // 5 × 1024 × 1024 = 5,242,880 bytes, so a file of exactly 5 MB is already refused.
            Media(phone, "Gallery", "huge.jpg", new byte[5 * 1024 * 1024]);
            Choose(phone, "CAI-3001-0001-D01", "Upload");
            // With nothing chosen, Upload is refused before any size check.
            Assert.Contains("Please Choose File...", phone.Tap("button \"Upload\""));
            phone.Answer("OK");
            phone.Tap("Open Gallery");
            phone.Answer("empty.jpg");
            Assert.Contains("alert \"ATLAS Message\": Empty File", phone.Tap("button \"Upload\""));
            phone.Answer("OK");
            phone.Tap("Open Gallery");
            phone.Answer("huge.jpg");
            Assert.Contains("alert \"ATLAS Message\": 5 MB is the maximum file size allowed", phone.Tap("button \"Upload\""));
            phone.Answer("OK");

            // Turning the switch off puts the page in link mode, where a Document Link entry
            // replaces the file.
            phone.Tap("switch off");
            Assert.Contains("Please Enter a Link...", phone.Tap("button \"Upload\""));
            phone.Answer("OK");
            phone.Type("entry \"Document Link\"", "not a link");
            Assert.Contains("Invalid link", phone.Tap("button \"Upload\""));
            phone.Answer("OK");
            // None of the refused attempts stored anything, so document 7100 still has only
            // version 1.
            Assert.Equal(1, server.State.DocVersions.Count(v => v.DocumentId == 7100));

            phone.Type("entry \"Document Link\"", "https://example.org/survey");
            Assert.Contains("file https://example.org/survey Uploaded Successfully", phone.Tap("button \"Upload\""));
            phone.Answer("OK");
            // A link upload is stored as version 2 with `IsLink` set and the URL in `Path`, and
            // the phone returns to the document list.
            var link = server.State.DocVersions.Single(v => v.DocumentId == 7100 && v.Version == 2);
            Assert.True(link.IsLink);
            Assert.Equal("https://example.org/survey", link.Path);
            Assert.Contains("(DocumentPlaceholder)", phone.Screen);
        }

        [Fact]
        public async Task OpenLinkShowsTheLinkedPage()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = AtWoDocuments(server.Url);
            // Open Link shows a page on the test server's own address, not the document's file.
            Assert.Contains("# view " + server.Url + "links/site-drawings", Choose(phone, "CAI-3001-0001-D02", "Open Link"));
        }

        [Fact]
        public async Task AcknowledgeTellsWhatTheServerAnswered()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = AtWoDocuments(server.Url);
            var link = server.State.DocLinks.Single(l => l.DocumentId == 7103);
            // The link's `CompanyId` is changed directly on the server between taps, and the
            // outcome follows it: with 99 the server refuses and no AckDate is set, with 10 it
            // accepts and records user 100.
            link.CompanyId = 99;
            Assert.Contains("Document Acknowledge Failed", Choose(phone, "CAI-3001-0001-D04", "Acknowledge"));
            phone.Answer("OK");
            Assert.Null(link.AckDate);

            link.CompanyId = 10;
            Assert.Contains("Document Acknowledged Successfully", Choose(phone, "CAI-3001-0001-D04", "Acknowledge"));
            Assert.Equal(100, link.AckBy);
            Assert.NotNull(link.AckDate);
        }

        [Fact]
        public async Task SubmitSendsTheVersionToTheCustomer()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = AtWoDocuments(server.Url);
            // Submitting version 7200 stores Status 2, Submitted true and SendBy 100. The row then
            // reads Submitted and the sheet no longer offers "Submit to the customer".
            Assert.Contains("Submitted Successfully", Choose(phone, "CAI-3001-0001-D01", "Submit to the customer"));
            phone.Answer("OK");
            var version = server.State.DocVersions.Single(v => v.Id == 7200);
            Assert.Equal((2, true, 100), (version.Status, version.Submitted, version.SendBy));
            phone.WaitFor("survey_report.txt | Report | Survey | Version | 1 | English | Submitted");
            Assert.Equal("{Information | Upload | Download | Cancel}", Actions(phone, "CAI-3001-0001-D01"));
        }

        [Fact]
        public async Task AMiscellaneousDocumentIsAddedOnceByName()
        {
            await using var server = await ApiServerHost.StartAsync();
            using var phone = AtWoDocuments(server.Url);
            // The same form is filled twice with the same name. The first pass adds the document
            // and the second must be refused.
            for (var i = 0; i < 2; i++)
            {
                phone.Tap("button \"Add Document\"");
                phone.WaitFor("{SAVC | Other}");
                // The '&' and '=' in the name check that it is stored exactly as typed.
                phone.Type("Name", "Permit & copy = 1");
                phone.Do("pick " + phone.Number("picker \"Owner\"") + " 2");
                // The button stays disabled until Type and Language are picked as well.
                Assert.Contains("button \"Add Document\" (disabled)", phone.Screen);
                phone.Do("pick " + phone.Number("picker \"Type\"") + " 1");
                phone.Do("pick " + phone.Number("picker \"Language\"") + " 1");
                phone.Tap("button \"Add Document\"");
                // Only the first pass confirms and returns to the list; the second leaves the
                // duplicate alert open for the check after the loop.
                if (i == 0)
                {
                    Assert.Contains("Adding Document Successfully", phone.Screen);
                    phone.Answer("OK");
                    phone.WaitFor("(DocumentPlaceholder)");
                }
            }
            Assert.Contains("You Can't Add a document with the same name.", phone.Screen);
            // `Single` proves that the refused second pass stored no second document.
            var added = server.State.Documents.Single(d => d.Name == "Permit & copy = 1");
            Assert.Equal((44600, "Other", "English", true), (added.PwoId.Value, added.Category, added.Language, added.Misc));
            phone.Answer("OK");
            phone.Do("back");
            // A miscellaneous document is listed with an M code built from its server Id and
            // starts at version 0.
            phone.WaitFor("CAI-3001-0001-M" + added.Id + " | Permit & copy = 1 | Other | Other | Version | 0 | English");
        }

        [Fact]
        public async Task AnOrderNotAcceptedTakesNoNewDocument()
        {
            await using var server = await ApiServerHost.StartAsync();
            // CAI-3001-0002 has no work order documents ("Work Order 0"), and adding one is
            // refused until the order is accepted.
            using var phone = AtCategories(server.Url, "CAI-3001-0002");
            phone.WaitFor("button \"Work Order 0\"");
            phone.Tap("Work Order 0");
            phone.WaitFor("(DocumentPlaceholder)");
            Assert.Contains("You need to accept the work order", phone.Tap("button \"Add Document\""));
        }
    }
}
