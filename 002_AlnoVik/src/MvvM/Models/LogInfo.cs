/*
 * Carries one error report: user, device text, exception message, stack trace and time.
 */
using System;

namespace AlnoVik.MvvM.Models
{
    public class LogInfo
    {
        public int UserID { get; set; }
        public string DeviceInfo { get; set; }
        public string ExceptionMessage { get; set; }
        public string StackTrace { get; set; }
        public DateTime Date { get; set; }
    }

}
