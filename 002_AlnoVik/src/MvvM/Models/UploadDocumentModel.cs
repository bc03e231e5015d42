/*
 * Public fields describe one document upload: identifiers, version and edition, target work order,
 * group, raw bytes, a link with its is_link flag, and a placeholder type.
 */
using System;

namespace AlnoVik.MvvM.Models
{
    public class UploadDocumentModel
    {
        public int sr_doc_id;
        public int sr_doc_def_id;
        public int sr_uploader_id;
        public Int32 version;
        public string edition;
        public string description;
        public Int32 wo_id;
        public string group_id;
        public Boolean is_link ;
        public string document_name;
        public byte[] document_stream;
        public string document_link;
        public Int32 document_placeHolderType;
    }
}
