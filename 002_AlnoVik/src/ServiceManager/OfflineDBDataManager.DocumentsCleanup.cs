/*
 * Removes the locally stored records tied to one work order, matched by its PWO_Id: work items,
 * document placeholders with their download rows, document scope rows and miscellaneous entries.
 * Each method creates its own repository, gathers the matching rows with searchFor, then awaits
 * deleteDataAsync one row at a time. The methods share no state and need no particular call order.
 * Each returns 1 once its loop ends, whether zero or many rows were removed.
 */
using AlnoVik.MvvM.Models;
using AlnoVik.DL.SQLite;
using AlnoVik.DL.SQLite.Tables;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace AlnoVik.ServiceManager
{
    public partial class OfflineDBDataManager
    {
        public async Task<int> deleteAllWorkItems(int PWO_Id)
        {
            var _WOItemsRepository = new WorkOrderItemsRepository();
            // Only rows whose PWO_Id equals the argument are selected; for an id with no rows the
            // loop is skipped.
            var workitemslist = _WOItemsRepository.searchFor(ms => ms.PWO_Id == PWO_Id);

            foreach (var item in workitemslist)
            {
                var i = await _WOItemsRepository.deleteDataAsync(item);
            }
            // The value is fixed at 1 rather than a count of deletions, so callers cannot use it
            // to tell how many rows went.
            return 1;
        }

        public async Task<int> deleteDocuments(int PWO_Id)
        {
            var _DocumentPlaceholderRepository = new DocumentPlaceholderRepository();
            var _DocumentDwonloadTableRepository = new DocumentDwonloadTableRepository();

            var Documents = _DocumentPlaceholderRepository.searchFor(ms => ms.PWO_ID == PWO_Id);

            foreach (var item in Documents)
            {
                var i = await _DocumentPlaceholderRepository.deleteDataAsync(item);

                // The lookup uses the placeholder's SR_Document_Id, so deleting the placeholder
                // first does not affect it; only the first matching download row is removed.
                var Document = _DocumentDwonloadTableRepository.searchFor(st => st.SR_Document_Id == item.SR_Document_Id).FirstOrDefault();

                // A placeholder may have no download row, so a null result is skipped rather than
                // passed to deleteDataAsync.
                if(Document != null)
                    await _DocumentDwonloadTableRepository.deleteDataAsync(Document);
            }
            return 1;
        }

        public async Task<int> deleteDocumentScope(int PWO_Id)
        {
            var _DocumentScopeRepository = new DocumentScopeRepository();

            // The filter property is PWO_ID here, unlike PWO_Id on work items and miscellaneous
            // rows.
            var Documents = _DocumentScopeRepository.searchFor(ms => ms.PWO_ID == PWO_Id);

            foreach (var item in Documents)
            {
                var i = await _DocumentScopeRepository.deleteDataAsync(item);
            }
            return 1;
        }

        public async Task<int> deleteMiscellaneous(int PWO_Id)
        {
            var _MiscellaneousOfflineRepository = new MiscellaneousOfflineRepository();

            var miscList = _MiscellaneousOfflineRepository.searchFor(ms => ms.PWO_Id == PWO_Id);

            foreach (var item in miscList)
            {
                var i = await _MiscellaneousOfflineRepository.deleteDataAsync(item);
            }
            return 1;
        }
    }
}
