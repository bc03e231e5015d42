/*
 * Supplies app-wide identity and format values as static read-only properties. Three of them
 * return fixed strings. The rest call the platform's IGlobalMethods implementation through
 * DependencyService on every read, so nothing is cached and each access reaches into platform code
 * again. If no implementation is registered, DependencyService.Get yields null and those reads
 * throw.
 */
using AlnoVik.DependencyServices.Global;
using System;
using Xamarin.Forms;

namespace AlnoVik.Configuration
{
    public class AppConfiguration
    {
        public static string ApplicationId
        {
            get
            {
                return "SubcoPortal-Mobile-5.0v";
            }
        }
        public static string DeviceSerial
        {
            get
            {
                return DependencyService.Get<IGlobalMethods>().GetDeviceId();
            }
        }
        public static string DeviceMAC
        {
            get
            {
                return DependencyService.Get<IGlobalMethods>().GetMacAddress();
            }
        }
        public static string SecureKey
        {
            get
            {
                return "YOUR_SECURE_KEY";
            }
        }
        public static string DeviceInfo
        {
            get
            {
                return DependencyService.Get<IGlobalMethods>().GetDeviceInfo();
            }
        }
        public static string DeviceDateFormat
        {
            get
            {
                return DependencyService.Get<IGlobalMethods>().GetDeviceDateFormat();
            }
        }
        public static string ServerDateFormat
        {
            get
            {
                // Used both to write dates in WOSyncLog and to parse them back with TryParseExact,
                // so the two sides match only while both read this same value.
                return "dd/MM/yyyy";
            }
        }
        public static string AppVersion
        {
            get
            {
                return DependencyService.Get<IGlobalMethods>().GetAppVersion();
            }
        }
        public static int SDKVersion
        {
            get
            {
                return DependencyService.Get<IGlobalMethods>().GetSDKVersion();
            }
        }
    }
}
