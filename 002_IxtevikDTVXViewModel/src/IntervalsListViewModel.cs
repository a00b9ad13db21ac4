/*
 * Mirrors an interval list as one IntervalMetadata per interval, each carrying its duration, and
 * applies edits back to the underlying list. Edits go through ChangeIntervalList, which turns
 * argument and state exceptions into INVALID_ARGUMENT. After a move, the affected durations are
 * recomputed from the list. GOP-step moves ask the FilePlayViewModel for a GOP position, then use
 * the same move path.
 */
using System;
using System.Collections.ObjectModel;
using Ixtevik.DigitalTV;
using Ixtevik.DTV_X.Model;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 区間一覧 (チャプター編集と区間再生) の VM。区間ごとの IntervalMetadata を区間一覧モデルの上に持つ
    /// </summary>
    public class IntervalsListViewModel : ViewModelBase
    {
        private const string CATEGORY = "[VM:IntervalsList]";

        /// <summary>
        /// GOP 位置を探す刻み (SDK の GOP は 0.5 秒単位)
        /// </summary>
        private const uint GOP_SEARCH_STEP = 500;

        /// <summary>
        /// GOP 位置を問い合わせる再生 VM
        /// </summary>
        private readonly FilePlayViewModel m_filePlayViewModel;

        /// <summary>
        /// 区間一覧モデルから作る
        /// </summary>
        public IntervalsListViewModel(IntervalsListModel intervalsListModel, FilePlayViewModel filePlayViewModel)
        {
            this.IntervalsListModel = intervalsListModel;
            m_filePlayViewModel = filePlayViewModel;
            this.IntervalMetadatas = new ObservableCollection<IntervalMetadata>();
            // A null model, or a model without a list, leaves IntervalMetadatas empty.
            IntervalList list = intervalsListModel == null ? null : intervalsListModel.IntervalList;
            for (int i = 0; list != null && i < list.Count; i++)
            {
                this.IntervalMetadatas.Add(new IntervalMetadata(new IntervalModel(list[i]), GetDuration(i), this));
            }
        }

        /// <summary>
        /// 区間一覧を複製して作る (元の一覧を変えても複製は変わらない)
        /// </summary>
        public IntervalsListViewModel(IntervalsListViewModel source, FilePlayViewModel filePlayViewModel)
            : this(CopyIntervalsListModel(source), filePlayViewModel)
        {
        }

        private static IntervalsListModel CopyIntervalsListModel(IntervalsListViewModel source)
        {
            int result;
            IntervalsListModel copy = new IntervalsListModel(source.IntervalsListModel, out result);
            if (!PixResult.IsSuccess(result))
            {
                AppTrace.Debug("CopyIntervalsListModel: errIntervalsListModel=" + result, CATEGORY);
            }
            return copy;
        }

        public IntervalsListModel IntervalsListModel { get; private set; }

        public uint ContentId
        {
            get { return this.IntervalsListModel.ContentId; }
        }

        /// <summary>
        /// 区間 (一覧の順)
        /// </summary>
        public ObservableCollection<IntervalMetadata> IntervalMetadatas { get; private set; }

        /// <summary>
        /// 開始位置を動かした区間のサムネイルを取り直すか
        /// </summary>
        public bool IsThumbnailEnabled { get; set; }

        /// <summary>
        /// 区間の再生時間 (次の区間の開始、最後の区間は一覧の終わりまで)
        /// </summary>
        private uint GetDuration(int index)
        {
            IntervalList list = this.IntervalsListModel.IntervalList;
            // Example: starts at 0, 30000 and 90000 with EndPosition 120000 give durations of
            // 30000, 60000 and 30000. The subtraction is unsigned, so it relies on the starts
            // increasing up to EndPosition.
            uint end = (index + 1 < list.Count) ? list[index + 1].StartPosition : list.EndPosition;
            return end - list[index].StartPosition;
        }

        /// <summary>
        /// 区間の開始位置を動かす (前の区間と動かした区間の再生時間も変わる)
        /// </summary>
        public int MoveIntervalStartPosition(IntervalMetadata intervalMetadata, uint position)
        {
            int index = this.IntervalMetadatas.IndexOf(intervalMetadata);
            // An item not in the collection gives index -1, which ChangeIntervalList rejects
            // before Move is called.
            int result = ChangeIntervalList("MoveIntervalStartPosition", index, list => list.Move(index, position));
            if (PixResult.IsSuccess(result))
            {
                // A move changes the previous interval's end and this interval's start, so only
                // these two durations are recomputed. Example: moving the second start from 30000
                // to 40000 in the list above makes them 40000 and 50000.
                this.IntervalMetadatas[index - 1].Duration = GetDuration(index - 1);
                intervalMetadata.Duration = GetDuration(index);
            }
            return result;
        }

        /// <summary>
        /// 区間の開始位置を 1 GOP 先 (前) に動かす
        /// </summary>
        public int MoveGopIntervalStartPosition(IntervalMetadata intervalMetadata, bool isForward)
        {
            if (m_filePlayViewModel == null || this.IntervalsListModel.IntervalList == null)
            {
                return (int)VMErrorCode.INVALID_POINTER;
            }
            uint start = intervalMetadata.StartPos;
            uint end = this.IntervalsListModel.IntervalList.EndPosition;
            // Keeps start - 1 below from wrapping round to uint.MaxValue when the interval starts
            // at 0.
            if (!isForward && start == 0)
            {
                return (int)VMErrorCode.INVALID_ARGUMENT;
            }

            // 前は開始直前の GOP、先は開始より後ろで最初の GOP
            uint gopPosition;
            int result;
            if (!isForward)
            {
                // Asks about the position just before start, so a GOP reported at start itself is
                // not used.
                result = m_filePlayViewModel.GetGopPosition(start - 1, out gopPosition);
            }
            else
            {
                // Steps forward 500 at a time until a reported GOP lies past start, a query fails,
                // or probe reaches end. Example: with start 10000, probe 10500 reporting 10000
                // continues, and probe 11000 reporting 11000 stops, so 11000 is used.
                uint probe = start;
                do
                {
                    probe += GOP_SEARCH_STEP;
                    result = m_filePlayViewModel.GetGopPosition(probe, out gopPosition);
                }
                while (PixResult.IsSuccess(result) && gopPosition <= start && probe < end);
            }
            if (!PixResult.IsSuccess(result))
            {
                AppTrace.Debug("MoveGopIntervalStartPosition: errGetGopPosition=" + result, CATEGORY);
                return result;
            }
            // Catches a forward search that reached end without a later GOP, and a backward query
            // that reported a position not before start.
            if (isForward ? gopPosition <= start : gopPosition >= start)
            {
                return (int)VMErrorCode.INVALID_ARGUMENT;
            }
            return MoveIntervalStartPosition(intervalMetadata, gopPosition);
        }

        /// <summary>
        /// 区間を再生するかどうかを変え、その開始をチャプターにする (しない)
        /// </summary>
        public int EnableChapterAndInterval(IntervalMetadata intervalMetadata, bool enable)
        {
            int index = this.IntervalMetadatas.IndexOf(intervalMetadata);
            return ChangeIntervalList("EnableChapterAndInterval", index, list =>
            {
                // チャプター数の上限で断られたときは区間も変えない
                list.EnableChapter(index, enable);
                list.EnableInterval(index, enable);
            });
        }

        /// <summary>
        /// Shared gate for list edits. A missing list or a negative index is refused without
        /// touching the list. Only ArgumentException and InvalidOperationException from the edit
        /// become INVALID_ARGUMENT; other exceptions reach the caller.
        /// </summary>
        private int ChangeIntervalList(string name, int index, Action<IntervalList> change)
        {
            IntervalList list = this.IntervalsListModel.IntervalList;
            if (list == null || index < 0)
            {
                AppTrace.Debug(name + ": no interval, index=" + index, CATEGORY);
                return (int)VMErrorCode.INVALID_ARGUMENT;
            }
            try
            {
                change(list);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is InvalidOperationException)
            {
                AppTrace.Debug(name + ": " + ex.Message + ", index=" + index, CATEGORY);
                return (int)VMErrorCode.INVALID_ARGUMENT;
            }
            return (int)VMErrorCode.SUCCESS;
        }

        /// <summary>
        /// 開始位置を動かした区間のサムネイルを取り直す。
        /// SDK には位置を指定して画像を得る呼び出しがないので、前の位置の画像を外すだけ
        /// </summary>
        public void StartGetThumbnail(IntervalMetadata intervalMetadata)
        {
            intervalMetadata.Thumbnail = null;
        }

        /// <summary>
        /// 位置の次 (前) のチャプターの位置
        /// </summary>
        public int GetNextChapterPosition(uint currentPosition, bool isNext, out uint nextChapterPosition)
        {
            return this.IntervalsListModel.GetNextChapterPosition(currentPosition, isNext, out nextChapterPosition);
        }

        /// <summary>
        /// 別に検出した区間一覧と、区間の区切りがすべて同じか (有効・チャプターは問わない)
        /// </summary>
        public bool IsCorrespondedInterval(IntervalsListModel intervalsListModel)
        {
            IntervalList list = this.IntervalsListModel.IntervalList;
            IntervalList other = intervalsListModel == null ? null : intervalsListModel.IntervalList;
            // A null list on either side, or differing counts, counts as not matching.
            if (list == null || other == null || list.Count != other.Count)
            {
                return false;
            }
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].StartPosition != other[i].StartPosition)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 区間一覧をコンテンツに保存する
        /// </summary>
        public int SaveIntervalsList()
        {
            return this.IntervalsListModel.Save();
        }
    }
}
