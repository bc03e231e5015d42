using AlnoVik.Configuration;
using System;
using Xamarin.Forms;

namespace AlnoVik.DependencyServices.DeviceInfo
{
  public  class DeviceInfo
    {
        /// <summary>
        /// Turns a server date string into the device's date format; on failure the input is
        /// returned unchanged.
        /// </summary>
        public static string ConvertToShortDate(string Date)
        {
            try
            {
                // A string not in the server format comes back as MinValue and is returned unchanged.
                var dateTime = ConvertToShortDateTime(Date);
                return dateTime == DateTime.MinValue ? Date : dateTime.Value.ToString(AppConfiguration.DeviceDateFormat);
            }
            catch (Exception ex)
            {
                try
                {
                    // Logging happens in its own try so that an error while logging still returns
                    // the input.
                    new App().LogExceptionAsync(ex);
                    return Date;
                }
                catch (Exception e)
                {
                    return Date;
                }
            }
        }
        public static DateTime? ConvertToShortDateTime(string Date)
        {
            try
            {
                // Drops a midnight time part so that a DateTime.ToString value can match the
                // date-only server format, such as "05/03/2024 12:00:00 AM" giving "05/03/2024".
                Date = Date.Replace("12:00:00 AM", "").Trim();
                DateTime dateTime;
                // The result of TryParseExact is ignored; on a failed parse dateTime is
                // DateTime.MinValue, which is returned as a valid value.
                DateTime.TryParseExact(Date, AppConfiguration.ServerDateFormat, null, System.Globalization.DateTimeStyles.None, out dateTime);
                return dateTime;
            }
            catch (Exception ex)
            {
                try
                {
                    new App().LogExceptionAsync(ex);
                    return Convert.ToDateTime(Date);
                }
                catch (Exception e)
                {
                    return Convert.ToDateTime(Date);
                }
            }
        }
    }
    public interface IDeviceInfoService
    {
        string ConvertToDeviceShortDateFormat(DateTime inputDateTime);
    }
}
