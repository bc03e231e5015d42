/*
 * Builds the three per-scope document count labels (work order, site and project) shown by a bound
 * view. The constructor requires a work order id, stores it and the mode, then starts
 * WorkOrderCount, SiteDocCount and ProjectDocCount one after another without awaiting them. Each
 * is async void, so when online they continue past their first await and may finish in any order.
 * Each method gets a count string from DocumentServiceManager when online and connected, from the
 * local DocumentScopeRepository when offline, or uses "0" when online without a connection, then
 * sets its label to resource text followed by the count. The loading indicator is shown in
 * WorkOrderCount and hidden at the end of ProjectDocCount.
 */
using AlnoVik.MvvM.Models;
using GalaSoft.MvvmLight;
using System.Collections.Generic;

using Plugin.Connectivity;
using AlnoVik.ServiceManager;
using System.Linq;

namespace AlnoVik.MvvM.ViewModels
{
    public class DocumentTypeViewModel:ViewModelBase
    {

        /// <summary>
        /// Set from the constructor's pwoId; the offline site and project counts filter on this
        /// field.
        /// </summary>
        public int _pwoId { get; set; }
        public bool Is_Online_Mode { get; set; }

        bool _isLoading;
        string _WorkorderCount;
        string _SitDocumentCount;
        string _ProjectDocumentCount;



        /// <summary>
        /// Each read builds a new list of three entries with fixed literal type names and counts.
        /// </summary>
        public List<DocTypes> LocalDoctypesList
        {
            get => new List<DocTypes>
            {
                new DocTypes(){type = "Work Order", Count = "25"},
                new DocTypes(){type = "Project", Count = "50"},
                new DocTypes(){type = "Site", Count = "10"}
            };
        }

        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }

            set
            {
                _isLoading = value;
                RaisePropertyChanged(() => IsLoading);
            }
        }
        public string WorkorderCount
        {
            get
            {
                return _WorkorderCount;
            }

            set
            {
                _WorkorderCount = value;
                RaisePropertyChanged(() => WorkorderCount);
            }
        }
        public string SitDocumentCount
        {
            get
            {
                return _SitDocumentCount;
            }

            set
            {
                _SitDocumentCount = value;
                RaisePropertyChanged(() => SitDocumentCount);
            }
        }
        public string ProjectDocumentCount
        {
            get
            {
                return _ProjectDocumentCount;
            }

            set
            {
                _ProjectDocumentCount = value;
                RaisePropertyChanged(() => ProjectDocumentCount);
            }
        }

        public DocumentTypeViewModel(int? pwoId, int? masterMissionId, int? siteId, int? companyId, int? companyContactId, string WoRef, bool Is_Online_Mode)
        {
            // Throws InvalidOperationException when pwoId is null, before any count is requested.
            _pwoId = pwoId.Value;
            this.Is_Online_Mode = Is_Online_Mode;
            // Each call narrows the ids differently: the work order count keeps pwoId, the site
            // count keeps siteId, and the project count passes only the mission and company ids,
            // with the rest null.
            WorkOrderCount(pwoId, masterMissionId, null, companyId, null);
            SiteDocCount(null, masterMissionId, siteId, companyId, null);
            ProjectDocCount(null, masterMissionId, null, companyId, null);
        }
        private async void WorkOrderCount(int? pwoId, int? masterMissionId, int? siteId, int? companyId, int? companyContactId)
        {
            App.ShowLoading();
            string totalWoDocumentToShow = "";
            if (Is_Online_Mode)
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    totalWoDocumentToShow = await DocumentServiceManager.ReadWODocumentsCount(pwoId, masterMissionId, siteId, companyId, companyContactId);
                }
                else
                {
                    // Online without a connection the count falls back to "0" with no alert.
                    totalWoDocumentToShow = "0";
                }
            }
            else
            {
                var documentScopeRepo = new DocumentScopeRepository();
                // Offline, the first local scope row with this work order and scope "Wo" supplies
                // the count as a string; with no such row the label shows "0".
                totalWoDocumentToShow = documentScopeRepo.searchFor(x => x.PWO_ID == pwoId && x.Scope == "Wo").FirstOrDefault()?.Count ?? "0";
            }
            // The count is appended directly to the resource text with no separator. For example,
            // if the resource text were "Work order: " and the count "25", the label would read
            // "Work order: 25".
            WorkorderCount = string.Format("{0}{1}", Resx.AppResources.DocTypes_Workorder, totalWoDocumentToShow);
        }
        private async void SiteDocCount(int? pwoId, int? masterMissionId, int? siteId, int? companyId, int? companyContactId)
        {
            string totalSiteDocumentToShow = "";
            if (Is_Online_Mode)
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    totalSiteDocumentToShow = await DocumentServiceManager.ReadSiteDocumentsCount(pwoId, masterMissionId, siteId, companyId, companyContactId);
                }
                else
                {
                    totalSiteDocumentToShow = "0";
                }
            }
            else
            {
                var documentScopeRepo = new DocumentScopeRepository();
                // Uses the stored _pwoId rather than the pwoId parameter, which the constructor
                // passes as null for this call.
                totalSiteDocumentToShow = documentScopeRepo.searchFor(x => x.PWO_ID == _pwoId && x.Scope == "Site").FirstOrDefault()?.Count ?? "0";
            }
            SitDocumentCount = string.Format("{0}{1}", Resx.AppResources.DocTypes_Site, totalSiteDocumentToShow);
        }
        private async void ProjectDocCount(int? pwoId, int? masterMissionId, int? siteId, int? companyId, int? companyContactId)
        {
            string totalProjectDocumentToShow = "";
            if (Is_Online_Mode)
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    totalProjectDocumentToShow = await DocumentServiceManager.ReadProjectDocumentsCount(pwoId, masterMissionId, siteId, companyId,companyContactId);
                }
                else
                {
                    totalProjectDocumentToShow = "0";
                }
            }
            else
            {
                var documentScopeRepo = new DocumentScopeRepository();
                totalProjectDocumentToShow = documentScopeRepo.searchFor(x => x.PWO_ID == _pwoId && x.Scope == "Project").FirstOrDefault()?.Count ?? "0";
            }
            ProjectDocumentCount = string.Format("{0}{1}", Resx.AppResources.DocTypes_Project, totalProjectDocumentToShow);
            // Hides the indicator shown in WorkOrderCount; this runs when the project count
            // finishes, whether or not the other two counts have finished.
            App.HideLoading();
        }
    }
}
