using System.Collections.Generic;
using AlnoVik.MvvM.Models;
using SQLite;

namespace Atlas.Models
{
    /// <summary>
    /// A document scope of a work order (TypeOf "DocumentScopeId") or of its company contact
    /// (TypeOf "CounterpartScope"), with its document count.
    /// </summary>
    public class DocumentScopeQuery
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int PWO_Id { get; set; }
        public string TypeOf { get; set; }
        public int? ComapnyContactId { get; set; }
        public string Scope { get; set; }
        public string Count { get; set; }
    }

    /// <summary>
    /// The miscellaneous document types offered for one work order.
    /// </summary>
    public class MiscServicesPWO_ID
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int PWO_ID { get; set; }
        [Ignore]
        public List<MiscellaneousGet> MiscServices { get; set; }
    }

    public class MiscellaneousGetServices
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int PWO_ID { get; set; }
    }

    /// <summary>
    /// A work order's site.
    /// </summary>
    public class SiteModel : SiteInfoModel
    {
        public int PWO_Id { get; set; }
    }
}
