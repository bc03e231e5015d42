/*
 * Tracks whether pending work-order document uploads have finished. The constructor starts a
 * background task that keeps re-reading every stored document while any of them is still marked in
 * progress. It then sets IsFilesUploaded from the last list it read, so a bound view can react
 * when the flag changes.
 */
using AlnoVik.DL.SQLite.Tables;
using AlnoVik.Sync;
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using AlnoVik.MvvM.Models;
using AlnoVik.ServiceManager;
using System;
using System.Collections.Generic;
using System.Linq;

using System.Net.Http;

using System.Threading.Tasks;
using Xamarin.Forms;
using AlnoVik.MvvM.Views;
using Plugin.Connectivity;
using AlnoVik.Resx;
using System.Net.Http.Headers;


namespace AlnoVik.MvvM.ViewModels
{
    public class FileUploaderViewModel : ViewModelBase
    {
        private bool _IsFilesUploaded;
        private List<WorkOrderDocument> _UploadFiles { get; set; }
        public List<WorkOrderDocument> UploadFiles
        {
            get
            {
                return _UploadFiles;
            }
            set
            {
                _UploadFiles = value;
                RaisePropertyChanged(() => UploadFiles);
            }
        }

        public bool IsFilesUploaded
        {
            get
            {
                return _IsFilesUploaded;
            }

            set
            {
                _IsFilesUploaded = value;
                RaisePropertyChanged(() => IsFilesUploaded);
            }
        }

        WorkOrderDocumentRepository _repository = new WorkOrderDocumentRepository();
        public FileUploaderViewModel()
        {
            loadData();

        }

        private async void loadData()
        {
            // WaitForUploads blocks until no record is in progress, so it runs on a thread-pool
            // thread, and its property changes are raised from that thread.
            await Task.Run(() => WaitForUploads());
        }

        private void WaitForUploads()
        {
            while (_repository.searchFor(fl => fl.InProgress == true).Any())
            {
                UploadFiles = _repository.GetAll().ToList();
            }

            // If nothing was in progress at the start, the loop body never ran and UploadFiles is
            // still null, which counts as uploaded; after at least one pass it holds all stored
            // documents, so any remaining row makes the flag false.
            var result = UploadFiles;

            if (result == null || result.Count == 0)
            {
                IsFilesUploaded = true;
            }
            else
            {
                IsFilesUploaded = false;
            }
        }


        }
}
