using System;

namespace AlnoVik.MvvM.Models
{
    /// <summary>
    /// Request body for adding a miscellaneous document; these are public fields rather than
    /// properties, and the names double as payload keys, so their casing must match the service.
    /// </summary>
    public class MiscellaneousAdd
    {

        /// <summary>
        /// /api/documents/pWoId
        /// </summary>
        public string pWoId;

        /// <summary>
        /// /api/documents/sRDocName
        /// </summary>
        public string sRDocName;

        /// <summary>
        /// /api/documents/sRDocScopeId
        /// </summary>
        public int sRDocScopeId;

        /// <summary>
        /// /api/documents/sRDocCategoryId
        /// </summary>
        public int sRDocCategoryId;

        /// <summary>
        /// /api/documents/Owner
        /// </summary>
        public int Owner;

        /// <summary>
        /// /api/documents/languageId
        /// </summary>
        public int languageId;

        /// <summary>
        /// /api/documents/lastUpdateId
        /// </summary>
        public int lastUpdateId;

        /// <summary>
        /// /api/documents/lastUpdateDate
        /// </summary>
        public DateTime lastUpdateDate;

        /// <summary>
        /// /api/documents/creatorId
        /// </summary>
        public int creatorId;

        /// <summary>
        /// /api/documents/groupId
        /// </summary>
        public int groupId;

        /// <summary>
        /// /api/documents/companyId
        /// </summary>
        public int companyId;

        /// <summary>
        /// /api/documents/accessGroup
        /// </summary>
        public int accessGroup;

        /// <summary>
        /// /api/documents/isMiscellaneous
        /// </summary>
        public bool isMiscellaneous;
    }
}
