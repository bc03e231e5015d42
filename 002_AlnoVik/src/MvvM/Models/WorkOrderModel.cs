/*
 * Holds one work order's server fields, its local offline flags and the related lists the pages
 * show. Only the plain properties become SQLite columns; the members marked Ignore (the status
 * colours, the lists and the site) live only in memory. A row read back from the cache therefore
 * has them null or default until other code fills them again. The class derives from
 * ViewModelBase, but its auto properties raise no change notice of their own.
 */
using System;
using System.Collections.Generic;
using Atlas.Models;
using GalaSoft.MvvmLight;
using SQLite;
using Xamarin.Forms;

namespace AlnoVik.MvvM.Models
{
    /// <summary>
    /// A work order as the server sends it, cached in SQLite under a local auto key; the
    /// Is_* flags are local.
    /// </summary>
    public class WorkOrderModel : ViewModelBase
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        /// <summary>
        /// The order's own identifier, which the other offline models (documents, scopes, sites,
        /// item links) carry as PWO_Id to point back to it; ID is only this table's row key.
        /// </summary>
        public int PWO_Id { get; set; }
        public string WO_Ref { get; set; }
        public string PWO_Status { get; set; }
        public string Project_Name { get; set; }
        public string Customer_Name { get; set; }
        public string Contact_email { get; set; }
        public int? Master_Missions_ID { get; set; }
        public string Site_A_ID { get; set; }
        public string Site_B_ID { get; set; }
        public string Site_A { get; set; }
        public string Site_B { get; set; }

        /// <summary>
        /// Compared with the eSubcoInternalStatus constants.
        /// </summary>
        public string Internal_Status { get; set; }
        public string Internal_Status_Display { get; set; }
        /// <summary>
        /// Colours are not stored as columns, so they must be worked out again from Internal_Status
        /// each time a cached row is shown.
        /// </summary>
        [Ignore]
        public Color Internal_Status_Color { get; set; }
        [Ignore]
        public Color Internal_Status_BackColor { get; set; }

        /// <summary>
        /// The dates come as text, with nullable DateTime copies beside them; null in the _2 fields
        /// means no date.
        /// </summary>
        public string Start_Date_DT { get; set; }
        public string End_Date_DT { get; set; }
        public string Acceptance_Date { get; set; }
        public string Received_Date { get; set; }
        public DateTime? Start_Date_DT_2 { get; set; }
        public DateTime? Assigned_Date_DT_2 { get; set; }

        public bool Is_Online_Mode { get; set; }
        public bool Is_Available_Offline { get; set; }
        public bool Manually_Set_Offline { get; set; }

        // Read by OfflineDBDataManager.SaveWorkOrderOffline.
        public int? MastermissionId { get; set; }
        public int? SiteId { get; set; }
        public int? Company_Id { get; set; }
        public int? SiteContactId { get; set; }
        public int? mission_id { get; set; }
        public string SiteDescription { get; set; }
        /// <summary>
        /// None of these lists are stored in the cache table; after a load from SQLite they are
        /// null until refilled.
        /// </summary>
        [Ignore]
        public List<MilestoneModel> Milestones { get; set; }
        [Ignore]
        public List<MiscellaneousGet> Miscellaneous { get; set; }
        [Ignore]
        public List<ContingencyModel> AllContingencies { get; set; }
        [Ignore]
        public List<ContingencyModel> Selected_Contingencies { get; set; }
        [Ignore]
        public List<SRFailureTYPESNAME> Failure_Types { get; set; }
        [Ignore]
        public List<GetAllService> AllServices { get; set; }
        [Ignore]
        public List<FailerProjectServices> Failure_ProjectServices { get; set; }
        [Ignore]
        public SiteModel SiteDetail { get; set; }
    }
}
