/*
 * Holds the details of a document for a view to bind to. Each public property keeps its value in a
 * private auto-property, and its setter raises a change notification so bound controls refresh.
 * Two async methods call DocumentServiceManager.GetDocumentInfo with the same fixed extra
 * arguments. One stores the whole result in DocumentInfo_List. The other copies the first record
 * into the single-value properties and looks up the DocumentId property.
 */
using AlnoVik.MvvM.Models;
using AlnoVik.ServiceManager;
using System;
using System.Collections.Generic;

namespace AlnoVik.MvvM.ViewModels
{
    /// <summary>
    /// Doc list view model.
    /// </summary>
    public class DocumentInfoViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// GetDocumentInfoAsync reads this as the document to look up. GetDocumentInfoByDocumentId
        /// uses its own argument instead and leaves this property unchanged.
        /// </summary>
        public int DocumentId { get; set; }

        #region All fields

        /// <summary>
        /// The backing store is a private auto-property, not a field. The setter below raises a
        /// notification even when the same list is assigned again, but adding to or removing from
        /// the list raises nothing.
        /// </summary>
        private List<DocumentInfo> _DocumentInfoList { get; set; }
        public List<DocumentInfo> DocumentInfo_List
        {
            get
            {
                return _DocumentInfoList;
            }

            set
            {
                _DocumentInfoList = value;
                // The lambda lets MvvmLight read the property name from the expression, so the
                // notification stays correct if the property is renamed.
                RaisePropertyChanged(() => DocumentInfo_List);
            }
        }


        private string _fileName { get; set; }
        public string FileName
        {
            get
            {
                return _fileName;
            }

            set
            {
                _fileName = value;
                RaisePropertyChanged(() => FileName);
            }
        }

        private int _version { get; set; }
        public int Version
        {
            get
            {
                return _version;
            }

            set
            {
                _version = value;
                RaisePropertyChanged(() => Version);
            }
        }


        private string _documentLink { get; set; }
        public string DocumentLink
        {
            get
            {
                return _documentLink;
            }

            set
            {
                _documentLink = value;
                RaisePropertyChanged(() => DocumentLink);
            }
        }

        private int _edition { get; set; }
        public int Edition
        {
            get
            {
                return _edition;
            }

            set
            {
                _edition = value;
                RaisePropertyChanged(() => Edition);
            }
        }



        private string _uploadBy { get; set; }
        public string UploadBy
        {
            get
            {
                return _uploadBy;
            }

            set
            {
                _uploadBy = value;
                RaisePropertyChanged(() => UploadBy);
            }
        }

        private DateTime _uploadDate { get; set; }
        public DateTime UploadDate
        {
            get
            {
                return _uploadDate;
            }

            set
            {
                _uploadDate = value;
                RaisePropertyChanged(() => UploadDate);
            }
        }

        private string _sendBy { get; set; }
        public string SendBy
        {
            get
            {
                return _sendBy;
            }

            set
            {
                _sendBy = value;
                RaisePropertyChanged(() => SendBy);
            }
        }

        private string _sendTo { get; set; }
        public string SendTo
        {
            get
            {
                return _sendTo;
            }

            set
            {
                _sendTo = value;
                RaisePropertyChanged(() => SendTo);
            }
        }
        /// <summary>
        /// Unlike UploadDate, this is nullable, so a record with no send date sets it to null.
        /// </summary>
        private DateTime? _sendDate { get; set; }
        public DateTime? SendDate
        {
            get
            {
                return _sendDate;
            }

            set
            {
                _sendDate = value;
                RaisePropertyChanged(() => SendDate);
            }
        }


        public DocumentInfoViewModel()
        {


        }


        /// <summary>
        /// Callers cannot await this method, and the properties change only after the service call
        /// completes. An empty result leaves every property at its previous value. Otherwise only
        /// index 0 is used: with three records, the fields come from the first and the other two
        /// are ignored.
        /// </summary>
        private async void GetDocumentInfoAsync()
        {


            List<DocumentInfo> DocumentInfo_Listt = await DocumentServiceManager.GetDocumentInfo(DocumentId, 48, 0, 20);

            if (DocumentInfo_Listt.Count > 0)
            {
                FileName = DocumentInfo_Listt[0].File_Name;
                DocumentLink = DocumentInfo_Listt[0].Document_Path;
                Version = DocumentInfo_Listt[0].Version;
                Edition = DocumentInfo_Listt[0].Edition;
                UploadBy = DocumentInfo_Listt[0].UpoaderName;
                UploadDate = DocumentInfo_Listt[0].Update_Date.Value;
                SendBy = DocumentInfo_Listt[0].SenderName;
                SendDate = DocumentInfo_Listt[0].Send_Date;
                SendTo = DocumentInfo_Listt[0].SenderName;
            }

        }


        #endregion


        /// <summary>
        /// The parameter hides the DocumentId property, so the lookup uses the argument. The method
        /// returns before the data arrives. DocumentInfo_List is replaced when the call finishes,
        /// and bound views update through its notification.
        /// </summary>
        public async void GetDocumentInfoByDocumentId(int DocumentId)
        {
            DocumentInfo_List = await DocumentServiceManager.GetDocumentInfo(DocumentId, 48, 0, 20);


        }



    }
}
