// Stands in for the maker's MVVM toolkit (Ixtevik.MvvmToolkit): a behaviour that watches its element's
// mouse and keyboard input and tells when the input has stopped.
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace Ixtevik.MvvmToolkit.Behaviors
{
    /// <summary>
    /// Raises IdleAwayDetected once the element has had no mouse or keyboard input for IdleTime after some input
    /// </summary>
    public class InputMonitoringBehavior : Behavior<UIElement>
    {
        /// <summary>
        /// Input has stopped for IdleTime
        /// </summary>
        public event EventHandler IdleAwayDetected;

        private readonly DispatcherTimer timer_ = new DispatcherTimer();

        public InputMonitoringBehavior()
        {
            timer_.Interval = TimeSpan.FromMilliseconds(500);
            timer_.Tick += Timer_Tick;
        }

        /// <summary>
        /// How long the input must stop before IdleAwayDetected is raised
        /// </summary>
        public TimeSpan IdleTime
        {
            get { return timer_.Interval; }
            set { timer_.Interval = value; }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseMove += Element_Input;
            AssociatedObject.PreviewMouseDown += Element_Input;
            AssociatedObject.PreviewMouseUp += Element_Input;
            AssociatedObject.PreviewMouseWheel += Element_Input;
            AssociatedObject.PreviewKeyDown += Element_Input;
            AssociatedObject.PreviewKeyUp += Element_Input;
        }

        protected override void OnDetaching()
        {
            timer_.Stop();
            AssociatedObject.PreviewMouseMove -= Element_Input;
            AssociatedObject.PreviewMouseDown -= Element_Input;
            AssociatedObject.PreviewMouseUp -= Element_Input;
            AssociatedObject.PreviewMouseWheel -= Element_Input;
            AssociatedObject.PreviewKeyDown -= Element_Input;
            AssociatedObject.PreviewKeyUp -= Element_Input;
            base.OnDetaching();
        }

        private void Element_Input(object sender, InputEventArgs e)
        {
            // Each input starts the wait again.
            timer_.Stop();
            timer_.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            timer_.Stop();
            IdleAwayDetected?.Invoke(AssociatedObject, EventArgs.Empty);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new InputMonitoringBehavior();
        }
    }
}
