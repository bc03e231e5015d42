/*
 * Builds the help text for a single screen as a small HTML document and gives it to a web view
 * through WebViewSource. The constructor reads AppSetting.CurrentHelpAction, which the pages set
 * in their constructors. It then creates an empty HtmlWebViewSource and has SetWebVewSource fill
 * its Html in one pass. Each HelpAction case appends fixed markup around its own text, so the
 * content depends only on which action was current when this view model was built, because the
 * setting is not read again. Once the Html is written, the shared loading indicator is hidden.
 */
using Acr.UserDialogs;
using AlnoVik.Configuration;
using AlnoVik.Resx;
using GalaSoft.MvvmLight;
using System;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace AlnoVik.MvvM.ViewModels
{
    /// <summary>
    /// Holds no state besides the web view source. All help content is fixed text chosen by a
    /// switch, so giving a new screen its own help means adding a HelpAction case to that switch.
    /// </summary>
    public class HelpViewModel : ViewModelBase
    {
        /// <summary>
        /// Bound by the help view. It is assigned in the constructor before any text is written, so
        /// it is not null once construction finishes. As a plain auto-property, assigning a new
        /// source later sends no change notification.
        /// </summary>
        public HtmlWebViewSource WebViewSource { get; set; }

        /// <summary>
        /// Runs the whole lookup synchronously, so the Html is already set when the constructor
        /// returns and a binding made afterwards sees the final text.
        /// </summary>
        public HelpViewModel()
        {
            // Captured once. For example, if WOSiteInfoPage was the last page built, it left
            // SiteInfo here, and this instance keeps showing the site text even if another page
            // sets a different action later.
            var action = AppSetting.CurrentHelpAction;

            // Created first because SetWebVewSource writes into this object's Html property and
            // does not create a source of its own.
            WebViewSource = new HtmlWebViewSource();
            SetWebVewSource(action);
        }

        /// <summary>
        /// Maps one action to its markup. Every matched case opens with
        /// &lt;html&gt;&lt;body&gt;&lt;p&gt; and closes with &lt;/p&gt;&lt;/body&gt;&lt;/html&gt;,
        /// and the help text, bold labels and any list are appended between them. An action with no
        /// case appends nothing, so the web view receives an empty string.
        /// </summary>
        private void SetWebVewSource(HelpAction action)
        {
            // Collects the opening tags, text and closing tags of the chosen case as separate
            // appends; ToString runs once, after the switch.
            StringBuilder helpStr = new StringBuilder();

            // Every case ends in break and there is no default, so a matched action appends
            // exactly one block and any other value leaves the builder empty.
            switch (action)
            {
                // Explains the count shown next to each to-do item, and that only items with a
                // count above zero lead to the filtered Work Orders page.
                case HelpAction.ToDoList:
                    helpStr.Append("<html><body><p>");
                    helpStr.Append("This page shows a list of items that are to be addressed or actions to be taken. Each point on the list will show a count of how many WO's match the item's description. If an item on that list has a count greater than 0, clicking the item will take you to the \"Work Orders\" page with only the relevant WO's appearing in the list.");
                    helpStr.Append("</p></body></html>");
                    break;
                // The introduction ends with <br><br> and the two button descriptions are split by
                // a single <br>, giving a blank line and then one line per button.
                case HelpAction.UserName:
                    helpStr.Append("<html><body><p>");
                    helpStr.Append("This page shows the currently logged -in user's email address (log-in ID) and company. There are also two buttons which link to other pages.<br><br>");
                    helpStr.Append("<strong>Change Password: </strong>Clicking this button will take you to the \"Change Password\" page.<br>");
                    helpStr.Append("<strong>Email Notifications: </strong>Clicking this button will take you to the \"Email Notifications\" page.");
                    helpStr.Append("</p></body></html>");
                    break;
                // Describes the search bar: a partial or full WO reference, project, site or
                // customer, and an empty search that lists every assigned WO.
                case HelpAction.WorkOrders:
                    helpStr.Append("<html><body><p>");
                    helpStr.Append("This page will show all WO's assigned to you. It consists of a search bar and a list of WO's as panels. Clicking a WO panel will open a page with that WO's basic information and links to pages with all of its details.<br><br>");
                    helpStr.Append("<strong>Search: </strong>You may enter a partial or complete WO reference number, project, site, or customer. WO's which match the entry will appear in the list. If the search bar is left empty, all assigned WO's will appear.");
                    helpStr.Append("</p></body></html>");
                    break;
                // The seven detail links are written as an HTML list after the sentence that
                // introduces them.
                case HelpAction.WODetails:
                    helpStr.Append("<html><body><p>");
                    helpStr.Append("This page gives you information about the WO's site and status. The list features links which will take you to pages with the WO's:");
                    helpStr.Append("<ul><li>Work Order Info</li><li>Site Info</li><li>Milestones</li><li>Document</li><li>Contingencies</li><li>Service Activities</li><li>Items</li></ul>");
                    helpStr.Append("</p></body></html>");
                    break;
                case HelpAction.WoInfo:
                    helpStr.Append("<html><body><p>");
                    helpStr.Append("This page lists the WO's basic information.");
                    helpStr.Append("</p></body></html>");
                    break;
                // Names the two tabs, Site A Info and Site B Info, that split the site details.
                case HelpAction.SiteInfo:
                    helpStr.Append("<html><body><p>");
                    helpStr.Append("This page lists basic information for the WO's sites. Site A's information is accessed from the \"Site A Info\" tab, and Site B's information is accessed from the \"Site B Info\" tab.");
                    helpStr.Append("</p></body></html>");
                    break;
                // Covers acknowledging each milestone and the Save All and Acknowledge All buttons
                // of the milestones page.
                case HelpAction.Milestones:
                    helpStr.Append("<html><body><p>");
                    helpStr.Append("This page allows you to view all of the WO's milestones as panels. You can set the milestones' planned and actual dates, and view their statuses. You can acknowledge individual milestones by clicking the green \"check mark\" button in each milestone's panel.<br><br>");
                    helpStr.Append("<strong>Save All: </strong>Clicking this button will save the changes made to the milestones' planned and actual dates.");
                    helpStr.Append("<strong>Acknowledge All: </strong>Clicking this button will acknowledge all milestones in the WO.");
                    helpStr.Append("</p></body></html>");
                    break;
                case HelpAction.Document:
                    helpStr.Append("<html><body><p>");
                    helpStr.Append("This page allows you to access all of the documents related to the WO. You can choose to view WO-level, project-level, and site-level documents. Each button will take you to a page with the appropriate documents.");
                    helpStr.Append("</p></body></html>");
                    break;
                // Explains adding a document and the Info, Upload and Download options offered
                // when a document panel is tapped.
                case HelpAction.DocumentWOLevel:
                    helpStr.Append("<html><body><p>");
                    helpStr.Append("This page shows you a view of all WO/project/site-level documents. You can add a new document by clicking the \"Add Document\" button at the top of the screen, or click on a document panel to be given the following options:");
                    helpStr.Append("<strong>Info: </strong>Choosing this option takes you to a page with all of the document info.");
                    helpStr.Append("<strong>Upload: </strong>Choosing this option takes you to a page that allows you to upload a file to the document.");
                    helpStr.Append("<strong>Download: </strong>Choosing this option downloads the file in this document to your mobile device's storage.");
                    helpStr.Append("</p></body></html>");
                    break;
                // Lists the five fields that can be set before the Add Document button is pressed.
                case HelpAction.AddDocument:
                    helpStr.Append("<html><body><p>");
                    helpStr.Append("This page allows you to add a new document to the WO. The following information can be specified before clicking the \"Add Document\" button to add the document to the WO:");
                    helpStr.Append("<ul><li>Document Name</li><li>Type</li><li>Category</li><li>Owner</li><li>Language</li></ul>");
                    helpStr.Append("</p></body></html>");
                    break;
                case HelpAction.Documentinfo:
                    helpStr.Append("<html><body><p>");
                    helpStr.Append("This page shows the document's information.");
                    helpStr.Append("</p></body></html>");
                    break;
                // Explains how the Link switch changes the Document field: On expects a hyperlink,
                // and Off offers Choose File or Open Camera.
                case HelpAction.UploadDocument:
                    helpStr.Append("<html><body><p>");
                    helpStr.Append("This page allows you to upload a file to the document. The following fields must be filled before uploading.<br><br>");
                    helpStr.Append("<strong>Edition: </strong>Specify the document's edition.");
                    helpStr.Append("<strong>Description: </strong>You can enter a description for the document.");
                    helpStr.Append("<strong>Link: </strong>Setting this field to \"On\" will allow you to enter a hyperlink address in the \"Document\" field to upload a file from the internet.Setting this field to \"Off\" will allow you to upload a field from your mobile device's storage or use its camera to take and upload a picture.");
                    helpStr.Append("<strong>Document: </strong>If the \"Link\" field is set to \"On\", you must enter a hyperlink address of the file's location. If the \"Link\" field is set to \"Off\", you can either click the \"Choose File\" button to upload a file from your mobile device's storage or click the \"Open Camera\" button to use the mobile device's camera to take and upload a picture.");
                    helpStr.Append("<strong>Filename: </strong>This field shows the file's name after selection.");
                    helpStr.Append("</p></body></html>");
                    break;
                // Describes the contingency list, the Add Contingency button and the red X that
                // deletes a contingency.
                case HelpAction.Contingency:
                    helpStr.Append("<html><body><p>");
                    helpStr.Append("This page allows you to request contingency services for a failed service in the WO. Contingencies in the WO are listed as panels, and you can add a contingency by clicking the \"Add Contingency\" button at the top of the screen. Clicking the red \"X\" button in a contingency panel deletes that contingency from the WO.");
                    helpStr.Append("</p></body></html>");
                    break;
                // Builds its list piece by piece: an opening <ul>, then eight <li> items with bold
                // field labels, then the closing </ul> before the shared closing tags.
                case HelpAction.AddContingency:
                    helpStr.Append("<html><body><p>");
                    helpStr.Append("This page allows you to add a new contingency service for a failed service. The following fields must be filled:");
                    helpStr.Append("<ul>");
                    helpStr.Append("<li><strong>Failure Date: </strong>Enter the date of the failure of the original service here.</li>");
                    helpStr.Append("<li><strong>Failure Type: </strong>Click the \"plus\" button to be taken to a new page to select the failure type.</li>");
                    helpStr.Append("<li><strong>Failing Service Reference: </strong>Select the reference number of the failed service here.</li>");
                    helpStr.Append("<li><strong>Failing Service Name: </strong>The name of the failed service automatically appears here upon selecting the reference number in the previous field.</li>");
                    helpStr.Append("<li><strong>Failing Activity of Service: </strong>Select the activity of the failed service here.</li>");
                    helpStr.Append("<li><strong>Requested Additional Service: </strong>Click the \"plus\" button to be taken to a new page to select the additional contingency service.</li>");
                    helpStr.Append("<li><strong>Quantity: </strong>Enter the quantity of the contingency service here.</li>");
                    helpStr.Append("<li><strong>Comment: </strong>Enter a comment for the contingency service here.</li>");
                    helpStr.Append("</ul>");
                    helpStr.Append("</p></body></html>");
                    break;
                // Describes picking a failure type, which returns to the Add Contingency page with
                // the field filled in.
                case HelpAction.FailureType:
                    helpStr.Append("<html><body><p>");
                    helpStr.Append("This page allows you to choose the failure type for the original service in the WO. Choose a type from the list to be taken back to the \"Add Contingency\" page with the \"Failure Type\" field filled in with your selection.");
                    helpStr.Append("</p></body></html>");
                    break;
                // The Activities button described here leads to the page whose help is the
                // Activities case below.
                case HelpAction.ServiceActivities:
                    helpStr.Append("<html><body><p>");
                    helpStr.Append("This page shows all services in the WO. Clicking the \"Activities\" button in a service's panel will take you to a page where you can view the service's activities.");
                    helpStr.Append("</p></body></html>");
                    break;
                case HelpAction.Activities:
                    helpStr.Append("<html><body><p>");
                    helpStr.Append("This page allows you to view all activities of a service in the WO. Clicking the \"plus\" button in an activity's panel will take you to a page where you can add a contingency service.");
                    helpStr.Append("</p></body></html>");
                    break;
                case HelpAction.Items:
                    helpStr.Append("<html><body><p>");
                    helpStr.Append("This page shows a list of all items in the WO, including their names, parts, and quantities.");
                    helpStr.Append("</p></body></html>");
                    break;
                // The five settings are written as list items. The Save and Delete Offline Data
                // sentences are appended after the list, still inside the same paragraph.
                case HelpAction.Settings:
                    helpStr.Append("<html><body><p>");
                    helpStr.Append("This page allows you to change some of the settings for the mobile app. The following options are available:");
                    helpStr.Append("<ul>");
                    helpStr.Append("<li><strong>Web API Link: </strong>Change the API link which updates the mobile app here.</li>");
                    helpStr.Append("<li><strong>Data Storage: </strong>Choose the data to be stored to your phone's internal storage or an external source.</li>");
                    helpStr.Append("<li><strong>Max Upload Document Size: </strong>Define the maximum size acceptable for a document to be uploaded.</li>");
                    helpStr.Append("<li><strong>Max Offline WO Count: </strong>Define the maximum number of WO's that can be saved offline.</li>");
                    helpStr.Append("<li><strong>Culture: </strong>The date format used within the mobile app is shown here.</li>");
                    helpStr.Append("</ul>");
                    helpStr.Append("Clicking the \"Save\" button will save and apply all changes made to the settings.");
                    helpStr.Append("Clicking the \"Delete Offline Data\" button will delete all offline WO data stored by the mobile app.");
                    helpStr.Append("</p></body></html>");
                    break;
                case HelpAction.About:
                    helpStr.Append("<html><body><p>");
                    helpStr.Append("This page shows information related to the mobile app.");
                    helpStr.Append("</p></body></html>");
                    break;
                // The password rules are shown as text only; nothing in this view model checks a
                // password against them.
                case HelpAction.ChangePassword:
                    helpStr.Append("<html><body><p>");
                    helpStr.Append("This page allows you to change your password. First, enter your current password. Then, enter a new password and confirm it in the final field. Finally, click the \"Save Password\" button to successfully change the password if the new one meets the following requirements:");
                    helpStr.Append("<ul>");
                    helpStr.Append("<li>Must contain at least 8 characters.</li>");
                    helpStr.Append("<li>Must contain at least 1 lowercase letter (a - z).</li>");
                    helpStr.Append("<li>Must contain at least 1 uppercase letter(A - Z).</li>");
                    helpStr.Append("<li>Must contain at least 1 number(0 - 9).</li>");
                    helpStr.Append("<li>•\tMust contain at least 1 special character (\"!\", \"@\", \"#\", etc.)</li>");
                    helpStr.Append("</ul>");
                    helpStr.Append("</p></body></html>");
                    break;
                // Explains that a checked condition sends an email once its action is taken, and
                // that Save applies the changes.
                case HelpAction.ManageEmailnotification:
                    helpStr.Append("<html><body><p>");
                    helpStr.Append("This page allows you to change email notification settings. If a checkbox is checked next to a condition on the list, an email message will be sent to you once the action has been taken. If the checkbox is unchecked, you will not receive an email message. Clicking the \"Save\" button will save and apply any changes made to the settings.");
                    helpStr.Append("</p></body></html>");
                    break;

            }

            // Publishes the finished markup on the existing source object; for an action without a
            // case this is the empty string.
            this.WebViewSource.Html = helpStr.ToString();
            // Runs for every action, matched or not, so the app's loading indicator is hidden once
            // the help content is in place.
            App.HideLoading();
        }
    }
}
