// The phone's screen as text: the activity on top, for Forms the page on top with its title, toolbar,
// tabs and views in layout order, a number before everything one can touch; then open dialogs, the busy
// indicator and posted notifications. It also plays the renderers' part in page Appearing/Disappearing
// and in the end of a push.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Support.V4.App;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

sealed class Screen
{
    /// <summary>What one numbered element does with each command.</summary>
    sealed class Touch
    {
        public Action Tap;
        public Action<string> Type;
        public Action<int> Pick;
        public Action Refresh;
    }

    readonly List<object> dialogs = new List<object>();
    List<Touch> touches = new List<Touch>();
    List<Page> shown = new List<Page>();
    readonly HashSet<NavigationPage> animated = new HashSet<NavigationPage>();
    StringBuilder text;

    /// <summary>A word from the device about the last command, shown on the next screen.</summary>
    public string Notice { get; set; }

    public Screen()
    {
        MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (p, a) => Open(a));
        MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (p, a) => Open(a));
        MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (p, a) => Open(a));
    }

    void Open(object dialog)
    {
        lock (dialogs) dialogs.Add(dialog);
    }

    static Activity FormsActivity => ActivityThread.Activities.LastOrDefault(a => a is Xamarin.Forms.Platform.Android.FormsApplicationActivity);

    static Page Root
    {
        get
        {
            var app = Xamarin.Forms.Application.Current;
            var modals = app?.NavigationProxy.ModalStack;
            return modals?.Count > 0 ? modals.Last() : app?.MainPage;
        }
    }

    /// <summary>
    /// Sends Disappearing to pages no longer shown and Appearing to pages now shown, as the renderers
    /// do on start, push, pop, modal, tab and flyout changes. True when it sent anything.
    /// </summary>
    public bool SyncPages()
    {
        var now = new List<Page>();
        if (FormsActivity != null)
            AddShown(Root, now);
        var gone = shown.Except(now).Reverse().ToList();
        var come = now.Except(shown).ToList();
        shown = now;
        foreach (var navigation in now.OfType<NavigationPage>().Where(animated.Add))
            ((INavigationPageController)navigation).PushRequested += (s, e) => e.Task = Animation();
        foreach (var page in gone)
            page.SendDisappearing();
        foreach (var page in come)
        {
            page.IsPlatformEnabled = true;
            page.SendAppearing();
        }
        return gone.Count + come.Count > 0;
    }

    /// <summary>A push ends on a later turn of the main loop, when the renderer's animation would end.</summary>
    static System.Threading.Tasks.Task<bool> Animation()
    {
        var done = new System.Threading.Tasks.TaskCompletionSource<bool>();
        Android.OS.Looper.MainLooper.Post(() => done.SetResult(true));
        return done.Task;
    }

    static void AddShown(Page page, List<Page> list)
    {
        if (page == null)
            return;
        list.Add(page);
        if (page is FlyoutPage flyout)
        {
            AddShown(flyout.Flyout, list);
            AddShown(flyout.Detail, list);
        }
        else
            AddShown((page as IPageContainer<Page>)?.CurrentPage, list);
    }

    public string Render()
    {
        text = new StringBuilder();
        touches = new List<Touch>();
        if (Notice != null)
            Line("! " + Notice);
        Notice = null;
        var top = ActivityThread.Top;
        if (top == null)
            Line("(app closed)");
        else if (top is Xamarin.Forms.Platform.Android.FormsApplicationActivity)
            RenderForms();
        else if (top is ViewerActivity viewer)
            Line("# view " + viewer.Intent.Data + (viewer.Intent.Type != null ? " (" + viewer.Intent.Type + ")" : ""));
        else
            RenderActivity(top);
        RenderDialogs();
        foreach (var posted in NotificationManager.Posted)
        {
            var notice = posted.Value;
            var open = notice.ContentIntent == null ? "" : Number(new Touch { Tap = () => Open(posted.Key, notice) });
            Line(open + "notification " + posted.Key + ": \"" + notice.ContentTitle + "\" " + notice.ContentText + (notice.Ongoing || notice.InProgress ? " (in progress)" : ""));
        }
        return text.ToString();
    }

    /// <summary>Tapping a notice in the shade sends its intent; an auto-cancel notice goes away.</summary>
    static void Open(int id, Notification notice)
    {
        notice.ContentIntent.Send();
        if (notice.AutoCancel)
            ((NotificationManager)ActivityThread.Application.GetSystemService(Android.Content.Context.NotificationService)).Cancel(id);
    }

    void Line(string line) => text.Append(line).Append('\n');

    string Number(Touch touch)
    {
        touches.Add(touch);
        return "[" + touches.Count + "] ";
    }

    void RenderActivity(Activity activity)
    {
        Line("# " + activity.Title + " (" + activity.GetType().Name + ")");
        // Of a native activity only the rows of its list fragments appear, each numbered for a
        // tap; any other view the activity holds, which a phone would show, is left out of the
        // text.
        foreach (var list in ((activity as FragmentActivity)?.SupportFragmentManager.Fragments ?? new Android.Support.V4.App.Fragment[0]).OfType<ListFragment>())
        {
            for (var i = 0; i < (list.ListAdapter?.Count ?? 0); i++)
            {
                var position = i;
                Line("  " + Number(new Touch { Tap = () => list.OnListItemClick(null, null, position, position) }) + list.ListAdapter.GetItem(i));
            }
        }
    }

    void RenderForms()
    {
        var chain = new List<Page>();
        TabbedPage tabbed = null;
        var menu = false;
        for (var page = Root; page != null;)
        {
            chain.Add(page);
            tabbed = page as TabbedPage ?? tabbed;
            if (page is FlyoutPage flyout)
            {
                menu = flyout.IsPresented;
                page = menu ? flyout.Flyout : flyout.Detail;
            }
            else
                page = (page as IPageContainer<Page>)?.CurrentPage;
        }
        var top = chain.LastOrDefault();
        if (top == null)
        {
            Line("(no page)");
            return;
        }
        Line("# " + (menu ? "menu: " : "") + top.Title + " (" + top.GetType().Name + ")");
        // The toolbar shows what Android's does: the items of every page shown, by priority.
        var tracker = new ToolbarTracker { Target = Root };
        var items = tracker.ToolbarItems.ToList();
        tracker.Target = null;
        if (items.Count > 0)
            Line("toolbar: " + string.Join(" ", items.Select(item =>
                Number(new Touch { Tap = Enabled(item.IsEnabled, () => ((IMenuItemController)item).Activate()) }) + "\"" + item.Text + "\"" + (item.IsEnabled ? "" : " (disabled)"))));
        if (tabbed != null)
            Line("tabs: " + string.Join(" ", tabbed.Children.Select(child =>
                Number(new Touch { Tap = () => tabbed.CurrentPage = child }) + "\"" + child.Title + "\"" + (child == tabbed.CurrentPage ? "*" : ""))));
        Walk(top, Line);
        if (chain.Any(p => p.IsBusy))
            Line("busy");
    }

    void RenderDialogs()
    {
        var dialog = Dialog;
        switch (dialog)
        {
            case AlertArguments a:
                Line("alert \"" + a.Title + "\": " + a.Message + " {" + string.Join(" | ", new[] { a.Accept, a.Cancel }.Where(b => b != null)) + "}");
                break;
            case ActionSheetArguments s:
                Line("sheet \"" + s.Title + "\": {" + string.Join(" | ", s.Buttons.Append(s.Destruction).Append(s.Cancel).Where(b => b != null)) + "}");
                break;
            case PromptArguments p:
                Line("prompt \"" + p.Title + "\": " + p.Message + (p.Placeholder != null ? " (" + p.Placeholder + ")" : "") + " {" + p.Accept + " | " + p.Cancel + "}");
                break;
        }
    }

    object Dialog
    {
        get { lock (dialogs) return dialogs.LastOrDefault(); }
    }

    static Action Enabled(bool enabled, Action action) => enabled ? action : null;

    /// <summary>Puts an element's lines (or, inside a list row, its parts) in layout order.</summary>
    void Walk(Element element, Action<string> put)
    {
        if (element is VisualElement visual)
        {
            if (!visual.IsVisible)
                return;
            Xamarin.Forms.Forms.GetNativeView(visual);
        }
        var taps = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() ?? new List<TapGestureRecognizer>();
        Action tap = taps.Count == 0 ? null : () => taps.ForEach(t => t.SendTapped((View)element));
        switch (element)
        {
            case Label label:
                var words = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text ?? "";
                words = words.Replace("\r\n", " / ").Replace("\n", " / ");
                if (tap != null)
                    put(Number(new Touch { Tap = tap }) + words);
                else if (words.Length > 0)
                    put(words);
                return;
            case Button button:
                put(Number(new Touch { Tap = Enabled(button.IsEnabled, () => ((IButtonController)button).SendClicked()) }) +
                    "button \"" + button.Text + "\"" + (button.IsEnabled ? "" : " (disabled)"));
                return;
            case Entry entry:
                put(Number(new Touch { Type = entry.IsEnabled ? t => entry.Text = t : null }) + "entry \"" + entry.Placeholder + "\"" +
                    (entry.IsPassword ? " (password): " + new string('*', entry.Text?.Length ?? 0) : ": " + entry.Text) + (entry.IsEnabled ? "" : " (disabled)"));
                return;
            case Editor editor:
                // Unlike the Entry case above, an editor here (and the search bar below) takes
                // typed text even when IsEnabled is false, whereas a disabled Android text field
                // accepts no input.
                put(Number(new Touch { Type = t => editor.Text = t }) + "editor \"" + editor.Placeholder + "\": " + editor.Text);
                return;
            case SearchBar search:
                put(Number(new Touch { Type = t => search.Text = t }) + "search \"" + search.Placeholder + "\": " + search.Text);
                return;
            case Switch toggle:
                put(Number(new Touch { Tap = Enabled(toggle.IsEnabled, () => toggle.IsToggled = !toggle.IsToggled) }) + "switch " + (toggle.IsToggled ? "on" : "off"));
                return;
            case CheckBox check:
                put(Number(new Touch { Tap = Enabled(check.IsEnabled, () => check.IsChecked = !check.IsChecked) }) + "checkbox " + (check.IsChecked ? "[x]" : "[ ]"));
                return;
            case Picker picker:
                put(Number(new Touch { Pick = picker.IsEnabled ? i => picker.SelectedIndex = i : null }) + "picker \"" + picker.Title + "\": " +
                    (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "") +
                    " {" + string.Join(" | ", picker.Items) + "}" + (picker.IsEnabled ? "" : " (disabled)"));
                return;
            case DatePicker date:
                // A date is typed as dd/MM/yyyy text rather than chosen in Android's calendar
                // dialog, so text in any other form makes ParseExact throw a FormatException.
                put(Number(new Touch { Type = date.IsEnabled ? t => date.Date = DateTime.ParseExact(t, "dd/MM/yyyy", CultureInfo.InvariantCulture) : null }) +
                    "date " + date.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + (date.IsEnabled ? "" : " (disabled)"));
                return;
            case Image image:
                // An image appears only when it has a tap gesture; an image that cannot be tapped
                // is left out, though a phone would still show it.
                if (tap != null)
                    put(Number(new Touch { Tap = tap }) + "image \"" + (image.Source as FileImageSource)?.File + "\"");
                return;
            case ActivityIndicator indicator:
                if (indicator.IsRunning)
                    put("(loading)");
                return;
            case WebView web:
                put("web " + ((web.Source as UrlWebViewSource)?.Url ?? (web.Source as HtmlWebViewSource)?.Html));
                return;
            case ListView list:
                WalkList(list, put);
                return;
        }
        // The app's own controls, known by their bindable properties.
        var isChecked = Property(element, "IsCheckedProperty");
        if (isChecked != null)
        {
            put(Number(new Touch { Tap = () => element.SetValue(isChecked, !(bool)element.GetValue(isChecked)) }) + "checkbox " + ((bool)element.GetValue(isChecked) ? "[x]" : "[ ]"));
            return;
        }
        var radio = Property(element, "CheckedProperty");
        if (radio != null)
        {
            put(Number(new Touch { Tap = () => element.GetType().GetProperty("Checked").SetValue(element, true) }) +
                "radio " + ((bool)element.GetValue(radio) ? "(o)" : "( )") + " \"" + element.GetValue(Property(element, "TextProperty")) + "\"");
            return;
        }
        var children = element.LogicalChildren.AsEnumerable();
        if (element is Grid)
            children = children.OrderBy(c => Grid.GetRow(c)).ThenBy(c => Grid.GetColumn(c));
        if (tap == null)
        {
            foreach (var child in children.ToList())
                Walk(child, put);
            return;
        }
        var number = Number(new Touch { Tap = tap });
        var parts = new List<string>();
        foreach (var child in children.ToList())
            Walk(child, parts.Add);
        put(number + string.Join(" | ", parts));
    }

    static BindableProperty Property(Element element, string name) =>
        element.GetType().GetField(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) as BindableProperty;

    /// <summary>
    /// Every row is rendered and numbered, while an Android list shows only the rows that fit on
    /// screen and needs scrolling to reach the rest.
    /// </summary>
    void WalkList(ListView list, Action<string> put)
    {
        if (list.Header is View header)
            Walk(header, put);
        if (list.IsPullToRefreshEnabled)
            put(Number(new Touch { Refresh = list.BeginRefresh }) + "list (pull to refresh)" + (list.IsRefreshing ? " (refreshing)" : ""));
        ITemplatedItemsList<Cell> rows = list.TemplatedItems;
        if (list.IsGroupingEnabled)
        {
            for (var g = 0; g < rows.Count; g++)
            {
                var group = rows.GetGroup(g);
                put("-- " + CellText(group.HeaderContent) + " --");
                for (var i = 0; i < group.Count; i++)
                    Row(list, g, i, group[i], put);
            }
        }
        else
        {
            for (var i = 0; i < rows.Count; i++)
                Row(list, 0, i, rows[i], put);
        }
        if (list.Footer is View footer)
            Walk(footer, put);
    }

    string CellText(Cell cell)
    {
        var parts = new List<string>();
        CellParts(cell, parts);
        return string.Join(" | ", parts);
    }

    void CellParts(Cell cell, List<string> parts)
    {
        if (cell is TextCell textCell)
        {
            parts.Add(textCell.Text);
            if (!string.IsNullOrEmpty(textCell.Detail))
                parts.Add(textCell.Detail);
        }
        else if (cell is ViewCell viewCell && viewCell.View != null)
            Walk(viewCell.View, parts.Add);
    }

    void Row(ListView list, int group, int index, Cell cell, Action<string> put)
    {
        var number = Number(new Touch { Tap = Enabled(cell.IsEnabled, () => list.NotifyRowTapped(group, index, cell)) });
        var parts = new List<string>();
        CellParts(cell, parts);
        put("  " + number + string.Join(" | ", parts));
    }

    /// <summary>Runs one command on the main thread.</summary>
    public void Execute(string command)
    {
        var words = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        var verb = words.Length > 0 ? words[0] : "";
        var rest = command.Trim().Length > verb.Length ? command.Trim().Substring(verb.Length + 1) : "";
        Touch touch = null;
        if (Dialog != null && verb != "back" && verb != "answer" && verb != "network" && verb != "push")
        {
            Notice = "a dialog is open: answer it or go back";
            return;
        }
        if (words.Length > 1 && int.TryParse(words[1], out var n) && n >= 1 && n <= touches.Count)
            touch = touches[n - 1];
        switch (verb)
        {
            case "tap" when touch != null:
                Do(touch.Tap, "cannot be tapped");
                break;
            case "type" when touch != null:
                Do(touch.Type == null ? null : () => touch.Type(words.Length > 2 ? words[2] : ""), "takes no text");
                break;
            case "pick" when touch != null && words.Length > 2 && int.TryParse(words[2], out var index):
                Do(touch.Pick == null ? null : () => touch.Pick(index), "is no picker");
                break;
            case "refresh" when touch != null:
                Do(touch.Refresh, "cannot be refreshed");
                break;
            case "back":
                if (!Answer(null))
                    ActivityThread.PressBack();
                break;
            case "menu":
                var flyout = Flyouts().FirstOrDefault();
                if (flyout != null)
                    flyout.IsPresented = !flyout.IsPresented;
                else
                    Notice = "no menu";
                break;
            case "answer":
                if (!Answer(rest))
                    Notice = Dialog == null ? "no dialog open" : "no such answer: " + rest;
                break;
            case "network" when rest == "off" || rest == "on":
                Plugin.Connectivity.CrossConnectivity.Device.AirplaneMode = rest == "off";
                break;
            case "push" when rest != "":
                Push(rest);
                break;
            case "tap":
            case "type":
            case "pick":
            case "refresh":
                Notice = "no element " + (words.Length > 1 ? words[1] : "given") + (verb == "pick" && touch != null ? " or no index" : "");
                break;
            default:
                Notice = "unknown command: " + command;
                break;
        }
    }

    /// <summary>
    /// A GCM message as Play Services delivers it: the text under "message", to the app's service
    /// whose intent filter receives GCM messages.
    /// </summary>
    static void Push(string message)
    {
        var type = Assembly.Load("AlnoVik.Droid").GetTypes().First(t => t.GetCustomAttributes<IntentFilterAttribute>()
            .Any(f => f.Actions.Contains("com.google.android.c2dm.intent.RECEIVE")));
        var service = (Android.Gms.Gcm.GcmListenerService)Activator.CreateInstance(type);
        service.OnCreate();
        var data = new Android.OS.Bundle();
        data.PutString("message", message);
        service.OnMessageReceived("gcm", data);
    }

    void Do(Action action, string otherwise)
    {
        if (action != null)
            action();
        else
            Notice = "that element " + otherwise + " (or is disabled)";
    }

    static IEnumerable<FlyoutPage> Flyouts()
    {
        for (var page = Root; page != null; page = (page as IPageContainer<Page>)?.CurrentPage ?? (page as FlyoutPage)?.Detail)
            if (page is FlyoutPage flyout)
                yield return flyout;
    }

    /// <summary>Answers the open dialog; a null answer dismisses it as back does. False when nothing fits.</summary>
    bool Answer(string answer)
    {
        var dialog = Dialog;
        switch (dialog)
        {
            case AlertArguments a when answer == null || answer == a.Accept || answer == a.Cancel:
                a.SetResult(answer != null && answer == a.Accept);
                break;
            case ActionSheetArguments s when answer == null || answer == s.Cancel || answer == s.Destruction || s.Buttons.Contains(answer):
                s.SetResult(answer ?? s.Cancel);
                break;
            case PromptArguments p:
                // Any answer other than the Cancel label becomes the prompt's result as if typed
                // into its field and accepted in one step, with no check against the Accept label;
                // going back or answering with Cancel gives null, as Cancel does on a real prompt.
                p.SetResult(answer == null || answer == p.Cancel ? null : answer);
                break;
            default:
                return false;
        }
        lock (dialogs) dialogs.Remove(dialog);
        return true;
    }
}
