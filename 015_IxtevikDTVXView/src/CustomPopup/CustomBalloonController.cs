/*
 * Shows one WPF Popup that hosts a CustomBalloon, and keeps it as the current balloon in a
 * read-only dependency property. On each show request it either rewrites the open balloon in
 * place, when its layout matches, or closes it and builds a new one. Calls made off the dispatcher
 * thread are posted back to it with BeginInvoke, so they finish later. The writing state and media
 * are set through properties first and copied into the balloon when it is shown. Show, update and
 * close raise bubbling routed events on the balloon, which carries an attached ParentControl
 * pointing back to the controller.
 */
using Ixtevik.Tracer;
using Ixtevik.DTV_X.View.TaskTray;
using Ixtevik.DTV_X.View.Utility;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace Ixtevik.DTV_X.View.CustomPopup
{
    /// <summary>
    /// Derives from DependencyObject so that it has a Dispatcher for the thread checks and can
    /// store the current popup in a dependency property.
    /// </summary>
    class CustomBalloonController : DependencyObject
    {
        #region フィールド
        /// <summary>
        /// システムバルーンの残し表示チェック変更通知デリゲート
        /// </summary>
        private RemainCheckChangeDele m_remainCheckChangeDelegate;
        /// <summary>
        /// 次のバルーンを表示するように通知する
        /// </summary>
        private CloseCustomBalloonDele m_closeCustomBalloonDelegate;
        /// <summary>
        /// 現在の書き出し状態
        /// </summary>
        private WritingState m_writingState;
        /// <summary>
        /// Copied only into newly built balloons; the in-place update path leaves an open balloon's
        /// media type unchanged.
        /// </summary>
        private WritingMedia m_wirtingMedia;
        #endregion

        public CustomBalloonController()
        {
            // Do nothing
        }

        public void ShowCustomBalloon(string message)
        {
            // Passes null for both check box texts, which reaches the five-argument overload with
            // an int.MaxValue fade-out and no upper-right text.
            ShowCustomBalloon(message, null, null);
        }

        public void ShowCustomBalloon(string message, int fadeOutTime)
        {
            // Only the message and fade-out are given; all check box texts are null, so
            // SetCheckBoxUpperText leaves the step labels untouched.
            ShowCustomBalloon(message, null, null, fadeOutTime, null);
        }

        public void ShowCustomBalloon(string message, string checkBoxUpperText, string remainCheckText)
        {
            // int.MaxValue is the same value that FadeOutTime reports when no balloon exists.
            ShowCustomBalloon(message, checkBoxUpperText, remainCheckText, int.MaxValue, null);
        }

         #region フィールド／プロパティ／メソッド／イベント定義領域
        #region プロパティ
        public bool IsRemainDisplay
        {
            get { return m_isRemainDisplay; }
            // The delegate runs only when one is assigned and the value actually changes, but the
            // field is stored in every case; an open balloon's check box is not refreshed here,
            // only on the next show or update.
            set
            {
                if (m_remainCheckChangeDelegate != null)
                {
                    if (m_isRemainDisplay != value)
                    {
                        m_remainCheckChangeDelegate(value);
                    }
                }
                m_isRemainDisplay = value;
            }
        }

        /// <summary>
        /// Read when a balloon is shown to choose which label gets the caller's text; setting it
        /// does not change a balloon that is already open.
        /// </summary>
        public WritingState WritingStateProperty
        {
            get { return m_writingState; }

            set { m_writingState = value; }
        }

        public WritingMedia WritingMediaProperty
        {
            get { return m_wirtingMedia;}
            set { m_wirtingMedia = value; }
        }

        /// <summary>
        /// システムバルーンの残し表示チェック変更通知デリゲート
        /// </summary>
        public RemainCheckChangeDele RemainCheckChangeDelegate
        {
            get { return m_remainCheckChangeDelegate; }
            set { m_remainCheckChangeDelegate = value; }
        }

        /// <summary>
        /// 次のバルーンを表示するように通知する
        /// </summary>
        public CloseCustomBalloonDele CloseCustomBalloonDelegate
        {
            get { return m_closeCustomBalloonDelegate; }
            set { m_closeCustomBalloonDelegate = value; }
        }
        #endregion

        #region 定数
        /// <summary>
        /// Appended to the application name to form ApplicationStatus, which is set only when a new
        /// balloon is built.
        /// </summary>
        private const string APPLICATION_STATUS_DESCRIPTION = " ステータス";
        /// <summary>
        /// 現在表示しているバルーンのテキスト
        /// </summary>
        public string DisplayText
        {
            get
            {
                if (CurrentBalloon == null)
                {
                    return string.Empty;
                }
                // The cast relies on the popup's child being the CustomBalloon that
                // ShowCustomBalloon placed there.
                return ((CustomBalloon)CurrentBalloon.Child).BalloonText;
            }
        }

        public string CheckBoxUpperText
        {
            get
            {
                if (CurrentBalloon == null)
                {
                    return string.Empty;
                }
                return ((CustomBalloon)CurrentBalloon.Child).CheckBoxUpperText;
            }
        }

        public string CheckBoxText
        {
            get
            {
                if (CurrentBalloon == null)
                {
                    return string.Empty;
                }
                return ((CustomBalloon)CurrentBalloon.Child).RemainCheckText;
            }
        }

        public int FadeOutTime
        {
            get
            {
                if (CurrentBalloon == null)
                {
                    // With no balloon this returns int.MaxValue, matching the default fade-out
                    // used by the three-argument overload.
                    return int.MaxValue;
                }
                return ((CustomBalloon)CurrentBalloon.Child).FadeOutTime;
            }
        }
        #endregion

        #region フィールド定義
        private bool m_isRemainDisplay = true;
        private string m_applicationName = string.Empty;
        #endregion

        #region プロパティ定義
        /// <summary>
        /// Write-only, and read only when a new balloon is built; an empty name yields just the
        /// status suffix.
        /// </summary>
        public string ApplicationName
        {
            set { m_applicationName = value; }
        }

        public bool IsShowing
        {
            // A popup can be held after a handler blocks closing, so both a current popup and
            // IsOpen are required.
            get { return CurrentBalloon != null && CurrentBalloon.IsOpen; }
        }
        #endregion

        #region メソッド定義
        #region privateアクセスレベルメソッド
        /// <summary>
        /// These labels are instance fields rather than constants; they fill the step labels that
        /// are not currently active.
        /// </summary>
        private string WRITINGSTATE_TEXT = "書き出し中 : ";
        private string CREATEIMAGE_DEFAULTTEXT = "イメージ作成";
        private string WRITE_DEFAULTTEXT = "書き出し";
        private string FINALIZE_DEFAULTTEXT = "ファイナライズ";
        /// <summary>
        /// Routes the caller's text by writing state. In idle, preparing, error or success states
        /// the text becomes the upper check box text and the three step labels get their defaults.
        /// In an active step, the upper text becomes the writing-in-progress prefix and that step's
        /// label gets the caller's text. For example, in Writing with text "3/10", WritingText
        /// becomes "3/10" while CreateImageText and FinalizeText keep their defaults.
        /// </summary>
        private void SetCheckBoxUpperText(string checkBoxUpperText, CustomBalloon customBalloon)
        {
            AppTrace.Debug("Enter SetCheckBoxUpperText", "[V:CustomBalloonController]");
            // A null text leaves every label as it was, so an updated balloon keeps its previous
            // step labels.
            if ((checkBoxUpperText == null) ||
                (customBalloon == null))
            {
                AppTrace.Debug("Exit SetCheckBoxUpperText : checkBoxUpperText == null || customBalloon == null", "[V:CustomBalloonController]");
                return;
            }

            AppTrace.Debug("書き出し状態 = " + m_writingState, "[V:CustomBalloonController]");
            switch (m_writingState)
            {
                case WritingState.Idle:
                case WritingState.Prepare:
                case WritingState.DiscChanging:
                case WritingState.Canceling:
                case WritingState.WritingErrorOccurred:
                case WritingState.FinalizingErrorOccurred:
                case WritingState.CreatingImageErrorOccurred:
                case WritingState.Success:
                    customBalloon.CheckBoxUpperText = checkBoxUpperText;
                    customBalloon.CreateImageText = CREATEIMAGE_DEFAULTTEXT;
                    customBalloon.WritingText = WRITE_DEFAULTTEXT;
                    customBalloon.FinalizeText = FINALIZE_DEFAULTTEXT;
                    break;
                case WritingState.ImageCreating:
                    customBalloon.CheckBoxUpperText = WRITINGSTATE_TEXT;
                    customBalloon.CreateImageText = checkBoxUpperText;
                    customBalloon.WritingText = WRITE_DEFAULTTEXT;
                    customBalloon.FinalizeText = FINALIZE_DEFAULTTEXT;
                    break;
                case WritingState.Writing:
                    customBalloon.CheckBoxUpperText = WRITINGSTATE_TEXT;
                    customBalloon.CreateImageText = CREATEIMAGE_DEFAULTTEXT;
                    customBalloon.WritingText = checkBoxUpperText;
                    customBalloon.FinalizeText = FINALIZE_DEFAULTTEXT;
                    break;
                case WritingState.Finalizing:
                    customBalloon.CheckBoxUpperText = WRITINGSTATE_TEXT;
                    customBalloon.CreateImageText = CREATEIMAGE_DEFAULTTEXT;
                    customBalloon.WritingText = WRITE_DEFAULTTEXT;
                    customBalloon.FinalizeText = checkBoxUpperText;
                    break;
                // States not listed here leave all four labels unchanged.
                default:
                    break;
            }
            AppTrace.Debug("Exit SetCheckBoxUpperText", "[V:CustomBalloonController]");
        }

        /// <summary>
        /// システムバルーンを表示
        /// </summary>
        /// <param name="message"></param>
        /// <param name="checkBoxUpperText"></param>
        /// <param name="remainCheckText"></param>
        /// <param name="fadeOutTime"></param>
        /// <param name="checkBoxUpperRightText"></param>
		public void ShowCustomBalloon(string message, string checkBoxUpperText, string remainCheckText, int fadeOutTime, string checkBoxUpperRightText)
        {
            // Off the dispatcher thread, the same call is re-posted and this one returns at once,
            // so IsShowing and DisplayText may not reflect the new balloon yet.
            if (!Dispatcher.CheckAccess())
            {
                Action action = () =>
                {
                    ShowCustomBalloon(message, checkBoxUpperText, remainCheckText, fadeOutTime, checkBoxUpperRightText);
                };
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
                return;
            }
            if (CurrentBalloon != null && CurrentBalloon.IsOpen)
            {
                CustomBalloon currentCustomBalloon = (CustomBalloon)CurrentBalloon.Child;
                // Only emptiness is compared, not content. An open balloon with a message and no
                // upper text, asked to show a message with upper text, fails this test and is
                // rebuilt.
                if ((string.IsNullOrEmpty(currentCustomBalloon.BalloonText) == string.IsNullOrEmpty(message)) &&
                    (string.IsNullOrEmpty(currentCustomBalloon.CheckBoxUpperText) == string.IsNullOrEmpty(checkBoxUpperText)) &&
                    (string.IsNullOrEmpty(currentCustomBalloon.CheckBoxUpperRightText) == string.IsNullOrEmpty(checkBoxUpperRightText)))
                {
                    // Lines are counted by splitting on '\n', so "a\nb" counts as 2. A different
                    // line count changes the balloon's height, so the popup is rebuilt instead.
                    int textRows = currentCustomBalloon.BalloonText.Split('\n').Length;
                    if (textRows == message.Split('\n').Length)
                    {
                        // The in-place update keeps the same Popup and its dragged position, and
                        // does not touch ApplicationStatus or WritingMediaType.
                        currentCustomBalloon.BalloonText = message;
                        SetCheckBoxUpperText(checkBoxUpperText, currentCustomBalloon);
                        currentCustomBalloon.RemainCheckText = remainCheckText;
                        currentCustomBalloon.FadeOutTime = fadeOutTime;
                        currentCustomBalloon.remainCheck.IsChecked = IsRemainDisplay;
                        currentCustomBalloon.CheckBoxUpperRightText = checkBoxUpperRightText;
                        currentCustomBalloon.WritingStateType = m_writingState;
                        // Listeners get the update event rather than the showing event, because no
                        // new balloon appeared.
                        RaiseBalloonUpdateEvent(currentCustomBalloon, this);
                        return;
                    }
                }
                // Any layout mismatch closes the old popup, raising the closing event, before a
                // fresh one is built below.
                CloseCustomBalloon();
            }

            CustomBalloon customBalloon = new CustomBalloon();
            customBalloon.BalloonText = message;
            SetCheckBoxUpperText(checkBoxUpperText, customBalloon);
            customBalloon.RemainCheckText = remainCheckText;
            customBalloon.FadeOutTime = fadeOutTime;
            customBalloon.CheckBoxUpperRightText = checkBoxUpperRightText;
            customBalloon.ApplicationStatus = m_applicationName + APPLICATION_STATUS_DESCRIPTION;
            customBalloon.WritingMediaType = this.m_wirtingMedia;
            customBalloon.WritingStateType = this.m_writingState;

            // Absolute placement makes HorizontalOffset and VerticalOffset screen positions. This
            // method sets neither, so dragging starts from wherever the offsets already stand.
            Popup popup = new Popup();
            popup.AllowsTransparency = true;
            popup.PopupAnimation = PopupAnimation.Fade;
            popup.Child = customBalloon;
            popup.Placement = PlacementMode.Absolute;
            // StaysOpen keeps the popup open on outside clicks; it closes only through
            // CloseCustomBalloon.
            popup.StaysOpen = true;
            // Shared by the two handlers below and private to this popup; it holds the press point
            // inside the popup.
            Point enterPoint = new Point();
            popup.MouseLeftButtonDown += (sender, e) =>
            {
                // GetPosition(null) measures from the popup's own root, so the point is relative
                // to the balloon, not the screen.
                enterPoint = e.GetPosition(null);
            };

            popup.MouseMove += (sender, e) =>
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // The popup follows the mouse, so the position relative to it returns near
                    // enterPoint after each move. Each event therefore applies only the small step
                    // since the last one.
                    Point mouseHere = e.GetPosition(null);
                    double mouseDifX = mouseHere.X - enterPoint.X;
                    double mouseDifY = mouseHere.Y - enterPoint.Y;

                    var workingArea = TrayHelper.GetWorkingArea();
                    // A move that would put the left edge before the working area, or the right
                    // edge past it, is dropped for this event rather than clamped. With the area's
                    // left at 0, an offset of 5 and a step of -10, the result would be -5, so the
                    // popup stays at 5.
                    if (popup.HorizontalOffset + mouseDifX < UnitConverter.PointToDeviceIndependentUnits(workingArea.Left, System.Windows.Controls.Orientation.Horizontal) ||
                        popup.HorizontalOffset + mouseDifX > UnitConverter.PointToDeviceIndependentUnits(workingArea.Right, System.Windows.Controls.Orientation.Horizontal) - popup.Child.RenderSize.Width)
                        mouseDifX = 0.0;
                    // The same rule applies vertically, using the rendered height so the bottom
                    // edge stays inside the working area.
                    if (popup.VerticalOffset + mouseDifY < UnitConverter.PointToDeviceIndependentUnits(workingArea.Top, System.Windows.Controls.Orientation.Vertical) ||
                        popup.VerticalOffset + mouseDifY > UnitConverter.PointToDeviceIndependentUnits(workingArea.Bottom, System.Windows.Controls.Orientation.Vertical) - popup.Child.RenderSize.Height)
                        mouseDifY = 0.0;

                    popup.HorizontalOffset += mouseDifX;
                    popup.VerticalOffset += mouseDifY;
                }
            };
            // CurrentBalloon is set before the popup opens, so the properties above see the new
            // balloon.
            CurrentBalloon = popup;
            // The attached ParentControl lets handlers that receive the balloon find this
            // controller through GetParentControl.
            SetParentControl(customBalloon, this);
            customBalloon.remainCheck.IsChecked = IsRemainDisplay;
            // The showing event is raised only after the popup is open.
            popup.IsOpen = true;
            RaiseBalloonShowingEvent(customBalloon, this);
        }
        #endregion

        #region publicアクセスレベルメソッド
        /// <summary>
        /// バルーンを閉じる
        /// </summary>
        public void CloseCustomBalloon()
        {
            // Closing is marshalled the same way as showing, so an off-thread close finishes
            // later.
            if (!Dispatcher.CheckAccess())
            {
                Action action = CloseCustomBalloon;
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
                return;
            }

            Popup popup = CurrentBalloon;
            if (popup != null)
            {
                UIElement balloon = popup.Child;

                // The closing event is raised on the balloon; a handler that marks it handled
                // keeps the popup open.
                RoutedEventArgs args = RaiseBalloonClosingEvent(balloon, this);
                if (!args.Handled)
                    popup.IsOpen = false;
                // The popup is forgotten even when closing was blocked, so IsShowing turns false
                // and the next show builds a second popup.
                CurrentBalloon = null;
            }
        }

        /// <summary>
        /// Returns the controller attached by SetParentControl, or the property's default for
        /// elements it was never set on.
        /// </summary>
        public static CustomBalloonController GetParentControl(DependencyObject d)
        {
            return (CustomBalloonController)d.GetValue(ParentControlProperty);
        }
        #endregion
        #endregion

        #region 添付プロパティ
        /// <summary> 現在のバルーン </summary>
        private static readonly DependencyPropertyKey CustomBalloonPropertyKey =
            DependencyProperty.RegisterReadOnly("CustomBalloon", typeof(Popup), typeof(CustomBalloonController), new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Public for reading, but only this class holds the key needed to set it.
        /// </summary>
        public static readonly DependencyProperty CustomBalloonProperty = CustomBalloonPropertyKey.DependencyProperty;
        /// <summary>
        /// The single open balloon. It is set before opening and cleared on close, which the text
        /// and IsShowing properties depend on.
        /// </summary>
        private Popup CurrentBalloon
        {
            get { return (Popup)GetValue(CustomBalloonProperty); }
            set { SetValue(CustomBalloonPropertyKey, value); }
        }

        /// <summary>
        /// Attached to each balloon so that code handling its events can reach the owning
        /// controller.
        /// </summary>
        public static readonly DependencyProperty ParentControlProperty =
            DependencyProperty.RegisterAttached("ParentControl", typeof(CustomBalloonController), typeof(CustomBalloonController));
        #endregion

        #region ルーティングイベント
        /// <summary>
        /// All three events bubble from the balloon element they are raised on.
        /// </summary>
        private static readonly RoutedEvent BalloonShowingEvent =
            EventManager.RegisterRoutedEvent("BalloonShowing", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CustomBalloonController));
        private static readonly RoutedEvent BalloonUpdateEvent =
            EventManager.RegisterRoutedEvent("BalloonUpdate", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CustomBalloonController));
        private static readonly RoutedEvent BalloonClosingEvent =
            EventManager.RegisterRoutedEvent("BalloonClosing", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CustomBalloonController));

        /// <summary>
        /// Private, so only ShowCustomBalloon links a balloon to its controller.
        /// </summary>
        private static void SetParentControl(DependencyObject d, CustomBalloonController value)
        {
            d.SetValue(ParentControlProperty, value);
        }

        /// <summary>
        /// Subscribes to the showing event, which fires after a new popup opens but not on in-place
        /// updates.
        /// </summary>
        public static void AddBalloonShowingHandler(DependencyObject element, RoutedEventHandler handler)
        {
            RoutedEventHelper.AddHandler(element, BalloonShowingEvent, handler);
        }

        public static void RemoveBalloonShowingHandler(DependencyObject element, RoutedEventHandler handler)
        {
            RoutedEventHelper.RemoveHandler(element, BalloonShowingEvent, handler);
        }

        /// <summary>
        /// Returns null for a null target; otherwise it returns the args after raising, so the
        /// caller can read Handled.
        /// </summary>
        public static RoutedEventArgs RaiseBalloonShowingEvent(DependencyObject target, CustomBalloonController source)
        {
            if (target == null)
                return null;

            RoutedEventArgs args = new RoutedEventArgs(BalloonShowingEvent, source);
            RoutedEventHelper.RaiseEvent(target, args);
            return args;
        }

        public static void AddBalloonClosingHandler(DependencyObject element, RoutedEventHandler handler)
        {
            RoutedEventHelper.AddHandler(element, BalloonClosingEvent, handler);
        }

        public static void RemoveBalloonClosingHandler(DependencyObject element, RoutedEventHandler handler)
        {
            RoutedEventHelper.RemoveHandler(element, BalloonClosingEvent, handler);
        }

        /// <summary>
        /// CloseCustomBalloon reads Handled from the returned args to decide whether to close the
        /// popup.
        /// </summary>
        public static RoutedEventArgs RaiseBalloonClosingEvent(DependencyObject target, CustomBalloonController source)
        {
            if (target == null)
                return null;

            RoutedEventArgs args = new RoutedEventArgs(BalloonClosingEvent, source);
            RoutedEventHelper.RaiseEvent(target, args);
            return args;
        }

        public static void AddBalloonUpdateHandler(DependencyObject element, RoutedEventHandler handler)
        {
            RoutedEventHelper.AddHandler(element, BalloonUpdateEvent, handler);
        }

        public static void RemoveBalloonUpdateHandler(DependencyObject element, RoutedEventHandler handler)
        {
            RoutedEventHelper.RemoveHandler(element, BalloonUpdateEvent, handler);
        }

        /// <summary>
        /// Raised only when an open balloon is rewritten in place.
        /// </summary>
        public static RoutedEventArgs RaiseBalloonUpdateEvent(DependencyObject target, CustomBalloonController source)
        {
            if (target == null)
                return null;

            RoutedEventArgs args = new RoutedEventArgs(BalloonUpdateEvent, source);
            RoutedEventHelper.RaiseEvent(target, args);
            return args;
        }
        #endregion
        #endregion
    }
}
