/*
 * Static entry points to the platform IFileBrowser service, resolved through DependencyService on
 * each call. Openfile turns any failure into an alert on App.Master, while any exception from
 * OpenFileDialog reaches the caller.
 */
using System;
using Xamarin.Forms;

namespace AlnoVik.DependencyServices.FileBrowser
{
    public class FileBrowserBase
    {
        public static void OpenFileDialog()
        {
            DependencyService.Get<IFileBrowser>().OpenDialog();
        }
        public static void Openfile(string filePath)
        {
            try
            {
                DependencyService.Get<IFileBrowser>().Openfile(filePath);
            }
            catch (Exception ex)
            {
                App.Master.DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.NotAvailable, Resx.AppResources.OK);
            }
        }

    }
}
