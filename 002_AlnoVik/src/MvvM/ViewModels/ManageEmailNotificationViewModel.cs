/*
 * Lets the current user choose which process mail notifications to follow. Loading fetches the
 * notification list from the service and copies each item's IsFollow into its editable Update
 * flag. Saving splits the list by Update, sends a follow request and an unfollow request through
 * the same DTO, then reloads so the screen shows what the service returns. Both operations show
 * the loading indicator around their service calls.
 */
using AlnoVik.DL.SQLite.Tables;
using AlnoVik.DTO;
using AlnoVik.MvvM.Models;
using AlnoVik.Resx;
using AlnoVik.ServiceManager;
using AlnoVik.Sync;
using GalaSoft.MvvmLight;
using Plugin.Connectivity;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Linq;
using Xamarin.Forms;

namespace AlnoVik.MvvM.ViewModels
{
    public class ManageEmailNotificationViewModel : ViewModelBase
    {
        private ProcessMailResult _ProcessMail { get; set; }
        public ProcessMailResult ProcessMail
        {
            get
            {
                return _ProcessMail;
            }
            set
            {
                _ProcessMail = value;
                RaisePropertyChanged(() => ProcessMail);
            }
        }

        /// <summary>
        /// These expression-bodied getters create a new Command each time a binding reads them.
        /// </summary>
        public Command Save => new Command(() =>
        {
            SaveAsync();
        });

        public Command Refresh => new Command(() =>
        {
            GetMailNotificationsAsync();
        });

        private async void SaveAsync()
        {
            App.ShowLoading();

            var ProcessMailsToSend = new ReceiveProcessMailDTO()
            {
                LoginId = CurrentUser.UserId.ToString(),
                Email = CurrentUser.Email
            };

            // Every notification lands in exactly one of the two lists: with ids "4" and "9" where
            // only 4 has Update set, 4 goes to the follow call and 9 to the unfollow call.
            // int.Parse throws on a non-numeric id.
            var ProcessMailsIDsToFollow = ProcessMail.MailNotifications.Where(n => n.Update).Select(s => int.Parse(s.PROCESS_MAIL_ID)).ToList();

            if (ProcessMailsIDsToFollow.Count() > 0)
            {
                ProcessMailsToSend.ProcessMailsIDs = ProcessMailsIDsToFollow;

                await ManageNotificationServiceManager.MailNotificationFollow(ProcessMailsToSend);
            }


            var ProcessMailsIDsNotFollow = ProcessMail.MailNotifications.Where(n => n.Update == false).Select(s => int.Parse(s.PROCESS_MAIL_ID)).ToList();

            if (ProcessMailsIDsNotFollow.Count() > 0)
            {
                // The DTO is reused, so the follow list is replaced here only after the follow
                // request has been awaited.
                ProcessMailsToSend.ProcessMailsIDs = ProcessMailsIDsNotFollow;

                await ManageNotificationServiceManager.MailNotificationNotFollow(ProcessMailsToSend);
            }

            App.HideLoading();

            // The reload runs after the alert closes, on the same thread.
            await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.Success, AppResources.OK);
            GetMailNotificationsAsync();
        }

        public bool HasChanges
        {
            get
            {
                return true;
            }
        }

        public ManageEmailNotificationViewModel()
        {
            GetMailNotificationsAsync();
        }

        private async void GetMailNotificationsAsync()
        {
            App.ShowLoading();

            // 153 is passed to the service as it stands; the result replaces ProcessMail
            // wholesale, discarding any unsaved Update edits.
            ProcessMail = await ManageNotificationServiceManager.GetMailNotifications(CurrentUser.UserId, 153, CurrentUser.CountryId);
           
            foreach (var item in ProcessMail.MailNotifications)
            {
                // Seeding Update from IsFollow means Save resends the current state for items the
                // user did not touch.
                item.Update = item.IsFollow;
            }

            App.HideLoading();
        }
    }
}
