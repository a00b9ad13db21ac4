/*
 * Drives a tray-notification balloon hosted in a Popup: it renders a multi-line task list with
 * coloured prefixes, exposes bindable status texts for a media-writing progress panel, and fades
 * itself out on a timer. The constructor registers show, close and update handlers with
 * CustomBalloonController. Each show or update restarts a single reused Storyboard on LayoutRoot
 * opacity: a hold phase of FadeOutTime seconds, then a one-second fade, and then the Popup closes.
 * Ticking the remain checkbox stops that chain and keeps the balloon opaque, and unticking
 * restarts it. m_isClosing, once set by the close handler, turns every later handler into a no-op.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Ixtevik.DTV_X.View.TaskTray;
using Ixtevik.DTV_X.View.Utility;
using System.Windows.Controls.Primitives;

namespace Ixtevik.DTV_X.View.CustomPopup
{
    /// <summary>
    /// カスタムUI通知領域用のコントロールクラス
    /// </summary>
    public partial class CustomBalloon : UserControl
    {
        /// <summary>
        /// Length in seconds of the opaque hold phase before the fade. Zero or less means no timer
        /// is started and the balloon stays until closed some other way.
        /// </summary>
        private int m_fadeOutTime = 0;

        /// <summary>
        /// Set only by OnBalloonClosing and never reset in this class, so after the first close
        /// every guarded handler of this instance returns early.
        /// </summary>
        private bool m_isClosing = false;
        
        /// <summary>
        /// アプリケーション状態
        /// </summary>
        public string ApplicationStatus

        {
            get { return (string)GetValue(ApplicationStatusProperty); }
            set { SetValue(ApplicationStatusProperty, value); }
        }
        public static readonly DependencyProperty
            ApplicationStatusProperty = DependencyProperty.Register("ApplicationStatus", typeof(string), typeof(CustomBalloon), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// 履歴あり新着通知文字列
        /// </summary>
        public string BalloonText
        {
            get
            {
                // A plain Text value wins. Otherwise the text is rebuilt from the Run inlines that
                // the setter creates.
                if (!String.IsNullOrEmpty(this.TaskListTextBlock.Text))
                {
                    return (this.TaskListTextBlock.Text);
                }
                else
                {
                    string displayText = "";
                    if (this.TaskListTextBlock.Inlines.Count > 0)
                    {
                        // Concatenates every Run, including the "\n" separator runs the setter
                        // inserts, so the original line breaks come back. Inlines that are not Run
                        // are skipped.
                        foreach (Inline inline in this.TaskListTextBlock.Inlines)
                        {
                            Run run = inline as Run;
                            if (run != null)
                            {
                                displayText += run.Text;
                            }
                        }
                    }
                    return (displayText);
                }
            }
            set {

                // Old runs are dropped first, so each assignment fully replaces the displayed list
                // rather than appending.
                this.TaskListTextBlock.Inlines.Clear();

                // Splits on "\n" only and keeps empty entries, so "a\n\nb" yields three lines, the
                // middle one empty.
                string[] taskList = value.Split(new string[] { "\n" }, StringSplitOptions.None);
                for (int count = 0; count < taskList.Length; count++)
                {                    
                    // A line starting with STR_RECORDING is split into two runs: the prefix in the
                    // recording colour and the rest in the default foreground.
                    if (taskList[count].StartsWith(STR_RECORDING))
                    {
                        this.TaskListTextBlock.Inlines.Add(
                            new Run(STR_RECORDING)
                            {
                                FontSize = this.TaskListTextBlock.FontSize,
                                Foreground = new SolidColorBrush(s_stringColorRecording)
                            });

                        // Remove(0, prefix length) strips exactly the matched prefix, so
                        // "<prefix>ABC" leaves "ABC".
                        this.TaskListTextBlock.Inlines.Add(
                            new Run(taskList[count].Remove(0, STR_RECORDING.Length))
                            {
                                FontSize = this.TaskListTextBlock.FontSize,
                            });
                    }
                    else if (taskList[count].StartsWith(STR_DELIVERY))
                    {
                        this.TaskListTextBlock.Inlines.Add(
                            new Run(STR_DELIVERY)
                            {
                                FontSize = this.TaskListTextBlock.FontSize,
                                Foreground = new SolidColorBrush(s_stringColorDelivery)
                            });

                        this.TaskListTextBlock.Inlines.Add(
                            new Run(taskList[count].Remove(0, STR_DELIVERY.Length))
                            {
                                FontSize = this.TaskListTextBlock.FontSize,
                            });
                    }
                    else
                    {
                        this.TaskListTextBlock.Inlines.Add(
                            new Run(taskList[count])
                            {
                                FontSize = this.TaskListTextBlock.FontSize
                            });
                    }

                    // A newline run goes between lines but not after the last, so N lines produce
                    // N-1 separator runs.
                    if (count != taskList.Length - 1)
                    {
                        this.TaskListTextBlock.Inlines.Add(
                            new Run("\n")
                           {
                               FontSize = this.TaskListTextBlock.FontSize,
                           });
                    }
                }

                // The row height is 24 units per line, e.g. "x\ny\nz" gives 3 × 24 = 72. An empty
                // string gives 0 even though one empty run was added above.
                if (!String.IsNullOrEmpty(value))
                {
                    string[] splitValue = value?.Split('\n');
                    this.TextRow.Height = splitValue?.Length * 24 ?? 0;
                }
                else
                {
                    this.TextRow.Height = 0;
                }
            }
        }

        /// <summary>
        /// チェックボックス上部表示文字列
        /// </summary>
        ///
        public string CheckBoxUpperText
        {
            get { return (string)GetValue(CheckBoxUpperTextProperty); }
            set { SetValue(CheckBoxUpperTextProperty, value); }
        }
        public static readonly DependencyProperty
            CheckBoxUpperTextProperty = DependencyProperty.Register("CheckBoxUpperText", typeof(string), typeof(CustomBalloon), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// チェックボックス上部右表示文字列
        /// </summary>
        ///
        public string CheckBoxUpperRightText
        {
            get { return (string)GetValue(CheckBoxUpperRightTextProperty); }
            set { SetValue(CheckBoxUpperRightTextProperty, value); }
        }
        public static readonly DependencyProperty
            CheckBoxUpperRightTextProperty = DependencyProperty.Register("CheckBoxUpperRightText", typeof(string), typeof(CustomBalloon), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// DVD_R/MOのディスクイメージ作成状態表示文字列
        /// </summary>
        ///
        public string CreateImageText
        {
            get { return (string)GetValue(CreateImageTextProperty); }
            set { SetValue(CreateImageTextProperty, value); }
        }
        public static readonly DependencyProperty
            CreateImageTextProperty = DependencyProperty.Register("CreateImageText", typeof(string), typeof(CustomBalloon), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// DVD_R/MO書き込み率表示文字列
        /// </summary>
        ///
        public string WritingText
        {
            get { return (string)GetValue(WritingTextProperty); }
            set { SetValue(WritingTextProperty, value); }
        }
        public static readonly DependencyProperty
            WritingTextProperty = DependencyProperty.Register("WritingText", typeof(string), typeof(CustomBalloon), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// DVD_R/MOファイル締め状態表示文字列
        /// </summary>
        ///
        public string FinalizeText
        {
            get { return (string)GetValue(FinalizeTextProperty); }
            set { SetValue(FinalizeTextProperty, value); }
        }
        public static readonly DependencyProperty
            FinalizeTextProperty = DependencyProperty.Register("FinalizeText", typeof(string), typeof(CustomBalloon), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// 取り外さないように注意メッセージ表示文字列
        /// </summary>
        private const string TASKLIST_ITEM_CAUTION_REMOVE_DEVICE = "※書き出し先の機器を取り外さないでください。";
        public string CautionRemoveDeviceText
        {
            // Always returns the fixed constant above. There is no setter and no dependency
            // property behind it.
            get { return TASKLIST_ITEM_CAUTION_REMOVE_DEVICE; }
        }

        /// <summary>
        /// DVD-R/SDCard判別
        /// </summary>

        public WritingMedia WritingMediaType
        {
            get { return (WritingMedia)GetValue(WritingMediaTypeProperty); }
            set { SetValue(WritingMediaTypeProperty, value); }
        }
        public static readonly DependencyProperty
            WritingMediaTypeProperty = DependencyProperty.Register("WritingMediaType", typeof(WritingMedia), typeof(CustomBalloon), new FrameworkPropertyMetadata(WritingMedia.UNKOWN));

        /// <summary>
        /// 予約書き込み状態判別
        /// </summary>
        public WritingState WritingStateType
        {
            get { return (WritingState)GetValue(WritingStateTypeProperty); }
            set { SetValue(WritingStateTypeProperty, value); }
        }
        public static readonly DependencyProperty
            WritingStateTypeProperty = DependencyProperty.Register("WritingStateType", typeof(WritingState), typeof(CustomBalloon), new FrameworkPropertyMetadata(WritingState.Idle));

        /// <summary>
        /// 予約表示チェックボックス表示文字列
        /// </summary>
        ///
        public string RemainCheckText
        {
            get { return (string)GetValue(RemainCheckTextProperty); }
            // An empty value hides the checkbox and clears the dependency-property value. The
            // checkbox Content is bound to that value, so it becomes empty too.
            set
            {
                // A non-empty value both sets the text and shows the checkbox. OnBalloonShowing
                // later uses this same value to choose how the popup is placed vertically.
                if (!String.IsNullOrEmpty(value))
                {
                    SetValue(RemainCheckTextProperty, value);
                    this.remainCheck.Visibility = Visibility.Visible;
                }
                else
                {
                    SetValue(RemainCheckTextProperty, "");
                    this.remainCheck.Visibility = Visibility.Hidden;
                }
            }
        }
        public static readonly DependencyProperty
            RemainCheckTextProperty = DependencyProperty.Register("RemainCheckText", typeof(string), typeof(CustomBalloon), new FrameworkPropertyMetadata(""));

        /// <summary>
        /// テキストブロックの文字色
        /// </summary>
        private static System.Windows.Media.Color s_stringColorRecording =
            System.Windows.Media.Color.FromArgb(0xFF, 0xFF, 0x78, 0x6E);

        /// <summary>
        /// Brush colour for the STR_DELIVERY prefix. s_stringColorRecording is used the same way
        /// for STR_RECORDING.
        /// </summary>
        private static System.Windows.Media.Color s_stringColorDelivery =
            System.Windows.Media.Color.FromArgb(0xFF, 0x00, 0xFF, 0x00);

        /// <summary>
        /// 余白0のマージン
        /// </summary>
        private static Thickness s_zeroMargin = new Thickness(0, 0, 0, 0);

        /// <summary>
        /// チェックボックス上部エリアの上マージン
        /// </summary>
        private static Thickness s_checkBoxAreaUpperMargin = new Thickness(0, 3, 0, 0);


        /// <summary>
        /// One Storyboard instance is reused for both phases. StartAnimation clears its children
        /// and handlers before each use, so at most one animation and one Completed handler are
        /// attached at a time.
        /// </summary>
        private System.Windows.Media.Animation.Storyboard m_storyboard = new System.Windows.Media.Animation.Storyboard();
        private const string STR_RECORDING = "録画中";
        private const string STR_DELIVERY = "配信中";


        
        public CustomBalloon()
        {
            this.InitializeComponent();
            // Registration with the controller ties this control's lifetime events to the three
            // handlers below.
            CustomBalloonController.AddBalloonShowingHandler(this, this.OnBalloonShowing);
            CustomBalloonController.AddBalloonClosingHandler(this, this.OnBalloonClosing);
            CustomBalloonController.AddBalloonUpdateHandler(this, this.OnBalloonUpdate);

            // アニメーションストーリーボードセット
            Storyboard.SetTargetName(this.m_storyboard, "LayoutRoot");
            // Both phases animate LayoutRoot's Opacity, targeted by name, so Begin must receive
            // this control as the name scope.
            Storyboard.SetTargetProperty(this.m_storyboard, new PropertyPath("(UIElement.Opacity)"));
            // HoldEnd keeps the final value after completion, so a finished fade leaves opacity at
            // 0 until the storyboard is stopped.
            this.m_storyboard.FillBehavior = FillBehavior.HoldEnd;
            // The checkbox starts hidden and only appears once RemainCheckText is given a
            // non-empty value.
            this.remainCheck.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// バルーンが開く時のイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBalloonShowing(object sender, RoutedEventArgs e)
        {
            // Once a close has started, showing again does nothing: no timer, no resize, no
            // repositioning.
            if (this.m_isClosing)
            {
                return;
            }

            // アニメーション開始
            if (string.IsNullOrEmpty((string)this.remainCheck.Content) == false)
            {
                // The timer is skipped only when the checkbox has content and is ticked, which is
                // the pinned case. An unticked or indeterminate box still starts it.
                if (this.remainCheck.IsChecked == false || this.remainCheck.IsChecked == null)
                {
                    this.StartAnimation(AnimationType.Keep);
                }
            }
            else
            {
                this.StartAnimation(AnimationType.Keep);
            }

            // The separator is adjusted before placement so the layout reflects the current texts.
            // The offsets below, however, read ActualWidth and ActualHeight from the last
            // completed layout pass.
            UpdateControlHeight();

            TaskBarLocation loc = TrayHelper.GetTrayLocation();
            System.Drawing.Rectangle workArea = TrayHelper.GetWorkingArea();
            // The balloon is expected to be the direct child of a Popup. Its offsets are set from
            // the screen working area, converted through UnitConverter.
            Popup parent = this.Parent as Popup;
            if (loc == TaskBarLocation.Bottom)
            {
                // タスクバーが下部の場合
                parent.HorizontalOffset = UnitConverter.PointToDeviceIndependentUnits(workArea.Right, Orientation.Horizontal) - this.ActualWidth - 1;
                if (!string.IsNullOrEmpty(this.RemainCheckText))
                {
                    // With the checkbox text present, the balloon's bottom edge sits exactly on
                    // the working-area bottom.
                    parent.VerticalOffset = UnitConverter.PointToDeviceIndependentUnits(workArea.Bottom, Orientation.Vertical) - this.ActualHeight;
                }
                else
                {
                    // Without the checkbox text, the checkbox panel's height is left out, so that
                    // hidden panel hangs below the working area. For example, with bottom 1040,
                    // height 200 and panel 40, the offset is 1040 - 160 - 1 = 879.
                    parent.VerticalOffset = UnitConverter.PointToDeviceIndependentUnits(workArea.Bottom, Orientation.Vertical) - (this.ActualHeight - this.CheckBoxAreaPanel.DesiredSize.Height) - 1;
                }
            }
            else if (loc == TaskBarLocation.Top)
            {
                // タスクバーが上部の場合
                parent.HorizontalOffset = UnitConverter.PointToDeviceIndependentUnits(workArea.Right, Orientation.Horizontal) - this.ActualWidth - 1;
                // For a top taskbar the balloon hangs 1 unit below the working-area top, and the
                // checkbox case is not distinguished.
                parent.VerticalOffset = UnitConverter.PointToDeviceIndependentUnits(workArea.Top, Orientation.Vertical) + 1;
            }
            else if (loc == TaskBarLocation.Left)
            {
                // タスクバーが左の場合
                parent.HorizontalOffset = UnitConverter.PointToDeviceIndependentUnits(workArea.Left, Orientation.Horizontal) + 1;
                // For a left taskbar the balloon is placed at the left edge, but the vertical rule
                // matches the bottom-taskbar case.
                if (!string.IsNullOrEmpty(this.RemainCheckText))
                {
                    parent.VerticalOffset = UnitConverter.PointToDeviceIndependentUnits(workArea.Bottom, Orientation.Vertical) - this.ActualHeight;
                }
                else
                {
                    parent.VerticalOffset = UnitConverter.PointToDeviceIndependentUnits(workArea.Bottom, Orientation.Vertical) - (this.ActualHeight - this.CheckBoxAreaPanel.DesiredSize.Height) - 1;
                }
            }
            else if (loc == TaskBarLocation.Right)
            {
                // タスクバーが右の場合
                parent.HorizontalOffset = UnitConverter.PointToDeviceIndependentUnits(workArea.Right, Orientation.Horizontal) - this.ActualWidth - 1;
                if (!string.IsNullOrEmpty(this.RemainCheckText))
                {
                    parent.VerticalOffset = UnitConverter.PointToDeviceIndependentUnits(workArea.Bottom, Orientation.Vertical) - this.ActualHeight;
                }
                else
                {
                    parent.VerticalOffset = UnitConverter.PointToDeviceIndependentUnits(workArea.Bottom, Orientation.Vertical) - (this.ActualHeight - this.CheckBoxAreaPanel.DesiredSize.Height) - 1;
                }
            }

        }

        /// <summary>
        /// バルーンが閉じる時のイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBalloonClosing(object sender, RoutedEventArgs e)
        {
            this.m_isClosing = true;
            // Detaching the hold handler keeps an already running hold phase from chaining into a
            // fade-out and popup close once closing has begun.
            this.m_storyboard.Completed -= this.OnKeepCompleted;
        }

        /// <summary>
        /// バルーンが更新される時のイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBalloonUpdate(object sender, RoutedEventArgs e)
        {
            // アニメーション開始
            if (string.IsNullOrEmpty((string)this.remainCheck.Content) == false)
            {
                // Same rule as in OnBalloonShowing: an update restarts the hold timer from its
                // full length unless the balloon is pinned. This handler has no closing guard and
                // does not reposition the popup.
                if (this.remainCheck.IsChecked == false || this.remainCheck.IsChecked == null)
                {
                    this.StartAnimation(AnimationType.Keep);
                }
            }
            else
            {
                this.StartAnimation(AnimationType.Keep);
            }

            UpdateControlHeight();
        }

        private void UpdateControlHeight()
        {
            // The separator hides when exactly one of BalloonText and CheckBoxUpperText is empty.
            // When both are filled, or both are empty, it is 1 unit high and the checkbox area
            // gets a 3-unit top margin.
            if (string.IsNullOrEmpty(this.BalloonText) != string.IsNullOrEmpty(this.CheckBoxUpperText))
            {
                this.SeparatorGrid.Height = 0;
                this.CheckBoxAreaPanel.Margin = s_zeroMargin;
            }
            else
            {
                this.SeparatorGrid.Height = 1;
                this.CheckBoxAreaPanel.Margin = s_checkBoxAreaUpperMargin;
            }
        }

        /// <summary>
        /// アニメーションタイプ
        /// </summary>
        private enum AnimationType
        {
            /// <summary>
            /// 表示
            /// </summary>
            Keep,
            /// <summary>
            /// フェイドアウト
            /// </summary>
            FadeOut
        }

        /// <summary>
        /// 表示開始アニメーション終了イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnKeepCompleted(object sender, EventArgs e)
        {
            // Guard against a completion that still arrives after closing started.
            if (this.m_isClosing)
            {
                return;
            }

            // アニメーション開始
            this.StartAnimation(AnimationType.FadeOut);
        }

        /// <summary>
        /// フェードアウトアニメーション終了イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFadeOutCompleted(object sender, EventArgs e)
        {
            if (this.m_isClosing)
            {
                return;
            }

            // Closes the host Popup directly instead of going through the controller's close path.
            Popup popup = (Popup)this.Parent;
            popup.IsOpen = false;
        }

        /// <summary>
        /// アニメーション開始
        /// </summary>
        /// <param name="type"></param>
        private void StartAnimation(AnimationType type)
        {
            // アニメーション停止
            this.StopAnimation();

            // Every start first runs StopAnimation, so switching phases never stacks animations or
            // duplicate Completed handlers.
            switch (type)
            {
                case AnimationType.Keep:
                    {
                        // With no positive hold time, no storyboard runs. The preceding stop has
                        // already cleared any hold or fade, so opacity returns to its base value.
                        if (this.m_fadeOutTime <= 0)
                        {
                            break;
                        }
                        // From 1.0 to 1.0 over FadeOutTime seconds, this acts purely as a timer. A
                        // value of 5 gives 5 s opaque, then a 1 s fade, about 6 s in all.
                        DoubleAnimation keepAnimation = new System.Windows.Media.Animation.DoubleAnimation(1.0, 1.0, new Duration(new TimeSpan(0, 0, this.m_fadeOutTime)));
                        this.m_storyboard.Children.Add(keepAnimation);
                        this.m_storyboard.Completed += this.OnKeepCompleted;
                        // The true argument makes the storyboard controllable, which the
                        // Stop(this) call in StopAnimation relies on.
                        this.m_storyboard.Begin(this, true);
                    }
                    break;
                case AnimationType.FadeOut:
                    {
                        // The fade always takes one second, from fully opaque to transparent,
                        // whatever opacity the balloon currently shows.
                        DoubleAnimation fadeOutAnimation = new System.Windows.Media.Animation.DoubleAnimation(1.0, 0.0, new Duration(new TimeSpan(0, 0, 1)));
                        this.m_storyboard.Children.Add(fadeOutAnimation);
                        this.m_storyboard.Completed += this.OnFadeOutCompleted;
                        this.m_storyboard.Begin(this, true);
                    }
                    break;
            }
        }

        /// <summary>
        /// アニメーション停止
        /// </summary>
        private void StopAnimation()
        {
            // Stopping removes the animated value, so Opacity falls back to its base value.
            this.m_storyboard.Stop(this);
            this.m_storyboard.Children.Clear();
            // Removing a handler that is not attached is harmless, so both are removed without
            // tracking which phase ran.
            this.m_storyboard.Completed -= this.OnKeepCompleted;
            this.m_storyboard.Completed -= this.OnFadeOutCompleted;
        }

        private void remainCheck_Checked(object sender, RoutedEventArgs e)
        {
            if (this.m_isClosing)
            {
                return;
            }
            // Records the pinned state on the owning controller. The instance is found by walking
            // up from this control.
            CustomBalloonController controller = CustomBalloonController.GetParentControl(this);
            controller.IsRemainDisplay = true;

            this.StopAnimation();
            // Forces full opacity so that a balloon caught mid-fade becomes fully visible again.
            this.LayoutRoot.Opacity = 1.0;
        }

        private void remainCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.m_isClosing)
            {
                return;
            }
            CustomBalloonController controller = CustomBalloonController.GetParentControl(this);
            controller.IsRemainDisplay = false;
            // Unpinning restarts the hold phase from its full length rather than resuming where it
            // stopped.
            this.StartAnimation(AnimationType.Keep);
        }

        /// <summary>
        /// 閉じるボタンのクリックハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.m_isClosing)
            {
                return;
            }
            CustomBalloonController controller = CustomBalloonController.GetParentControl(this);
            // Closing is delegated to the controller, which presumably triggers OnBalloonClosing
            // through the registered handler.
            controller.CloseCustomBalloon();
        }

        /// <summary>
        /// The new value is read only by the next StartAnimation call and does not change a hold
        /// phase that is already running.
        /// </summary>
        public int FadeOutTime
        {
            get
            {
                return m_fadeOutTime;
            }
            set
            {
                m_fadeOutTime = value;
            }
        }
    }
}
