/*
 * Shows one draggable message popup on the UI thread and tells interested elements when it is
 * shown, when its text changes and when it closes. ShowMessagePopup either updates the text of the
 * popup that is already open, or closes the old one and builds a new Popup around an
 * InvalidMessage, places it, wires mouse dragging and opens it. The open Popup is kept in the
 * read-only InvalidMessage dependency property and its child in m_invalidMessage, and
 * CloseMessagePopup clears both. All three bubbling routed events are raised on the message
 * element. The ParentControl attached property links that element back to this controller while it
 * is shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Ixtevik.DTV_X.View.TaskTray;
using Ixtevik.DTV_X.View.Utility;

namespace Ixtevik.DTV_X.View.CustomPopup
{
    class InvalidMessageController : FrameworkElement
    {
        public const string INVALID_KEY = "無効なキー操作です。";
      
        /// <summary>
        /// Read-only registration: the value can only be written through this key, which
        /// SetInvalidMessage uses, so outside code can read the current popup but not replace it.
        /// </summary>
        private static readonly DependencyPropertyKey InvalidMessagePropertyKey 
            = DependencyProperty.RegisterReadOnly("InvalidMessage", typeof(Popup), typeof(InvalidMessageController), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty InvalidMessageProperty = InvalidMessagePropertyKey.DependencyProperty;

        public Popup InvalidMessage
        {
            get { return (Popup)GetValue(InvalidMessageProperty); }
        }

        /// <summary>
        /// Child of the popup held in InvalidMessage; the two are set together when showing and
        /// reset together in CloseMessagePopup.
        /// </summary>
        private InvalidMessage m_invalidMessage;


        public InvalidMessageController()
            : base()
        {

        }

        public static readonly RoutedEvent MessageShowingEvent
            = EventManager.RegisterRoutedEvent("MessageShowing", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(InvalidMessageController));

        public static void AddMessageShowingHandler(DependencyObject element, RoutedEventHandler handler)
        {
            RoutedEventHelper.AddHandler(element, MessageShowingEvent, handler);
        }

        public static void RemoveMessageShowingHandler(DependencyObject element, RoutedEventHandler handler)
        {
            RoutedEventHelper.RemoveHandler(element, MessageShowingEvent, handler);
        }

        /// <summary>
        /// Returns the args so the caller can check Handled afterwards, or returns null without
        /// raising anything when target is null; the MessageTextUpdate and MessageClosing raisers
        /// follow the same pattern.
        /// </summary>
        internal static RoutedEventArgs RaiseMessageShowingEvent(DependencyObject target, InvalidMessageController source)
        {
            if (target == null)
                return null;

            var args = new RoutedEventArgs(MessageShowingEvent, source);
            RoutedEventHelper.RaiseEvent(target, args);
            return args;
        }

        public static readonly RoutedEvent MessageTextUpdateEvent
            = EventManager.RegisterRoutedEvent("MessageTextUpdate", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(InvalidMessageController));

        public static void AddMessageTextUpdateHandler(DependencyObject element, RoutedEventHandler handler)
        {
            RoutedEventHelper.AddHandler(element, MessageTextUpdateEvent, handler);
        }

        public static void RemoveMessageTextUpdateHandler(DependencyObject element, RoutedEventHandler handler)
        {
            RoutedEventHelper.RemoveHandler(element, MessageTextUpdateEvent, handler);
        }

        internal static RoutedEventArgs RaiseMessageTextUpdateEvent(DependencyObject target, InvalidMessageController source)
        {
            if (target == null)
                return null;

            var args = new RoutedEventArgs(MessageTextUpdateEvent, source);
            RoutedEventHelper.RaiseEvent(target, args);
            return args;
        }

        public static readonly RoutedEvent MessageClosingEvent
            = EventManager.RegisterRoutedEvent("MessageClosing", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(InvalidMessageController));

        public static void AddMessageClosingHandler(DependencyObject element, RoutedEventHandler handler)
        {
            RoutedEventHelper.AddHandler(element, MessageClosingEvent, handler);
        }

        public static void RemoveMessageClosingHandler(DependencyObject element, RoutedEventHandler handler)
        {
            RoutedEventHelper.RemoveHandler(element, MessageClosingEvent, handler);
        }

        internal static RoutedEventArgs RaiseMessageClosingEvent(DependencyObject target, InvalidMessageController source)
        {
            if (target == null)
                return null;

            var args = new RoutedEventArgs(MessageClosingEvent, source);
            RoutedEventHelper.RaiseEvent(target, args);
            return args;
        }

     
        public void ShowMessagePopup(String text , Int32 displayTime)
        {
            // Calls from other threads are queued onto this element's dispatcher and return at
            // once, so the body below runs only on the UI thread.
            if ( !this.Dispatcher.CheckAccess() )
            {
                Action action = new Action(() =>
                    {
                        this.ShowMessagePopup(text,displayTime);
                    });

                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, action);
                return;
            }
            // When a popup is already open, only its text changes and MessageTextUpdate is raised;
            // displayTime is ignored on this path and no new popup is made.
            if (this.InvalidMessage != null && this.InvalidMessage.IsOpen)
            {
                m_invalidMessage.MessageText = text;
                InvalidMessageController.RaiseMessageTextUpdateEvent(m_invalidMessage, this);
                return;
            }
            
            // Drops a popup that is stored but no longer open, raising MessageClosing for it,
            // before the new one replaces it.
            CloseMessagePopup();

            //InvalidMessage
            m_invalidMessage = new InvalidMessage();
            Popup popup = new Popup();
            popup.AllowsTransparency = true;
            popup.PopupAnimation = System.Windows.Controls.Primitives.PopupAnimation.None;
            popup.Child = m_invalidMessage;
            // Absolute placement makes HorizontalOffset and VerticalOffset screen coordinates,
            // which the drag and initial-position code below change directly.
            popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Absolute;
            popup.StaysOpen = true;
                
            //左右上下移動
            Point enterPoint = new Point();
            // Remembers where the button went down, relative to the popup's own root, as the
            // anchor for the drag steps.
            popup.MouseLeftButtonDown += (sender, e) =>
            {
                enterPoint = e.GetPosition(null);
            };
            popup.MouseMove += (sender, e) =>
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    Point p = e.GetPosition(null);
                    // Step from the press point: a press at (10,10) and a move reported at (15,12)
                    // give 5 right and 2 down.
                    double marginWidth = p.X - enterPoint.X;
                    double marginHeight = p.Y - enterPoint.Y;

                    System.Drawing.Rectangle workingArea = TrayHelper.GetWorkingArea();

                    // Each axis is checked on its own, against the tray helper's working area
                    // converted to DIPs. If the step would put the left edge before the area's
                    // left, or the right edge past its right, the horizontal step becomes 0 for
                    // this event. Example: right edge 1920, child width 300, offset 1615, step 10
                    // gives 1625 > 1620, so there is no horizontal move.
                    if (popup.HorizontalOffset + marginWidth < UnitConverter.PointToDeviceIndependentUnits(workingArea.Left, Orientation.Horizontal)
                        || popup.HorizontalOffset + marginWidth > UnitConverter.PointToDeviceIndependentUnits(workingArea.Right, Orientation.Horizontal) - popup.Child.RenderSize.Width)
                    {
                        // DIP単位で ワーキングエリアの左右にいかないように移動 ここでは移動しない
                        marginWidth = 0;
                    }
                    if (popup.VerticalOffset + marginHeight < UnitConverter.PointToDeviceIndependentUnits(workingArea.Top, Orientation.Vertical)
                        || popup.VerticalOffset + marginHeight > UnitConverter.PointToDeviceIndependentUnits(workingArea.Bottom, Orientation.Vertical) - popup.Child.RenderSize.Height)
                    {
                        // DIP単位で ワーキングエリアの上下にいかないように移動　ここでは移動しない
                        marginHeight = 0;
                    }

                    popup.HorizontalOffset += marginWidth;
                    popup.VerticalOffset += marginHeight;
                }
            };

            //初期位置はリモコンキー一覧と一緒
            System.Drawing.Point optimizedPosition = new System.Drawing.Point();
            // When no position is available the offsets stay 0, which with absolute placement is
            // the screen's top-left corner.
            if (TrayHelper.GetPosition(ref optimizedPosition))
            {
                popup.HorizontalOffset = optimizedPosition.X - 1;
                popup.VerticalOffset = optimizedPosition.Y - 1;
            }


            //プロパティセット
            m_invalidMessage.DisplayTime = displayTime;
            m_invalidMessage.MessageText = text;
            // Stored before opening, so a later ShowMessagePopup call made while this popup is
            // open takes the update path above.
            lock (this) { this.SetInvalidMessage(popup); }
            // Lets code holding the message element find this controller through GetParentControl
            // until closing clears it.
            SetParentControl(m_invalidMessage, this);

            //表示
            popup.IsOpen = true;

            // イベントを発生
            RaiseMessageShowingEvent(m_invalidMessage, this);
        }

        public void CloseMessagePopup()
        {
            if ( !this.Dispatcher.CheckAccess() )
            {
                Action action = new Action(() => 
                {
                    this.CloseMessagePopup();
                });

                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, action);
                return;
            }
            lock ( this )
            {

                Popup invalidMessage = this.InvalidMessage;
                if ( invalidMessage != null )
                {
                    UIElement uiElement = invalidMessage.Child;

                    // A MessageClosing handler can mark the event handled to keep the popup open
                    // and the child attached. The controller forgets the popup either way, so the
                    // next ShowMessagePopup builds a new one.
                    var args = InvalidMessageController.RaiseMessageClosingEvent(uiElement, this);
                    if ( !args.Handled )
                    {
                        invalidMessage.IsOpen = false;
                        if ( uiElement != null )
                        {
                            InvalidMessageController.SetParentControl(uiElement, null);
                        }
                    }

                    this.SetInvalidMessage(null);
                    m_invalidMessage = null;
                }
            }
        }

        private void SetInvalidMessage(Popup popup)
        {
            SetValue(InvalidMessagePropertyKey, popup);
        }


        /// <summary>
        /// Attached property on the message element while it is shown; it is registered without
        /// metadata, so it reads null on any other element.
        /// </summary>
        public static readonly DependencyProperty ParentControlProperty =
                DependencyProperty.RegisterAttached("ParentControl", typeof(InvalidMessageController), typeof(InvalidMessageController));

        public static InvalidMessageController GetParentControl(DependencyObject d)
        {
            return ((InvalidMessageController)d.GetValue(ParentControlProperty));
        }

        public static void SetParentControl(DependencyObject d, InvalidMessageController value)
        {
            d.SetValue(ParentControlProperty, value);
        }

    }
}
