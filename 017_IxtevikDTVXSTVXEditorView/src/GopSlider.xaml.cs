/*
 * Keeps the position slider in step with the player and handles seeks, marker drags and marker
 * selection. While the control is loaded, a timer polls the position every 500 ms. A flag set from
 * drag start to drag end stops the poll from moving the thumb under the user. Every seek tells
 * FilePlayViewModel and sets the slider at once. Marker drags move only a render transform until
 * release, then turn the pixel offset into milliseconds using the slider maximum, the same
 * proportion the converter uses to place markers.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.DTV_X.STVXEditor.View
{
    /// <summary>
    /// 再生位置のスライダーと、その下に並ぶ区間の開始 (マーカー) の列。
    /// マーカーの選択はチャプター一覧と揃う (lbBlock が SelectionSyncManager の A 側)
    /// </summary>
    public partial class GopSlider : UserControl
    {
        /// <summary>再生位置を読み直す間隔</summary>
        private static readonly TimeSpan POSITION_INTERVAL = TimeSpan.FromMilliseconds(500);

        private readonly DispatcherTimer m_positionTimer;
        private bool m_isDraggingPosition;

        public GopSlider()
        {
            InitializeComponent();
            // The timer belongs to this control's Dispatcher, so its ticks run on the UI thread,
            // and Background priority lets input and rendering go first.
            m_positionTimer = new DispatcherTimer(POSITION_INTERVAL, DispatcherPriority.Background, (s, e) => UpdatePosition(), Dispatcher);
            // Polling follows Loaded and Unloaded, so a control taken out of the tree stops asking
            // for the position.
            Loaded += (s, e) => m_positionTimer.Start();
            Unloaded += (s, e) => m_positionTimer.Stop();
        }

        private TabViewModel Tab
        {
            get
            {
                MainWindowViewModel vm = DataContext as MainWindowViewModel;
                return vm == null ? null : vm.TabViewModel;
            }
        }

        private FilePlayViewModel FilePlay
        {
            get { return Tab == null ? null : Tab.FilePlayViewModel; }
        }

        /// <summary>再生位置と長さをスライダーに写す (動かしている間はしない)</summary>
        private void UpdatePosition()
        {
            FilePlayViewModel filePlay = FilePlay;
            if (m_isDraggingPosition || filePlay == null || Tab.ContentMetadata == null)
            {
                return;
            }
            uint position, duration;
            if (PixResult.IsSuccess(filePlay.GetPlaytimeInfo(Tab.ContentMetadata.ContentId, out position, out duration)))
            {
                // Maximum is set before Value so that a position beyond the old maximum is not
                // clamped.
                sldPosition.Maximum = duration;
                sldPosition.Value = position;
            }
        }

        private void Seek(uint position)
        {
            FilePlayViewModel filePlay = FilePlay;
            if (filePlay != null)
            {
                filePlay.SetSeekPosition(position);
            }
            // The thumb moves at once instead of waiting up to 500 ms for the next poll.
            sldPosition.Value = position;
        }

        private void sldPosition_DragStarted(object sender, DragStartedEventArgs e)
        {
            m_isDraggingPosition = true;
        }

        private void sldPosition_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            m_isDraggingPosition = false;
            Seek((uint)sldPosition.Value);
        }

        private void sldPosition_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // クリックでの移動 (IsMoveToPointEnabled): ドラッグの終わりは DragCompleted が扱う
            if (!m_isDraggingPosition)
            {
                // Deferred at Input priority so Value is read after this mouse event has been
                // fully handled.
                Dispatcher.BeginInvoke(new Action(() => Seek((uint)sldPosition.Value)), DispatcherPriority.Input);
            }
        }

        #region マーカー

        private void Marker_DragStarted(object sender, DragStartedEventArgs e)
        {
            IntervalMetadata item = ((FrameworkElement)sender).DataContext as IntervalMetadata;
            // Dragging an unselected marker makes it the only selection, which runs the selection
            // sync; dragging one of several selected markers keeps them all.
            if (item != null && !lbBlock.SelectedItems.Contains(item))
            {
                lbBlock.SelectedItem = item;
            }
            InterestElementManager.Interest = item;
        }

        private void Marker_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb thumb = (Thumb)sender;
            TranslateTransform move = thumb.RenderTransform as TranslateTransform;
            if (move == null)
            {
                thumb.RenderTransform = move = new TranslateTransform();
            }
            move.X += e.HorizontalChange;
        }

        /// <summary>放した位置を区間の新しい開始にする (動かせなければ元の位置に戻る)</summary>
        private void Marker_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            Thumb thumb = (Thumb)sender;
            TranslateTransform move = thumb.RenderTransform as TranslateTransform;
            // The transform is removed before any check, so the marker snaps back to its bound
            // position even when the drop is ignored.
            thumb.RenderTransform = null;
            IntervalMetadata item = thumb.DataContext as IntervalMetadata;
            if (item == null || move == null || lbBlock.ActualWidth <= 0)
            {
                return;
            }
            // Offset is scaled by duration over width: width 800, Maximum 3,600,000, StartPos
            // 60,000 and a drag of +40 px give 60,000 + 180,000 = 240,000.
            double position = item.StartPos + move.X / lbBlock.ActualWidth * sldPosition.Maximum;
            // Clamped to 0..Maximum before the uint cast, so dragging past either end lands on the
            // start or the end.
            item.StartPos = (uint)Math.Max(0, Math.Min(sldPosition.Maximum, position));
            Seek(item.StartPos);
        }

        #endregion

        #region 選択 (EditorWindow から、両方のリストの選択が変わったとき)

        /// <summary>マーカーの選択が変わった (一覧に写した後)</summary>
        public void lbBlock_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MoveSliderForSelectionChanged(lbBlock, e);
            UpdateMostFrontSelectedItem(lbBlock);
            PauseOnSelectionChanged(lbBlock, e);
        }

        /// <summary>新しく選んだ区間の開始へ再生位置を動かす</summary>
        public void MoveSliderForSelectionChanged(ListBox lb, SelectionChangedEventArgs e)
        {
            IntervalMetadata item = e.AddedItems.OfType<IntervalMetadata>().LastOrDefault();
            if (item != null)
            {
                Seek(item.StartPos);
            }
        }

        /// <summary>最後に選んだ区間のマーカーを前に出し、操作の対象にする</summary>
        public void UpdateMostFrontSelectedItem(ListBox lb)
        {
            IntervalMetadata front = lb.SelectedItems.OfType<IntervalMetadata>().LastOrDefault();
            // Z order is applied to lbBlock's containers whichever list lb is; only the front item
            // gets 1, and items with no generated container are skipped.
            foreach (object item in lbBlock.Items)
            {
                UIElement container = lbBlock.ItemContainerGenerator.ContainerFromItem(item) as UIElement;
                if (container != null)
                {
                    Panel.SetZIndex(container, item == front ? 1 : 0);
                }
            }
            // Null when nothing is selected; a different value raises InterestChanged.
            InterestElementManager.Interest = front;
        }

        /// <summary>区間を選んだら再生を一時停止する</summary>
        public void PauseOnSelectionChanged(ListBox lb, SelectionChangedEventArgs e)
        {
            FilePlayViewModel filePlay = FilePlay;
            // Pauses only in file-play state when not already paused; a change that only removes
            // items never pauses.
            if (e.AddedItems.Count > 0 && filePlay != null && Tab.TabViewModelState == TabViewModel.State.FilePlayState
                && filePlay.PauseState != PauseState.Pause)
            {
                filePlay.Pause();
            }
        }

        #endregion
    }

    /// <summary>
    /// 位置 (ミリ秒) を、長さ・幅から横の座標にする
    /// </summary>
    public class PositionToOffsetConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Position must be a uint and duration and width doubles; other types or a
            // non-positive duration give offset 0.
            if (values.Length < 3 || !(values[0] is uint) || !(values[1] is double) || !(values[2] is double) || (double)values[1] <= 0)
            {
                return 0.0;
            }
            // 900,000 of 3,600,000 on an 800 px width gives 200.
            return (uint)values[0] / (double)values[1] * (double)values[2];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
