/*
 * Loads the activities of one project service within a work order for display, and sets
 * EmptyValues when there are none. The constructor stores the id and name, then starts
 * populateInfo without awaiting it, so Activities and EmptyValues arrive later through
 * property-change notifications. Activities come from the service manager when online mode is
 * requested and the device is connected; otherwise they come from the local
 * ServiceActivityRepository. Either way they are then filtered to the given project-service id.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;
using AlnoVik.MvvM.Models;
using AlnoVik.ServiceManager;
using AlnoVik.Resx;

namespace AlnoVik.MvvM.ViewModels
{
	public class ProjectServiceActivityViewModel :ViewModelBase
    {
        #region *** Properties ***
        public int PWO_ID { get; set; }
        List<ActivityModel> _activities { get; set; }
        public List<ActivityModel> Activities
        {
            get
            {
                return _activities;
            }
            set
            {
                _activities = value;
                RaisePropertyChanged(() => Activities);
            }
        }
        bool _EmptyValues { get; set; }
        public bool EmptyValues
        {
            get
            {
                return _EmptyValues;
            }
            set
            {
                _EmptyValues = value;
                RaisePropertyChanged(() => EmptyValues);
            }
        }

        string _Service_Name { get; set; }
        public string Service_Name
        {
            get
            {
                return _Service_Name;
            }
            set
            {
                _Service_Name = value;
                RaisePropertyChanged(() => Service_Name);
            }
        }

        /// <summary>
        /// Created per instance and used only on the offline path.
        /// </summary>
        ServiceActivityRepository woActivitiesRepo = new ServiceActivityRepository();
        #endregion

        public ProjectServiceActivityViewModel(int PWO_Id, String Service_Name, int Project_Services_Id, bool Is_Online_Mode)
        {
            PWO_ID = PWO_Id;
            this.Service_Name = Service_Name;
            populateInfo(PWO_Id, Project_Services_Id,Is_Online_Mode);
        }

        async private void populateInfo(int PWO_Id, int Project_Services_Id, bool Is_Online_Mode)
        {
            try
            {
                App.ShowLoading();

                // This local shadows the backing field, so only the Activities setter below
                // publishes results.
                List<ActivityModel> _activities = null;
                if (Is_Online_Mode && Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    _activities = await AlnoVik.ServiceManager.WOProjectServices_ServiceManager.ReadWorkOrderProjectServiceActivities(PWO_Id);
                }
                else
                {
                    _activities = woActivitiesRepo.searchFor(sr => sr.PWO_Id == PWO_Id);
                }

                // If the source returns null, Activities keeps its previous value, which is null
                // on first load, so EmptyValues becomes true.
                if (_activities != null)
                    Activities = _activities.Where(ps => ps.PROJECT_SERVICES_ID == Project_Services_Id).ToList();

                if (Activities == null || Activities.Count == 0)
                {
                    EmptyValues = true;
                }
                else
                {
                    EmptyValues = false;
                }
                App.HideLoading();
            }
            catch (Exception)
            {
                App.HideLoading();
            }
        }
    }
}
