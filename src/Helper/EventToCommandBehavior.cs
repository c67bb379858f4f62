namespace TorroRel.Helper
{
    using System.Reflection;
    using System.Windows.Input;
    using Microsoft.Maui.Controls;

    /// <summary>
    /// Runs Command whenever the attached view raises the event named by EventName.
    /// </summary>
    public class EventToCommandBehavior : BehaviorBase<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

        private EventInfo eventInfo;
        private Delegate handler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// EventName must be set before attaching. It is read only here, so later changes do not
        /// rewire the handler, and an unknown name throws.
        /// </summary>
        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"EventToCommandBehavior: no event '{EventName}' on {bindable.GetType().Name}");
            // Only events of type EventHandler accept this delegate. AddEventHandler throws for
            // other handler types such as EventHandler<T>.
            handler = new EventHandler(OnEvent);
            eventInfo.AddEventHandler(bindable, handler);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            // The same stored delegate instance must be removed. eventInfo stays null when the
            // lookup in OnAttachedTo threw.
            eventInfo?.RemoveEventHandler(bindable, handler);
            base.OnDetachingFrom(bindable);
        }

        private void OnEvent(object sender, EventArgs e)
        {
            // The event's sender and args are dropped, so the command always gets
            // CommandParameter.
            if (Command?.CanExecute(CommandParameter) == true)
                Command.Execute(CommandParameter);
        }
    }
}
