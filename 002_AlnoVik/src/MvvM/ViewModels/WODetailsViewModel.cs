using AlnoVik.MvvM.Models;
using AlnoVik.ServiceManager;
using GalaSoft.MvvmLight;
using Plugin.Connectivity;
using System;
using System.Linq;

namespace AlnoVik.MvvM.ViewModels
{
    /// <summary>
    /// Work Order, Work Order Milestones, Document View model , Contingency and Misc 
    /// </summary>
    public class WODetailsViewModel : ViewModelBase
    {
        /// <summary>
        /// Work Order View model 
        /// </summary>
        private WorkOrderModel _woInfo { get; set; }
        public WorkOrderModel WOInfo
        {
            get
            {
                return _woInfo;
            }
            set
            {
                _woInfo = value;
                RaisePropertyChanged(() => WOInfo);
            }
        }
        /// <summary>
        /// Is Mobile offline or Online mode 
        /// </summary>
        private bool Is_Online_Mode { get; set; }

        /// <summary>
        /// Work Order Repository , Local DB 
        /// </summary>
        private WorkOrderRepository _WorkOrderRepository = new WorkOrderRepository();

        /// <summary>
        /// Work Order details View model constructor
        /// </summary>
        /// <param name="PWO_Id"></param>
        /// <param name="Is_Online_Mode"></param>
        public WODetailsViewModel(int PWO_Id, bool Is_Online_Mode)
        {
            // Async void call; the constructor returns before WOInfo is set and the view updates
            // through RaisePropertyChanged.
            populateInfo(PWO_Id, Is_Online_Mode);
        }

        /// <summary>
        /// Bind Work Order screen , if mobile is in online mode we will get it from Online DB
        /// unless we will get it from Local DB 
        /// </summary>
        /// <param name="PWO_Id"></param>
        /// <param name="Is_Online_Mode"></param>
        private async void populateInfo(int PWO_Id, bool Is_Online_Mode)
        {
            try
            {
                App.ShowLoading();
                // Same source rule as the site screen: online only when requested and connected,
                // else the local database, where an uncached work order yields null.
                if (Is_Online_Mode && CrossConnectivity.Current.IsConnected)
                {
                    // Unlike the site screen, the online result is not written to the local
                    // database here.
                    WOInfo = await WorkOrderServiceManager.ReadWOInfo(PWO_Id);
                }
                else
                {
                    WOInfo = _WorkOrderRepository.searchFor(wo => wo.PWO_Id == PWO_Id).FirstOrDefault();
                }
                App.HideLoading();
            }
            catch (Exception e1)
            {
                // Errors are swallowed after hiding the indicator, so WOInfo keeps its previous
                // value, null on first load.
                App.HideLoading();
            }

        }
    }
}
