/*
 * Shows a message inside a parent Popup beside the taskbar and hides it after DisplayTime seconds.
 * InvalidMessageController raises showing, text-update and closing events, and the constructor
 * registers a handler for each. Showing and text-update both restart a single reused storyboard
 * that works as a timer. Showing also moves the popup into a corner of the work area. When the
 * timer completes, the popup is closed and the controller is told. Once closing has been
 * signalled, every later event is ignored.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Ixtevik.DTV_X.View.TaskTray;
using Ixtevik.DTV_X.View.Utility;


namespace Ixtevik.DTV_X.View.CustomPopup
{
    /// <summary>
    /// Interaction logic for InvalidMessage.xaml
    /// </summary>
    public partial class InvalidMessage : UserControl
    {
        #region public/protected member variable

        /// <summary>
        /// Text of the message, with an empty string as its default.
        /// </summary>
        public static readonly DependencyProperty MessageTextProperty
            = DependencyProperty.Register("MessageText",
                                          typeof(String),
                                          typeof(InvalidMessage),
                                          new FrameworkPropertyMetadata(""));

        #endregion


        #region private member variable

        /// <summary>
        /// Set by the closing handler and never reset in this class, so once true it blocks every
        /// restart and the auto-close.
        /// </summary>
        private Boolean m_isClosing = false;
        /// <summary>
        /// Whole seconds, used as the seconds part of a TimeSpan: 2 gives 00:00:02.
        /// </summary>
        private Int32 m_displayTime = 2;    // the message display time
        /// <summary>
        /// One storyboard is reused: each start clears it and adds one fresh animation.
        /// </summary>
        private Storyboard m_storyboard = new Storyboard();

        #endregion


        #region constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public InvalidMessage()
        {
            InitializeComponent();
            InvalidMessageController.AddMessageShowingHandler(this, OnMessageShowing);
            InvalidMessageController.AddMessageClosingHandler(this, OnMessageClosing);
            InvalidMessageController.AddMessageTextUpdateHandler(this, OnMessageTextUpdate);
            
            // The name is resolved when Begin runs against this control, so the XAML must define
            // an element named LayoutRoot.
            Storyboard.SetTargetName(m_storyboard, "LayoutRoot");
            Storyboard.SetTargetProperty(m_storyboard, new PropertyPath("(UIElement.Opacity)"));
        }

        #endregion


        #region public/protected member property

        public String MessageText
        {
            get { return (String)GetValue(MessageTextProperty); }
            set { SetValue(MessageTextProperty, value); }
        }

        /// <summary>
        /// Set the message display time (Default:2(s)).
        /// </summary>
        public Int32 DisplayTime
        {
            get { return m_displayTime; }
            // A new value applies only from the next start and does not change a timer that is
            // already running.
            set { m_displayTime = value; }
        }

        #endregion


        #region private method

        /// <summary>
        /// Handler for message showing.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMessageShowing(Object sender, RoutedEventArgs e)
        {
            if(m_isClosing == true)
            {
                return;
            }

            // Restarts the full display time each time the message is shown.
            StartAnimation();

            TaskBarLocation taskBarLocation = TrayHelper.GetTrayLocation();
            System.Drawing.Rectangle workArea = TrayHelper.GetWorkingArea();

            // The offset code below needs this control to be the direct child of a Popup; with any
            // other parent, parent is null and setting an offset throws.
            Popup parent = this.Parent as Popup;


            // Puts the popup in the bottom-right corner of the work area, 1 unit in from each
            // edge. For example, a converted right edge of 1920 and an ActualWidth of 300 give a
            // HorizontalOffset of 1619.
            if (taskBarLocation == TaskBarLocation.Bottom)
            {
                parent.HorizontalOffset
                    = UnitConverter.PointToDeviceIndependentUnits(workArea.Right, Orientation.Horizontal)
                      - this.ActualWidth - 1.0;
                parent.VerticalOffset
                    = UnitConverter.PointToDeviceIndependentUnits(workArea.Bottom, Orientation.Vertical)
                      - this.ActualHeight - 1.0;
            }
            else if (taskBarLocation == TaskBarLocation.Top)
            {
                // Top taskbar: right-aligned, 1 unit below the top of the work area.
                parent.HorizontalOffset
                    = UnitConverter.PointToDeviceIndependentUnits(workArea.Right, Orientation.Horizontal)
                       - this.ActualWidth - 1.0;
                parent.VerticalOffset
                    = UnitConverter.PointToDeviceIndependentUnits(workArea.Top, Orientation.Vertical)
                       + 1.0;
            }
            else if (taskBarLocation == TaskBarLocation.Left)
            {
                // Left taskbar: bottom-left corner, 1 unit right of the work area's left edge.
                parent.HorizontalOffset
                    = UnitConverter.PointToDeviceIndependentUnits(workArea.Left, Orientation.Horizontal)
                       + 1.0;
                parent.VerticalOffset
                    = UnitConverter.PointToDeviceIndependentUnits(workArea.Bottom, Orientation.Vertical)
                       - this.ActualHeight - 1.0;
            }
            else if (taskBarLocation == TaskBarLocation.Right)
            {
                // Right taskbar: bottom-right corner of the work area, which ends where the
                // taskbar begins; any other location leaves the offsets unchanged.
                parent.HorizontalOffset
                    = UnitConverter.PointToDeviceIndependentUnits(workArea.Right, Orientation.Horizontal)
                       - this.ActualWidth - 1.0;
                parent.VerticalOffset
                    = UnitConverter.PointToDeviceIndependentUnits(workArea.Bottom, Orientation.Vertical)
                       - this.ActualHeight - 1.0;
            }


        }

        /// <summary>
        /// Handler for message closing.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMessageClosing(Object sender, RoutedEventArgs e)
        {
            m_isClosing = true;
        }

        /// <summary>
        /// Handler for message text updating.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMessageTextUpdate(Object sender, RoutedEventArgs e)
        {
            if(m_isClosing == true)
            {
                return;
            }
            
            // Restarting gives the updated text the full display time again.
            StartAnimation();
        }

        /// <summary>
        /// Handler for Display Completed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDisplayCompleted(Object sender, EventArgs e)
        {
            // Exit when window is closed.
            if (this.m_isClosing)
            {
                return;
            }

            // Hard cast: a parent that is not a Popup throws here.
            var parent = (Popup)this.Parent;
            parent.IsOpen = false;

            InvalidMessageController invalidMessageController
                = InvalidMessageController.GetParentControl(this);
            // Lets the controller finish its own closing after the popup is hidden.
            invalidMessageController.CloseMessagePopup();
        }

        /// <summary>
        /// Start animation with storyboard.
        /// </summary>
        private void StartAnimation()
        {
            // Stop animation before starting
            StopAnimation();

            // StopAnimation has just removed this handler, so there is only one subscription and
            // Completed runs the handler once.
            m_storyboard.Completed += OnDisplayCompleted;

            DoubleAnimation doubleAnimation = null;

            // Goes from 1.0 to 1.0, so the opacity never visibly changes; the animation only
            // measures m_displayTime seconds.
            doubleAnimation = new DoubleAnimation(1.0, 1.0,
                new Duration(new TimeSpan(0, 0, m_displayTime)));

            m_storyboard.Children.Add(doubleAnimation);
            // Controllable begin, which StopAnimation needs so that Stop(this) can halt it.
            m_storyboard.Begin(this, true);
        }

        /// <summary>
        /// Stop animation with storyboard.
        /// </summary>
        private void StopAnimation()
        {
            m_storyboard.Stop(this);
            // Without clearing, each restart would add another animation to the storyboard.
            m_storyboard.Children.Clear();
            m_storyboard.Completed -= OnDisplayCompleted;
        }

        #endregion
    }
}
