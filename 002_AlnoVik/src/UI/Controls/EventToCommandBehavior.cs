using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace AlnoVik.UI.Controls
{
    /// <summary>
    /// Runs a view-model command when the named event of the view it is attached to is raised.
    /// The argument is CommandParameter or, when that is not set, the tapped list row or the
    /// picker's chosen item. It follows the view's binding context, so Command and
    /// CommandParameter bind like the view's own properties.
    /// </summary>
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

        public string EventName { get; set; }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        EventInfo eventInfo;
        Delegate handler;

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += View_BindingContextChanged;
            eventInfo = bindable.GetType().GetRuntimeEvent(EventName);
            handler = GetType().GetTypeInfo().GetDeclaredMethod(nameof(View_Event)).CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(bindable, handler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            eventInfo.RemoveEventHandler(bindable, handler);
            bindable.BindingContextChanged -= View_BindingContextChanged;
            base.OnDetachingFrom(bindable);
        }

        void View_BindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = ((View)sender).BindingContext;
        }

        void View_Event(object sender, EventArgs e)
        {
            var parameter = CommandParameter ?? (e as ItemTappedEventArgs)?.Item ?? (sender as Picker)?.SelectedItem;
            if (Command != null && Command.CanExecute(parameter))
                Command.Execute(parameter);
        }
    }
}
