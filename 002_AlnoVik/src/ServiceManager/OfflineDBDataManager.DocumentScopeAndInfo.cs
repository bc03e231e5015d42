/*
 * Caches document counts and document metadata for a work order in the offline database. The scope
 * method reads three counts from DocumentServiceManager and upserts one row for each of the scope
 * strings "Wo", "Site" and "Project". The info method adds only DocumentInfo items that are not
 * already stored. The miscellaneous method passes its list on to insertMiscellaneoulist_Offline.
 */
using AlnoVik.MvvM;
using AlnoVik.MvvM.Models;
using AlnoVik.MvvM.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AlnoVik.ServiceManager
{
	/// <summary>
	/// Manage Offline DB Methods
	/// </summary>
	public partial class OfflineDBDataManager
	{

		/// <summary>
		/// Update 
		/// </summary>
		public async Task<int> insertDataInDocumentScopeOffline(Nullable<int> PwoId, Nullable<int> MastermissionId, Nullable<int> CompanyId, Nullable<int> ComapnyContactId, Nullable<int> SiteId)
		{
			// The counts are awaited in turn. The site read passes null for the work order id, and
			// the project read passes null for both the work order and site ids.
			var WOCount = await DocumentServiceManager.ReadWODocumentsCount(PwoId, MastermissionId, null, CompanyId, ComapnyContactId);
			var SiteCount = await DocumentServiceManager.ReadSiteDocumentsCount(null, MastermissionId, SiteId, CompanyId, ComapnyContactId);
			var ProjectCount = await DocumentServiceManager.ReadProjectDocumentsCount(null, MastermissionId, null, CompanyId, ComapnyContactId);

			DocumentScopeRepository DSRepository = new DocumentScopeRepository();

			// Each scope is upserted: a row is inserted when none matches this work order and
			// scope, otherwise its Count is overwritten, so repeated calls keep one row per pair.
			if (!DSRepository.searchFor(db => db.PWO_ID == PwoId && db.Scope == "Wo").Any())
			{
				// Convert.ToInt32 stores a null PwoId as 0.
				await DSRepository.insertDataAsync(new DocumentScopeModel
				{
					PWO_ID = Convert.ToInt32(PwoId),
					Scope = "Wo",
					Count = WOCount
				});
			}
			else
			{
				var DS = DSRepository.searchFor(db => db.PWO_ID == PwoId && db.Scope == "Wo").FirstOrDefault();
				DS.Count = WOCount;
				await DSRepository.editDataAsync(DS);
			}

			if (!DSRepository.searchFor(db => db.PWO_ID == PwoId && db.Scope == "Site").Any())
			{
				await DSRepository.insertDataAsync(new DocumentScopeModel
				{
					PWO_ID = Convert.ToInt32(PwoId),
					Scope = "Site",
					Count = SiteCount
				});
			}
			else
			{
				var DS = DSRepository.searchFor(db => db.PWO_ID == PwoId && db.Scope == "Site").FirstOrDefault();
				DS.Count = SiteCount;
				await DSRepository.editDataAsync(DS);
			}

			if (!DSRepository.searchFor(db => db.PWO_ID == PwoId && db.Scope == "Project").Any())
			{
				await DSRepository.insertDataAsync(new DocumentScopeModel
				{
					PWO_ID = Convert.ToInt32(PwoId),
					Scope = "Project",
					Count = ProjectCount
				});
			}
			else
			{
				var DS = DSRepository.searchFor(db => db.PWO_ID == PwoId && db.Scope == "Project").FirstOrDefault();
				DS.Count = ProjectCount;
				await DSRepository.editDataAsync(DS);
			}
			// Returns 1 on every completed run; a failing read or write surfaces as an exception.
			return 1;
		}



		/// <summary>
		/// Insert Document Infornation to offline DB
		/// </summary>
		public  async Task<int> insertDataInDocumentInfoOffline(List<DocumentInfo> WODocumentsInfo)
		{
			DocumentInfoRepository DIRepository = new DocumentInfoRepository(); 
			foreach (var Item in WODocumentsInfo)
			{
				// An item is skipped only when work order, document id and version id all match,
				// so a new version of a stored document is still inserted.
				if (!DIRepository.searchFor(db => db.PWO_ID==Item.PWO_ID && db.SR_Document_Id==Item.SR_Document_Id
				&& db.SR_Document_Version_ID==Item.SR_Document_Version_ID
				).Any())
				 await DIRepository.insertDataAsync(Item);
			}
			return 1;

		}

		/// <summary>
		/// Insert Miscellaneous information to offline DB
		/// </summary>
		public async Task<int> insertDataInMiscellaneousOffline(int PwoId, List<MiscellaneousGet> MiscellaneousList)
		{
			// The offline table is keyed by category, as insertMiscellaneoulist_Offline fills it.
			return await insertMiscellaneoulist_Offline(PwoId, MiscellaneousList);
		}
	}
}
