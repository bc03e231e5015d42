/*
 * Backs the page that records a contingency (a failure plus a requested extra service) against one
 * work order. The constructor loads the work order's failing project services, either from
 * ContingencyServiceManager or from the local repository when offline or disconnected.
 * CheckAvaiblity and SelectProjectServicesSlip then preselect a project service and load its
 * activities, and these selections drive CheckIsVisible. AddContingencyEvent checks the status and
 * the inputs, then either posts the contingency to the server or queues it locally. A queued
 * contingency gets a sync-log entry, a pending row and a display row that share one local ID.
 */
using AlnoVik.Configuration;
using AlnoVik.DependencyServices.DeviceInfo;
using AlnoVik.DL.SQLite.Tables;
using AlnoVik.Enums;
using AlnoVik.MvvM.Models;
using AlnoVik.Resx;
using AlnoVik.ServiceManager;
using AlnoVik.Sync;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace AlnoVik.MvvM.ViewModels
{
	/// <summary>
	/// Every setter below notifies the view through ViewModelBase.RaisePropertyChanged, using a
	/// lambda that names the property.
	/// </summary>
	public class AddContingencyViewModel : ViewModelBase
	{

		private bool _CheckIsVisibleProjectService;
		/// <summary>
		/// Set to true in the constructor and cleared once an activity has been preselected from
		/// the slip name; CheckIsVisible shows its control only while this is true.
		/// </summary>
		public bool CheckIsVisibleProjectService
		{
			get { return _CheckIsVisibleProjectService; }
			set {

				_CheckIsVisibleProjectService = value;

				RaisePropertyChanged(() => CheckIsVisibleProjectService);

			}
		}

		private DateTime? _PropertyMaximumDate { get; set; }
		/// <summary>
		/// Upper bound for the failure date picker, fixed to the moment the page was built.
		/// </summary>
		public DateTime? PropertyMaximumDate { get { return _PropertyMaximumDate; }
		set
		{
			_PropertyMaximumDate = value;
			RaisePropertyChanged(() => PropertyMaximumDate);
		}
	  }


	private DateTime? _PropertyMinimumDate { get; set; }
	/// <summary>
	/// Lower bound for the failure date picker; Convert.ToDateTime parses the literal with the
	/// current culture.
	/// </summary>
	public DateTime? PropertyMinimumDate
	{
		get { return _PropertyMinimumDate; }
		set
		{
			_PropertyMinimumDate = value;
			RaisePropertyChanged(() => PropertyMinimumDate);
		}
	}

	#region Contangency Type Services Work


	private List<SRFailureTYPESNAME> _PickerDataContangencyType { get; set; }
	public List<SRFailureTYPESNAME> PickerDataContangencyType
	{
		get { return _PickerDataContangencyType; }
		set
		{
			_PickerDataContangencyType = value;
			RaisePropertyChanged(() => PickerDataContangencyType);
		}
	}

	private SRFailureTYPESNAME _SelectedFailerType { get; set; }
	public SRFailureTYPESNAME SelectedFailerType
	{
		get { return _SelectedFailerType; }
		set
		{
			_SelectedFailerType = value;
			RaisePropertyChanged(() => SelectedFailerType);
		}
	}
		#endregion

		#region Contangency Project Services
	private List<FailerProjectServices> _PickerDataContangencyFailerProjectServices { get; set; }
		public List<FailerProjectServices> PickerDataContangencyFailerProjectServices
		{
			get { return _PickerDataContangencyFailerProjectServices; }
			set
			{
				_PickerDataContangencyFailerProjectServices = value;
				RaisePropertyChanged(() => PickerDataContangencyFailerProjectServices);
			}
		}

		private FailerProjectServices _SelectPickerDataContangencyFailerProjectServices { get; set; }
		/// <summary>
		/// Also raises CheckIsVisible, because that getter depends on this selection and has no
		/// notification of its own.
		/// </summary>
		public FailerProjectServices SelectPickerDataContangencyFailerProjectServices
		{
			get { return _SelectPickerDataContangencyFailerProjectServices; }
			set
			{
				_SelectPickerDataContangencyFailerProjectServices = value;
				RaisePropertyChanged(() => SelectPickerDataContangencyFailerProjectServices);
				RaisePropertyChanged(() => CheckIsVisible);
			}
		}

		#endregion

		public ICommand PickerSelectedIndexChanged { get; set; }

		#region All Services

		private List<GetAllService> _PickerDataGetAllServices { get; set; }
		public List<GetAllService> PickerDataGetAllServices
		{
			get { return _PickerDataGetAllServices; }
			set
			{
				_PickerDataGetAllServices = value;
				RaisePropertyChanged(() => PickerDataGetAllServices);
			}
		}

		private SelectService _SelectPickerDataGetAllServices { get; set; }
		public SelectService SelectPickerDataGetAllServices
		{
			get { return _SelectPickerDataGetAllServices; }
			set
			{

				_SelectPickerDataGetAllServices = value;
				RaisePropertyChanged(() => SelectPickerDataGetAllServices);
			}
		}

		#endregion

		#region Active Service


		private List<ActivityModel> _OfflinePickerDataGetFailingActivityService { get; set; }
		/// <summary>
		/// Holds the raw local rows; the picker binds to PickerDataGetFailingActivityService, which
		/// is built from these rows.
		/// </summary>
		public List<ActivityModel> OfflinePickerDataGetFailingActivityService
		{
			get { return _OfflinePickerDataGetFailingActivityService; }
			set
			{
				_OfflinePickerDataGetFailingActivityService = value;
				RaisePropertyChanged(() => OfflinePickerDataGetFailingActivityService);
			}
		}

		private List<ActivityServices> _PickerDataGetFailingActivityService { get; set; }
		public List<ActivityServices> PickerDataGetFailingActivityService
		{
			get { return _PickerDataGetFailingActivityService; }
			set
			{
				_PickerDataGetFailingActivityService = value;
				RaisePropertyChanged(() => PickerDataGetFailingActivityService);
			}
		}


		private ActivityServices _SelectPickerDataGetFailingActivityService { get; set; }
		public ActivityServices SelectPickerDataGetFailingActivityService
		{
			get { return _SelectPickerDataGetFailingActivityService; }
			set
			{

				_SelectPickerDataGetFailingActivityService = value;
				RaisePropertyChanged(() => SelectPickerDataGetFailingActivityService);
			}
		}


		private bool _CheckIsVisible { get; set; }
		/// <summary>
		/// The getter recomputes the value on every read, so a value written through the setter is
		/// replaced on the next read. Any slip name other than "", including null, hides the
		/// control. With an empty slip name, it shows only when a project service is selected and
		/// CheckIsVisibleProjectService is true.
		/// </summary>
		public bool CheckIsVisible {
			get {

				if (ProjectServiceSlipName != "")
					_CheckIsVisible = false;
				else
					_CheckIsVisible = SelectPickerDataContangencyFailerProjectServices != null && CheckIsVisibleProjectService ? true : false;

				return _CheckIsVisible;
			}
			set
			{
				_CheckIsVisible = value;
			} 

		}

		#endregion

		public string _Service_Ref { get; set; }
		public string Service_Ref
		{
			get {
				return _Service_Ref;
			}
			set {

				_Service_Ref = value;
				RaisePropertyChanged(() => Service_Ref);
			}

		}

		private string _DateFailer;
		/// <summary>
		/// Holds the failure date in AppConfiguration.ServerDateFormat and is written only by the
		/// DateFailerSelected setter; a null value reads as "".
		/// </summary>
		public string DateFailer
		{
			get { if (string.IsNullOrEmpty(_DateFailer))
					return "";
				else
					return _DateFailer; }
			set { _DateFailer = value; }
		}

		private DateTime? _DateFailerSelected { get; set; }
		/// <summary>
		/// The getter ignores _DateFailerSelected and rebuilds the date by parsing _DateFailer. A
		/// single set writes three forms: the picker value, DateSetLocal as month/day/four-digit
		/// year, and _DateFailer in the server format. Clearing the date to null leaves _DateFailer
		/// as "", so the getter then returns null.
		/// </summary>
		public DateTime? DateFailerSelected
		{
			get
			{
				if (string.IsNullOrEmpty(_DateFailer))
					return null;

				var date = DeviceInfo.ConvertToShortDateTime(_DateFailer);
				return date;
			}
			set
			{
				_DateFailerSelected = value;
				DateSetLocal = value?.ToString("MM/dd/yyyy");
				_DateFailer = value.HasValue ? value.Value.ToString(AppConfiguration.ServerDateFormat) : "";
				RaisePropertyChanged(() => DateFailerSelected);
			}
		}

		/// <summary>
		/// This month/day/year string is the date that AddContingencyEvent sends to the server and
		/// to the offline queue.
		/// </summary>
		public string DateSetLocal { get; set; }

		private string _QuantintyValue { get; set; }
		public string QuantintyValue
		{
			get { return _QuantintyValue; }
			set
			{
				_QuantintyValue = value;
				RaisePropertyChanged(() => QuantintyValue);
			}
		}

		private string _NokiaComment { get; set; }
		public string NokiaComment
		{
			get { return _NokiaComment; }
			set
			{
				_NokiaComment = value;
				RaisePropertyChanged(() => NokiaComment);
			}
		}

		public int Current_PWO_ID { get; set; }
		public string PWO_REF { get; set; }
		/// <summary>
		/// Even when true, each load and each save still checks live connectivity and falls back to
		/// the local path if there is none.
		/// </summary>
		public bool Is_Online_Mode { get; set; }

		/// <summary>
		/// Non-empty when the page opens for a known slip; it then hides the selection controls and
		/// names the activity to preselect.
		/// </summary>
		public string  ProjectServiceSlipName { get; set; }
		public string ProjectServiceRef { get; set; }

		public string InternalStatus { get; set; }

		public ICommand CommandAddContingency { get; set; }
		public ICommand CommandClearContingency { get; set; }

		private List<ContingencyModel> _Contingencies { get; set; }
		public List<ContingencyModel> Contingencies
		{
			get { return _Contingencies; }
			set
			{
				_Contingencies = value;
				RaisePropertyChanged(() => Contingencies);
			}
		}

		private ContingencyModel _Contingency { get; set; }
		public ContingencyModel Contingency
		{
			get { return _Contingency; }
			set
			{
				_Contingency = value;
				RaisePropertyChanged(() => Contingency);
			}
		}

		/// <summary>
		/// Shared by the offline add path: it supplies existing IDs for the new local ID and stores
		/// the display row.
		/// </summary>
		WOContingencyServiceRepository _ContingencyRepository = new WOContingencyServiceRepository();
		/// <summary>
		/// The fields are assigned before the load starts because the load reads Is_Online_Mode and
		/// ProjectServiceSlipName. On the offline path the whole load runs before the commands
		/// below are created.
		/// </summary>
		public AddContingencyViewModel(int PWO_ID, string Project_Service_Ref, string Project_Service_Slip_Name, string PWO_Ref, bool Is_Online_Mode,string InternalStatus)
		{

			PropertyMaximumDate = DateTime.Now;
			PropertyMinimumDate = Convert.ToDateTime("1/1/1900");

			CheckIsVisible = false;

			// Starts true so that CheckIsVisible can show controls once a project service is
			// selected.
			CheckIsVisibleProjectService = true;

			this.Current_PWO_ID = PWO_ID;
			this.PWO_REF = PWO_Ref;
			this.Is_Online_Mode = Is_Online_Mode;
			this.InternalStatus = InternalStatus;
			this.ProjectServiceSlipName = Project_Service_Slip_Name;
			// async void call that is not awaited; online, the constructor returns while the
			// server read is still pending.
			asncContingencyFailerProjectServices(PWO_ID, Project_Service_Ref, Project_Service_Slip_Name);

			// SelectedServiceEvent loads the activities of the chosen project service the first
			// time a picker index changes.
			PickerSelectedIndexChanged = new Command(SelectedServiceEvent);
			CommandAddContingency = new Command(AddContingencyEvent);
		}


		/// <summary>
		/// Each branch hides the loading indicator before its alert, and the final HideLoading
		/// covers any path that reaches the end. After a server or local save the page is popped,
		/// whatever message was shown.
		/// </summary>
		public async void AddContingencyEvent()
		{
			App.ShowLoading();

			// Taken from DateSetLocal (month/day/year), not from DateFailer, so both the server
			// and the local queue receive that format.
			var DateFailureNew = this.DateSetLocal;

			
			// Work orders whose status is Assigned or RejectedByTech are refused with
			// WO_NotAccepted before any input is checked.
			if (InternalStatus != eSubcoInternalStatus.Assigned && InternalStatus != eSubcoInternalStatus.RejectedByTech)
			{
                // All four picker selections, the date and the quantity text must be set; any null
                // gives the ValidationContingency message.
                if ( DateFailerSelected != null && !string.IsNullOrEmpty(this.Current_PWO_ID.ToString()) && SelectPickerDataContangencyFailerProjectServices!=null  && SelectPickerDataGetFailingActivityService!=null && SelectPickerDataGetAllServices!=null &&  QuantintyValue!=null  && SelectedFailerType!=null ) {

                   

                    // Rejects only text made purely of ASCII letters, for example "abc". Mixed
                    // text such as "1a" passes this check and is caught by the parse below.
                    if (!Regex.IsMatch(QuantintyValue, @"^[a-zA-Z]+$"))
                    {
                        int quantity;
                        // The quantity must parse as an int and be above zero: "12" continues,
                        // while "0", "-3" and "1a" give ContingencyQuantityError.
                        if (int.TryParse(QuantintyValue, out quantity) && quantity > 0)
                        {

                            // A null comment is sent as "" so that the server call and the local
                            // queue always get a string.
                            var comment = "";
                            if (NokiaComment != null)
                            {
                                comment = NokiaComment;
                            }

                            // With online mode on but no connection, this uses the same local path
                            // as offline mode.
                            if (Is_Online_Mode)
                            {
                                var successInsertFailureUpdate = "SuccessInsert_FailureUpdate";
								var successInsertSuccessUpdate = "SuccessInsert_SuccessUpdate";
                                // Connectivity is read again here, at save time, not taken from
                                // page load.
                                if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                                {

                                    // The quantity goes to the server as the original text, while
                                    // the local paths pass it through Convert.ToInt32.
                                    var Message = 	await AsyncAddContingency(CurrentUser.Email, SelectPickerDataContangencyFailerProjectServices.Project_Services_ID.ToString(), SelectPickerDataGetFailingActivityService.Project_Services_Slip_ID.ToString(), DateFailureNew, SelectPickerDataGetAllServices.Service_ID.ToString(), QuantintyValue, comment, SelectedFailerType.SR_Failure_TYPES_ID ,this.Current_PWO_ID.ToString());
									// Only these two exact replies count as success. The ""
									// returned after a refused CanTechDoAction matches neither and
									// does not contain "not assigned", so it ends in
									// ContingencyError.
									if (Message == successInsertFailureUpdate || Message == successInsertSuccessUpdate)
									{
										App.HideLoading();
										await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.Contingencysuccessfully , AppResources.OK);
									}
									else if (Message.ToLower().Contains("not assigned"))
									{
										// A reply containing "not assigned", in any letter case,
										// removes this work order from the local store before the
										// alert is shown.
										await OfflineDBDataManager.DeleteWorkOrderFromOffline(Current_PWO_ID, 1);
										App.HideLoading();
										await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.TechNotAssigned , AppResources.OK);
									}
									else
									{
										App.HideLoading();
										await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.ContingencyError , AppResources.OK);
									}
                                }
                                else
                                {
                                    // AddContingencyOffline is async void and is not awaited, so
                                    // the alert and the pop below can run before its queued rows
                                    // are written.
                                    AddContingencyOffline(CurrentUser.Email, SelectPickerDataContangencyFailerProjectServices.Project_Services_ID.ToString(), SelectPickerDataGetFailingActivityService.Project_Services_Slip_ID.ToString(), DateFailureNew, SelectPickerDataGetAllServices.Service_ID.ToString(), Convert.ToInt32(QuantintyValue), comment, SelectedFailerType.SR_Failure_TYPES_ID, this.Current_PWO_ID.ToString());
									App.HideLoading();
									await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.ContingencysuccessfullyOffline , AppResources.OK);
                                }
								

                            }
                            else
                            {
                                AddContingencyOffline(CurrentUser.Email, SelectPickerDataContangencyFailerProjectServices.Project_Services_ID.ToString(), SelectPickerDataGetFailingActivityService.Project_Services_Slip_ID.ToString(), DateFailureNew, SelectPickerDataGetAllServices.Service_ID.ToString(), Convert.ToInt32(QuantintyValue), comment, SelectedFailerType.SR_Failure_TYPES_ID, this.Current_PWO_ID.ToString());
								App.HideLoading();
								await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.ContingencysuccessfullyOffline, AppResources.OK);
                            }

                            // Runs after every save attempt, including the error and not-assigned
                            // replies; the validation failures above stay on the page.
                            await App.Master.Detail.Navigation.PopAsync();
							
                        }
                        else
                        {
							App.HideLoading();
							await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.ContingencyQuantityError , AppResources.OK);
                        }
                    }
                    else
                    {
						App.HideLoading();
						await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.CharQuantityValue,  AppResources.OK);
                    }
                }
				else
				{
					App.HideLoading();
					await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.ValidationContingency ,AppResources.OK);
				}
			}
			else
			{
				App.HideLoading();
				await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.WO_NotAccepted , AppResources.OK);
			}
			// Calls HideLoading again after whichever branch ran.
			App.HideLoading();

		}

		/// <summary>
		/// Loads activities only while none is selected, so a reselection after the first load does
		/// not reload or replace the activity list.
		/// </summary>
		public void SelectedServiceEvent()
		{
			if (SelectPickerDataGetFailingActivityService == null)
			{
				SelectProjectServicesSlip();
			}
		}

		/// <summary>
		/// Fills the project-service picker. Both branches end in CheckAvaiblity, which may
		/// preselect a service from the reference passed to the constructor.
		/// </summary>
		public async void asncContingencyFailerProjectServices(int PWO_Id, string Project_Service_Ref, string Project_Service_Slip_Name)
		{
			App.ShowLoading();
			if (Is_Online_Mode)
			{
				if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
				{
					// Awaited on the calling thread, so PropertyChanged is raised there; a failed read
					// leaves the pickers as they were.
					try
					{
						PickerDataContangencyFailerProjectServices = await ContingencyServiceManager.ReadContingencyFailerProjectServices(PWO_Id);
						CheckAvaiblity(Project_Service_Ref, Project_Service_Slip_Name);
					}
					catch (Exception)
					{
					}
				}
				else
				{
					asncContingencyFailerProjectServicesOffline(PWO_Id, Project_Service_Ref, Project_Service_Slip_Name);
				}
			}
			else
			{
				asncContingencyFailerProjectServicesOffline(PWO_Id, Project_Service_Ref, Project_Service_Slip_Name);
			}
			// On the offline path everything above runs synchronously. On the online path this
			// line runs only after the read finishes.
			App.HideLoading();
		}

		/// <summary>
		/// Online, the activity list comes from the server; otherwise it comes from the local copy.
		/// Unlike the project-service load, this server read has no try/catch.
		/// </summary>
		public async void asncGetFailingActivityServiceView(string Project_Services_ID, string Project_Service_Slip_Name)
		{
			App.ShowLoading();
			if (Is_Online_Mode)
			{
				if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
				{
					PickerDataGetFailingActivityService = await ContingencyServiceManager.GetFailingActivityService(Project_Services_ID);
					// With a slip name and no activity chosen yet, the activity whose name equals
					// the slip name is selected and both controls are hidden. Find gives null when
					// no name matches.
					if (Project_Service_Slip_Name != null && Project_Service_Slip_Name != "" && SelectPickerDataGetFailingActivityService == null)
					{
						SelectPickerDataGetFailingActivityService = PickerDataGetFailingActivityService.Find(ft => ft.Activity == Project_Service_Slip_Name);
						CheckIsVisible = false;
						CheckIsVisibleProjectService = false;
					}
					else
					{
						CheckIsVisible = true;
					}
				}
				else
				{
					asncGetFailingActivityServiceViewOffline(Project_Services_ID, Project_Service_Slip_Name);
				}
			}
			else
			{
				asncGetFailingActivityServiceViewOffline(Project_Services_ID, Project_Service_Slip_Name);
			}
			App.HideLoading();
		}

		/// <summary>
		/// Runs only when both the reference and the slip name differ from "". It selects the
		/// project service whose reference matches, and that setter refreshes CheckIsVisible.
		/// </summary>
		public async void CheckAvaiblity(string Project_Service_Ref, string Project_Service_Slip_Name)
		{
			if (Project_Service_Ref != "" && Project_Service_Slip_Name != "")
			{
				var projectService = PickerDataContangencyFailerProjectServices.Find(ft => ft.PROJECT_SERVICES_REF == Project_Service_Ref);
				CheckIsVisible = false;
				SelectPickerDataContangencyFailerProjectServices = projectService;
				// When offline or disconnected, the activities load right away. Online and
				// connected, loading them is left to SelectedServiceEvent.
				if (!Is_Online_Mode || !Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
				{
					SelectProjectServicesSlip();
				}
			}
		}

		/// <summary>
		/// Does nothing unless a project service is selected and no activity is selected. That
		/// keeps an activity that was already preselected from being replaced.
		/// </summary>
		private void SelectProjectServicesSlip()
		{
			if (SelectPickerDataContangencyFailerProjectServices != null)
			{
				if (SelectPickerDataContangencyFailerProjectServices.Project_Services_ID.ToString() != null && SelectPickerDataGetFailingActivityService == null)
				{
					var Project_Service = SelectPickerDataContangencyFailerProjectServices.Project_Services_ID.ToString();
					asncGetFailingActivityServiceView(Project_Service, ProjectServiceSlipName);
					// Set right after the activity load starts; on the online path the load may
					// still be pending at this point.
					Service_Ref = SelectPickerDataContangencyFailerProjectServices.PROJECT_SERVICES_REF;
				}
			}
		}


		/// <summary>
		/// Asks the server whether the technician may act on this work order before posting. A
		/// refusal shows SubcoNotAuthorized and returns "". PWO_ID must be numeric for int.Parse,
		/// which holds here because the caller passes Current_PWO_ID.ToString().
		/// </summary>
		public async Task<string> AsyncAddContingency(string CREATOR_EMAIL, string Project_Service_ID, string Project_Service_Slip_ID, string Failure_Date, string Requested_additional_service,
			string QTY, string Subco_comment, string Failure_Type, string PWO_ID)
		{
			App.ShowLoading();
			if (await SubcoServiceManager.CanTechDoAction(int.Parse(PWO_ID)))
				return await ContingencyServiceManager.AddWOContingency(CREATOR_EMAIL, Project_Service_ID,
				 Project_Service_Slip_ID, Failure_Date, Requested_additional_service, QTY, Subco_comment, Failure_Type, PWO_ID);
			else
				await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.SubcoNotAuthorized, AppResources.OK);
			// Reached only on the refusal path; a successful post returns before this line.
			App.HideLoading();
			return "";
		}
		// Offline API
		private void asncContingencyFailerProjectServicesOffline(int PWO_Id, string Project_Service_Ref, string Project_Service_Slip_Name)
		{
			var FailerProjectServicesDB = new FailerProjectServiceViewRepository();
			if (FailerProjectServicesDB != null)
			{
				// Reads the locally stored project services for this work order, then applies the
				// same preselection as the online path.
				PickerDataContangencyFailerProjectServices = FailerProjectServicesDB.searchFor(m => m.PWO_ID == PWO_Id);
				CheckAvaiblity(Project_Service_Ref, Project_Service_Slip_Name);
			}
		}

		/// <summary>
		/// Gives the local path the same result as the online activity load, including the
		/// preselection by slip name and the visibility flags.
		/// </summary>
		private void asncGetFailingActivityServiceViewOffline(string Project_Services_ID, string Project_Service_Slip_Name)
		{

			var ActivityServiceDB = new ServiceActivityRepository();
			var intProject_Services_ID = int.Parse(Project_Services_ID);
			// The ID string comes from Project_Services_ID.ToString() in
			// SelectProjectServicesSlip, so int.Parse receives a numeric value.
			OfflinePickerDataGetFailingActivityService = ActivityServiceDB.searchFor(sa => sa.PROJECT_SERVICES_ID == intProject_Services_ID);
			var localList = new List<ActivityServices>();
			foreach (var item in OfflinePickerDataGetFailingActivityService)
			{
				// Converts each local ActivityModel into the ActivityServices type the picker
				// binds to; the slip reference is filled from PROJECT_SERVICES_REF.
				ActivityServices local = new ActivityServices();
				local.Project_Services_Slip_ID = item.Project_Services_Slips_ID;
				local.Project_Services_ID = item.PROJECT_SERVICES_ID;
				local.PWO_ID = item.PWO_Id;
				local.Project_Services_Slip_Ref = item.PROJECT_SERVICES_REF;
				local.Activity = item.Activity_Name;
				localList.Add(local);
			}
			PickerDataGetFailingActivityService = localList;
			if (Project_Service_Slip_Name != null && Project_Service_Slip_Name != "" && SelectPickerDataGetFailingActivityService == null)
			{
				var activity = PickerDataGetFailingActivityService.Find(ft => ft.Activity == Project_Service_Slip_Name);
				SelectPickerDataGetFailingActivityService = activity;
				CheckIsVisible = false;
				CheckIsVisibleProjectService = false;
			}
			else
			{
				CheckIsVisible = true;
			}
		}

		#region -------------------Contingency Add in offline ----------------
		/// <summary>
		/// Records the action in the sync log, queues the request in AddContingencySyncTable and
		/// stores a display row through _ContingencyRepository, in that order.
		/// </summary>
		public async void AddContingencyOffline(string thisCREATOR_EMAIL, string thisProject_Service_ID, string thisProject_Service_Slip_ID, string thisFailure_Date, string thisRequested_additional_service,
		int thisQTY, string thisSubco_comment, string thisFailure_Type, string thisPWO_ID)
		{
			// Logs an AddContingency entry against this work order, with its reference, in the
			// sync log.
			await SyncLogBase.SaveLog(new WOSyncLog
			{
				PWO_Id = Current_PWO_ID,
				CurrentAction = ePWOActions.AddContingency,
				PWO_Ref = this.PWO_REF
			});

			var thisContingncy = new AddContingencyRepository();
			// The local ID is one above every ID held by a queued row or a listed row, so it is
			// never reused. The same ID goes on the queued row and on the display row below,
			// which links the two.
			var lastID = thisContingncy.GetAll().Select(c => c.ContingencyID).Concat(_ContingencyRepository.GetAll().Select(c => c.ContingencyID)).DefaultIfEmpty(0).Max() + 1;


			// For example, with queued IDs 3 and 7 and listed ID 5 the new ID is 8; with both
			// stores empty, DefaultIfEmpty(0) gives 1. The row also records the signed-in user's
			// ID.
			thisContingncy.insertData(new AddContingencySyncTable
			{
				CREATOR_EMAIL = thisCREATOR_EMAIL,
				Project_Service_ID = thisProject_Service_ID,
				Project_Service_Slip_ID = thisProject_Service_Slip_ID,
				Failure_Date = thisFailure_Date,
				Requested_additional_service = thisRequested_additional_service,
				QTY = thisQTY,
				Subco_comment = thisSubco_comment,
				Failure_Type = thisFailure_Type,
				PWO_ID = thisPWO_ID,
				ContingencyID = lastID,
				LoginId = CurrentUser.UserId
			});


			// The display row shows the date in the server format from DateFailer, while the
			// queued row keeps the month/day/year form.
			thisFailure_Date = DateFailer;
			Contingencies = new List<ContingencyModel>();
			// Contingencies is replaced by a list that holds only this new row, marked "Created
			// Offline", with the comment filed under Nokia_Comment and the local ID shared with
			// the queued row.
			Contingencies.Add(new ContingencyModel
			{
				Failing_Service_Reference = SelectPickerDataContangencyFailerProjectServices.PROJECT_SERVICES_REF,
				Failing_Service_Name = SelectPickerDataContangencyFailerProjectServices.Service_Name,
				Failure_date = thisFailure_Date,
				Requested_service = SelectPickerDataGetAllServices.Service_Name,
				Subco_Comment = "",
				Nokia_Comment = NokiaComment == null ? "" : NokiaComment,
				QTY = thisQTY,
				Failure_Type = SelectedFailerType.SR_Failure_TYPES_NAME,
				PWO_ID = Convert.ToInt32(thisPWO_ID),
				ContingencyStatus = true,
				Status = "Created Offline",
				ContingencyID = lastID
			});

			// Stores the one-row list through the same repository whose IDs were used to compute
			// lastID.
			await _ContingencyRepository.WOContingencyServicesync(Contingencies);

		}
		#endregion

	}
}
