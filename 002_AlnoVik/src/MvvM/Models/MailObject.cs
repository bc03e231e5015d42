/*
 * Wraps a list of mail notifications with an error message. Each notification carries descriptive
 * text fields plus a follow state stored as text in STATUS.
 */
using System;
using System.Collections.Generic;

namespace AlnoVik.MvvM.Models
{
    public class ProcessMailResult
    {
        public List<MailNotification> MailNotifications { get; set; }
        public string ErrorMessage { get; set; }
    }
    public class MailNotification
    {
        public string PROCESS_MAIL_ID { get; set; }
        public string DESCRIPTION { get; set; }
        public string GROUP_NAME { get; set; }
        public string STATUS { get; set; }
        public string MESSAGE_SUBJECT { get; set; }
        public bool IsFollow
        {
            get
            {
                // The comparison ignores case, so "True" or "TRUE" reads as true and any other
                // text as false. The setter always writes lowercase "true" or "false".
                return STATUS.ToLower() == "true" ? true : false;
            }
            set
            {
                STATUS = value ? "true" : "false";
            }
        }
        public bool Update { get; set; }
    }
}
