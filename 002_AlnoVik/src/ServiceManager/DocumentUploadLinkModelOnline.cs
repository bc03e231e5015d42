/*
 * A link version's upload that the constructor fills from plain values. The base64 text of the
 * document is decoded into bytes here, so the object holds raw content.
 */
using System;
using AlnoVik.MvvM.Models;

namespace AlnoVik.ServiceManager
{
    /// <summary>
    /// The upload of a link version, sent as it is.
    /// </summary>
    public class DocumentUploadLinkModelOnline : UploadDocumentModel
    {
        public DocumentUploadLinkModelOnline(int sr_doc_id, int sr_doc_def_id, int sr_uploader_id, int version, string edition, string description, int wo_id, string group_id, bool is_link, string document_name, string document_stream, string document_link, int document_placeHolderType)
        {
            this.sr_doc_id = sr_doc_id;
            this.sr_doc_def_id = sr_doc_def_id;
            this.sr_uploader_id = sr_uploader_id;
            this.version = version;
            this.edition = edition;
            this.description = description;
            this.wo_id = wo_id;
            this.group_id = group_id;
            this.is_link = is_link;
            this.document_name = document_name;
            // A null stream becomes "" and decodes to an empty byte array; text that is not valid
            // base64 throws FormatException here.
            this.document_stream = Convert.FromBase64String(document_stream ?? "");
            this.document_link = document_link;
            this.document_placeHolderType = document_placeHolderType;
        }
    }
}
