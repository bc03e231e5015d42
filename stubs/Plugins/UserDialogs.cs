// Stand-in for the Acr.UserDialogs package (not served by any registry): only the members the app calls.
// Loading and prompts go through the Forms page's own busy and prompt path, so the device shows them.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        void ShowLoading(string title = null);
        void HideLoading();
        Task<PromptResult> PromptAsync(PromptConfig config);
    }

    public class PromptConfig
    {
        public string Title { get; set; }
        public string OkText { get; set; } = "OK";
        public string CancelText { get; set; } = "Cancel";
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        public bool Ok { get; }
        public string Text { get; }
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; } = new FormsUserDialogs();

        /// <summary>Takes the activity or application the platform hands in; the Forms page path needs neither.</summary>
        public static void Init(object activityOrApplication)
        {
        }

        class FormsUserDialogs : IUserDialogs
        {
            public void ShowLoading(string title = null) => SetBusy(true);

            public void HideLoading() => SetBusy(false);

            static void SetBusy(bool busy)
            {
                var page = Application.Current?.MainPage;
                if (page != null)
                    Device.BeginInvokeOnMainThread(() => page.IsBusy = busy);
            }

            public async Task<PromptResult> PromptAsync(PromptConfig config)
            {
                var text = await Application.Current.MainPage.DisplayPromptAsync(config.Title, null, config.OkText, config.CancelText);
                return new PromptResult(text != null, text ?? "");
            }
        }
    }
}
