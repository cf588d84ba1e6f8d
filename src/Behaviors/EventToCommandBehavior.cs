/*
 * Bridges a view's event to a command. On attach it looks the event up by name through reflection,
 * builds a delegate of that event's own handler type bound to OnEvent, and subscribes it; on
 * detach it unsubscribes. EventName must therefore be set before the behavior is attached, and a
 * later change to it has no effect. Meanwhile the behavior copies the view's binding context each
 * time it changes, so Command and EventArgsConverter can bind to the view model.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace com.draravo.mobile.gastracker.Behaviors
{
    /// <summary>
    /// Runs Command when the named event of the attached view fires, with the event args passed
    /// through EventArgsConverter as the parameter.
    /// </summary>
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty EventArgsConverterProperty = BindableProperty.Create(nameof(EventArgsConverter), typeof(IValueConverter), typeof(EventToCommandBehavior));

        private View mView;
        private EventInfo mEventInfo;
        private Delegate mHandler;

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

        public IValueConverter EventArgsConverter
        {
            get => (IValueConverter)GetValue(EventArgsConverterProperty);
            set => SetValue(EventArgsConverterProperty, value);
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            mView = bindable;
            // A behavior does not inherit the view's binding context, so it follows it.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnViewBindingContextChanged;

            // GetRuntimeEvent also finds events declared on base types, so an event such as
            // ItemTapped on a ListView resolves.
            mEventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{bindable.GetType().Name} has no event {EventName}");
            // OnEvent takes (object, EventArgs), so binding succeeds only for handler types whose
            // arguments derive from EventArgs and return void; any other signature makes
            // CreateDelegate throw.
            mHandler = Delegate.CreateDelegate(mEventInfo.EventHandlerType, this, typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent)));
            mEventInfo.AddEventHandler(bindable, mHandler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            mEventInfo?.RemoveEventHandler(bindable, mHandler);
            bindable.BindingContextChanged -= OnViewBindingContextChanged;
            mView = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnViewBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = mView.BindingContext;
        }

        private void OnEvent(object sender, EventArgs eventArgs)
        {
            // Without a converter the raw event args become the parameter; with
            // ItemTappedConverter, for example, a tap hands the command the tapped item instead.
            object parameter = EventArgsConverter != null
                ? EventArgsConverter.Convert(eventArgs, typeof(object), null, null)
                : eventArgs;

            if (Command != null && Command.CanExecute(parameter))
            {
                Command.Execute(parameter);
            }
        }
    }
}
