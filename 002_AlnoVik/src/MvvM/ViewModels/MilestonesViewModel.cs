/*
 * Loads, edits and sends the milestones of one work order. The constructor stores the work order's
 * id, reference, internal status and mode, then starts fetchData. fetchData fills Milestones from
 * the service when online, or from the local repository otherwise, sets the display flags and
 * keeps field-by-field copies in OldMilestones. SaveAllChangesAction asks ReadChangesList which
 * items differ from those copies, then sends each one to the service or queues it in the offline
 * table. Acknowledge and submit run only online and only when the status is not Assigned or
 * RejectedByTech, and every successful action reloads through fetchData.
 */
using AlnoVik.MvvM.Models;
using AlnoVik.Sync;
using AlnoVik.ServiceManager;
using Xamarin.Forms;
using System.Linq;
using GalaSoft.MvvmLight;
using System.Collections.Generic;
using AlnoVik.Resx;
using System;
using Plugin.Connectivity;
using AlnoVik.DL.SQLite.Tables;
using AlnoVik.Enums;
using AlnoVik.Configuration;

namespace AlnoVik.MvvM.ViewModels
{
    /// <summary>
    /// Each bindable value is a public property over a private backing property, and its setter
    /// calls RaisePropertyChanged so the view refreshes.
    /// </summary>
    public class MilestonesViewModel : ViewModelBase
    {
        /// <summary>
        /// Repository for the local milestone rows; fetchData reads from it when offline or
        /// disconnected.
        /// </summary>
        public MilestoneRepository _MilestoneRepository = new MilestoneRepository();
        /// <summary>
        /// Copies of the items as last loaded, in the same order as Milestones. It stays null until
        /// fetchData reaches its copy step, and ReadChangesList compares against it by position.
        /// </summary>
        List<MilestoneModel> OldMilestones;

        public MilestonesViewModel(int PWO_Id, string PWO_Ref, string WO_Internal_Status, bool Is_Online_Mode)
        {
            CurrentPWO_Id = PWO_Id;
            this.PWO_Ref = PWO_Ref;
            this.WO_Internal_Status = WO_Internal_Status;
            this.Is_Online_Mode = Is_Online_Mode;

            // fetchData is async void and is not awaited, so the constructor may return before
            // Milestones is filled.
            fetchData(PWO_Id);
        }

        #region Properties

        private Boolean _SubmitView { get; set; } = false;

        /// <summary>
        /// Set from the service reply in fetchData: "1" gives true and "0" gives false. Any other
        /// reply, or an offline load, leaves the previous value in place.
        /// </summary>
        public Boolean SubmitView
        {
            get
            {
                return _SubmitView;
            }
            set
            {
                _SubmitView = value;
                RaisePropertyChanged(() => SubmitView);
            }
        }


        public Int32 CurrentPWO_Id { get; set; }

        public string WO_Internal_Status { get; set; }

        public Boolean Is_Online_Mode { get; set; }

        public string PWO_Ref { get; set; }

        #region Get Milestones

        List<MilestoneModel> _milestones { get; set; }

        public List<MilestoneModel> Milestones
        {
            get
            {
                return _milestones;
            }
            set
            {
                _milestones = value;
                RaisePropertyChanged(() => this.Milestones);
            }
        }

        /// <summary>
        /// Fire-and-forget load shared by the constructor and the three actions, so callers carry
        /// on without waiting for it. An exception anywhere inside is caught, and the catch only
        /// hides the loading indicator.
        /// </summary>
        private async void fetchData(int PWO_Id)
        {
            try
            {
                App.ShowLoading();
                // Each load turns the actions back on.
                EnableAllActions = true;
                if (Is_Online_Mode && CrossConnectivity.Current.IsConnected)
                {
                    Milestones = await MilestonesServiceManager.ReadWorkOrderMilestones(PWO_Id);
                    string response = await MilestonesServiceManager.TechViewSubmitMilestone();

                    // The reply is compared as an exact string, so something like " 1" matches
                    // neither branch.
                    if (response == "1")
                        SubmitView = true;
                    else if (response == "0")
                        SubmitView = false;
                }
                else
                {
                    // The offline source is filtered on the work order id only.
                    Milestones = _MilestoneRepository.searchFor(ms => ms.PWO_Id == PWO_Id);
                }

                // With no items, the empty state is shown and acknowledge-all is hidden.
                // DisplaySaveAll is not touched here, so it keeps its previous value.
                if (Milestones == null || Milestones.Count == 0)
                {
                    EmptyValues = true;
                    DisplayAckAll = false;
                }
                else
                {
                    EmptyValues = false;
                    DisplayAckAll = true;
                    // Saving is hidden for the same two statuses that make acknowledge and submit
                    // refuse to run.
                    if (WO_Internal_Status == eSubcoInternalStatus.Assigned || WO_Internal_Status == eSubcoInternalStatus.RejectedByTech)
                        DisplaySaveAll = false;
                    else
                        DisplaySaveAll = true;
                }

                // New objects are built here, so edits the view makes to the live items do not
                // reach the snapshot. Actual_Date_DT is not copied, and ReadChangesList never
                // compares it.
                OldMilestones = new List<MilestoneModel>();

                // A null list gives an empty snapshot instead of throwing.
                foreach(MilestoneModel ms in Milestones ?? new List<MilestoneModel>())
                {
                    OldMilestones.Add(new MilestoneModel
                    {
                        Actual_Date = ms.Actual_Date,
                        Planned_Date = ms.Planned_Date,
                        Milestone_Name = ms.Milestone_Name,
                        Status = ms.Status,
                        Subco_SR_WO_Milestone_Id = ms.Subco_SR_WO_Milestone_Id,
                        WO_Milestone_Id = ms.WO_Milestone_Id,
                        Comment = ms.Comment,
                        StatusSelect = ms.StatusSelect
                    });
                }

                App.HideLoading();
            }
            catch (Exception ex)
            {
                App.HideLoading();
            }
        }

        #endregion

        /// <summary>
        /// Starts as true, so the empty state is the default until a load finds items.
        /// </summary>
        private Boolean _EmptyValues { get; set; } = true;

        public Boolean EmptyValues
        {
            get
            {
                return _EmptyValues;
            }
            set
            {
                _EmptyValues = value;
                RaisePropertyChanged(() => this.EmptyValues);
            }
        }


        private Boolean _DisplaySaveAll { get; set; } = false;

        public Boolean DisplaySaveAll
        {
            get
            {
                return _DisplaySaveAll;
            }
            set
            {
                _DisplaySaveAll = value;
                RaisePropertyChanged(() => this.DisplaySaveAll);
            }
        }

        private Boolean _EnableAllActions { get; set; } = true;

        public Boolean EnableAllActions
        {
            get
            {
                return _EnableAllActions;
            }
            set
            {
                _EnableAllActions = value;
                RaisePropertyChanged(() => this.EnableAllActions);
            }
        }


        private Boolean _DisplayAckAll { get; set; } = false;

        public Boolean DisplayAckAll
        {
            get
            {
                return _DisplayAckAll;
            }
            set
            {
                _DisplayAckAll = value;
                RaisePropertyChanged(() => this.DisplayAckAll);
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each read of the property builds a new Command with no can-execute check.
        /// </summary>
        public Command AckAllMilestones
        {
            get
            {
                return new Command(() =>
                {
                    AckAllMilestonesChanges();
                });
            }
        }

        public Command SubmitAllMilestones
        {
            get
            {
                return new Command(() =>
                {
                    SubmitAllMilestonesChanges();
                });
            }
        }

        /// <summary>
        /// For an Assigned or RejectedByTech work order nothing happens and no alert is shown;
        /// acknowledge shows WO_NotAccepted in that case.
        /// </summary>
        private async void SubmitAllMilestonesChanges()
        {
            if (WO_Internal_Status != eSubcoInternalStatus.Assigned && WO_Internal_Status != eSubcoInternalStatus.RejectedByTech)
            {
                App.ShowLoading();
                // Connectivity is read once, so the branch chosen and the alert shown agree.
                Boolean IsConnectedToInternet = CrossConnectivity.Current.IsConnected;
                if (Is_Online_Mode && IsConnectedToInternet)
                {
                    string response = await MilestonesServiceManager.SubmitAllMilestones(CurrentPWO_Id);
                    // "not assigned" is matched in any case, but "success" is matched
                    // case-sensitively. A reply of "Success" therefore falls through and is shown
                    // as raw text.
                    if (response.ToLower().Contains("not assigned"))
                    {
                        // The work order's offline milestone data is removed before the alert, so
                        // it is gone even if the user dismisses the message at once.
                        await OfflineDBDataManager.DeleteWorkOrderFromOffline(CurrentPWO_Id, (int)ePWOTables.Milestones);
                        App.HideLoading();
                        await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.TechNotAssigned, AppResources.OK);
                    }
                    else if (response.Contains("success"))
                    {
                        App.HideLoading();
                        await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.MilestonesSubmitted, AppResources.OK);
                        // After a successful submit, the list and its snapshot are re-read.
                        fetchData(CurrentPWO_Id);
                    }
                    else
                    {
                        App.HideLoading();
                        await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, response, AppResources.OK);
                    }
                }
                else if (!Is_Online_Mode)
                {
                    App.HideLoading();
                    await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.ChangeToOnlineMode, AppResources.OK);
                }
                else if (!IsConnectedToInternet)
                {
                    App.HideLoading();
                    await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.NoInternetConnection, AppResources.OK);
                }
            }
        }

        private async void AckAllMilestonesChanges()
        {
            if (WO_Internal_Status != eSubcoInternalStatus.Assigned && WO_Internal_Status != eSubcoInternalStatus.RejectedByTech)
            {
                App.ShowLoading();
                Boolean IsConnectedToInternet = CrossConnectivity.Current.IsConnected;
                if (Is_Online_Mode && IsConnectedToInternet)
                {
                    string response = await MilestonesServiceManager.AckAllMilestones(CurrentPWO_Id);
                    // The same reply handling as submit. A reply containing neither phrase is shown
                    // as it is.
                    if (response.ToLower().Contains("not assigned"))
                    {
                        await OfflineDBDataManager.DeleteWorkOrderFromOffline(CurrentPWO_Id, (int)ePWOTables.Milestones);
                        App.HideLoading();
                        await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.TechNotAssigned, AppResources.OK);
                    }
                    else if (response.Contains("success"))
                    {
                        App.HideLoading();
                        await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.MilestonesAcknowledged, AppResources.OK);
                        // The reload also refreshes SubmitView and the snapshot, so the
                        // acknowledged state becomes the new baseline.
                        fetchData(CurrentPWO_Id);
                    }
                    else
                    {
                        App.HideLoading();
                        await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, response, AppResources.OK);
                    }
                }
                else if (!Is_Online_Mode)
                {
                    App.HideLoading();
                    await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.ChangeToOnlineMode, AppResources.OK);
                }
                else if (!IsConnectedToInternet)
                {
                    App.HideLoading();
                    await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.NoInternetConnection, AppResources.OK);
                }
            }
            else
            {
                await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.WO_NotAccepted, AppResources.OK);
            }
        }


        public Command SaveAllChanges
        {
            get
            {
                return new Command(() =>
                {
                    SaveAllChangesAction();
                });
            }
        }

        /// <summary>
        /// The actions stay disabled for the whole save. Every path that ends normally, and the
        /// catch, turn them back on.
        /// </summary>
        private async void SaveAllChangesAction()
        {
            try
            {
                App.ShowLoading();
                EnableAllActions = false;
                // If Milestones is null, the Count read inside throws, and the catch shows the
                // connection-failed alert.
                List<MilestoneModel> changedMilestones = ReadChangesList(); 

                // Nothing differs from the snapshot, so the user is told and no call is made.
                if (changedMilestones.Count == 0)
                {
                    App.HideLoading();
                    EnableAllActions = true;
                    await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.NoChanges, AppResources.OK);
                }
                else
                {
                    if (Is_Online_Mode && CrossConnectivity.Current.IsConnected)
                    {
                        // Errors are gathered across all items so they can be reported in one
                        // alert after the loop.
                        bool has_error = false;
                        string response_error = "";

                        foreach (var item in changedMilestones)
                        {
                            string actual_date = string.Empty;
                           
                            // The date sent comes from Actual_Date_DT, formatted with the server
                            // format in the invariant culture. Without it an empty string is sent.
                            if (item.Actual_Date_DT != null)
                                actual_date = item.Actual_Date_DT.Value.ToString(AppConfiguration.ServerDateFormat, System.Globalization.CultureInfo.InvariantCulture);
                            string ms_status = item.Status;

                            // Any actual date forces the status to "Done". For example, an item
                            // with Status "Pending" and a date set is sent as "Done" with that
                            // date. A null Actual_Date also passes this test, because the
                            // comparison is against "".
                            if (item.Actual_Date != "" || actual_date != "")
                                ms_status = "Done";

                            // Calls run one after another in list order, one call per changed
                            // item.
                            string response = await MilestonesServiceManager.ChangeMilestoneData(item.Subco_SR_WO_Milestone_Id,
                                actual_date, ms_status, item.Comment, CurrentPWO_Id);

                            // The loop stops here, and any errors collected so far are replaced by
                            // the single TechNotAssigned message. Items after this one are not
                            // sent.
                            if (response.ToLower().Contains("not assigned"))
                            {
                                await OfflineDBDataManager.DeleteWorkOrderFromOffline(CurrentPWO_Id, (int)ePWOTables.Milestones);

                                has_error = true;
                                response_error = AppResources.TechNotAssigned;

                                break;
                            }
                            else if (!response.ToLower().Contains("success"))
                            {
                                has_error = true;
                                response_error = response_error + response + "\n";
                            }
                        }
                        App.HideLoading();

                        if (!has_error)
                            await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.MilestonesSavedDone, AppResources.OK);
                        else
                            await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, response_error, AppResources.OK);

                        // The reload runs whether or not there were errors. Unsent edits are
                        // replaced by the freshly read data, and the snapshot is reset to it.
                        fetchData(CurrentPWO_Id);
                        response_error = null;
                    }
                    else
                    {
                        MilestonesOfflineRepository MilestoneOfflineRep = new MilestonesOfflineRepository();
                        MilestoneRepository MilestoneRepository = new MilestoneRepository();

                        // One sync log entry is written per save, before any pending rows are
                        // queued.
                        await SyncLogBase.SaveLog(new WOSyncLog
                        {
                            PWO_Id = CurrentPWO_Id,
                            CurrentAction = ePWOActions.Milestones,
                            PWO_Ref = PWO_Ref
                        });
                        foreach (var scItem in changedMilestones)
                        {
                            var item = scItem;
                            // The default action is "Status". Its stored value is the comment, as
                            // the insert below shows.
                            var action = "Status";
                            var current_status = item.Status;
                            // Without an actual date, the pending row is a status change that
                            // carries the edited status.
                            if (item.Actual_Date != "")
                            {
                                current_status = "Done";
                                action = "ActualDate";
                            }

                            // At most one pending row per milestone: the first existing row for
                            // this milestone id is deleted before the new one is inserted. Saving
                            // the same milestone twice while offline leaves only the latest edit.
                            List<MilestonesOfflineTable> existingOffline = MilestoneOfflineRep.searchFor(ms => ms.Subco_WO_Milestone_Id == item.Subco_SR_WO_Milestone_Id);

                            if (existingOffline.Count > 0)
                            {
                                await MilestoneOfflineRep.deleteDataAsync(existingOffline.FirstOrDefault());
                            }


                            string actual_date = string.Empty;
                            // Formatted the same way as in the online path, so the stored date can
                            // later be sent as it is.
                            if (item.Actual_Date_DT != null)
                                actual_date = item.Actual_Date_DT.Value.ToString(AppConfiguration.ServerDateFormat, System.Globalization.CultureInfo.InvariantCulture);

                            // NewValue holds the server-formatted date, or for a status change the
                            // comment.
                            await MilestoneOfflineRep.insertDataAsync(new MilestonesOfflineTable
                            {
                                PWO_Id = CurrentPWO_Id,
                                Action = action,
                                CurrentStatus = current_status,
                                NewValue = action == "Status" ? item.Comment : actual_date,
                                Subco_WO_Milestone_Id = item.Subco_SR_WO_Milestone_Id
                            });

                            // The local copy is updated so the reload below shows the edit while
                            // offline. Its status is set from current_status, which is "Done" or
                            // the edited status, and the comment is stored with it.
                            MilestoneModel updatedMilestone = MilestoneRepository.searchFor(ms => ms.Subco_SR_WO_Milestone_Id == item.Subco_SR_WO_Milestone_Id).FirstOrDefault();

                            // If no local row has this id, only the pending row is written.
                            if (updatedMilestone != null)
                            {
                                updatedMilestone.Status = current_status;
                                // The string Actual_Date is stored, not Actual_Date_DT.
                                updatedMilestone.Actual_Date = item.Actual_Date;
                                updatedMilestone.Comment = item.Comment;

                                await MilestoneRepository.editDataAsync(updatedMilestone);
                            }
                        }

                        App.HideLoading();

                        // The reload runs before the alert, so the list shows the saved edits as
                        // the new baseline.
                        fetchData(CurrentPWO_Id);
                        await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.SavedToOffline, AppResources.OK);
                    }
                }

                App.HideLoading();
                EnableAllActions = true;
            }
            catch (Exception ex)
            {
                App.HideLoading();
                EnableAllActions = true;
                await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.AtlasServerConnectionFailed, AppResources.OK);
            }
        }

        /// <summary>
        /// Returns the live items whose Actual_Date, Status or Comment differs from the copy at the
        /// same index. For example, if only the third item's comment was edited, the list holds
        /// just that item. Both lists must keep the order and length fetchData gave them.
        /// </summary>
        private List<MilestoneModel> ReadChangesList()
        {
            List<MilestoneModel> ChangedItemsList = new List<MilestoneModel>();

            for(int i = 0; i < Milestones.Count; i++)
            {
                MilestoneModel oldMilestone = OldMilestones[i];
                MilestoneModel currMilestone = Milestones[i];

                if (oldMilestone.Actual_Date != currMilestone.Actual_Date || 
                    oldMilestone.Status != currMilestone.Status || oldMilestone.Comment != currMilestone.Comment)
                {
                    ChangedItemsList.Add(currMilestone);
                }
            }

            return ChangedItemsList;
        }

        #endregion
    }
}
