/*
 * Builds the detail pane for the current viewing or playback, a recording, a reservation, or a
 * guide program, fetching a ContentMetadata from the list view models reached through
 * MainWindowViewModel.SubWindowViewModel. Every public Create method ends in Show, which sets
 * DetailType and ContentMetadata and raises their notifications, so the pane changes even when a
 * fetch fails. Failed fetches pass through Finish, which logs the code. Viewing and guide details
 * refresh program info through ProgramListViewModel, but fall back to the data already held when
 * that refresh fails.
 */
using Ixtevik.DigitalTV;
using Ixtevik.DTV_X.Model;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 番組詳細 (視聴中・録画・予約・番組表の番組) の表示内容
    /// </summary>
    public class DetailInfoWindowViewModel : WorkspaceViewModel
    {
        private const string CATEGORY = "[VM:DetailInfo]";

        /// <summary>
        /// 詳細の種類
        /// </summary>
        public enum DetailInfoType
        {
            /// <summary>まだ何も表示していない</summary>
            None,
            /// <summary>視聴中 (放送)</summary>
            Viewing,
            /// <summary>録画番組</summary>
            Record,
            /// <summary>予約</summary>
            Reservation,
            /// <summary>番組表・番組検索の番組</summary>
            Program,
        }

        private readonly MainWindowViewModel m_mainWindowViewModel;
        private ContentMetadata m_contentMetadata;
        private DetailInfoType m_detailInfoType = DetailInfoType.None;

        public DetailInfoWindowViewModel(MainWindowViewModel mainWindowViewModel)
        {
            m_mainWindowViewModel = mainWindowViewModel;
        }

        /// <summary>
        /// 表示する番組 (取得に失敗したときは null)
        /// </summary>
        public ContentMetadata ContentMetadata
        {
            get { return m_contentMetadata; }
            private set
            {
                m_contentMetadata = value;
                OnPropertyChanged(nameof(ContentMetadata));
            }
        }

        public DetailInfoType DetailType
        {
            get { return m_detailInfoType; }
            private set
            {
                m_detailInfoType = value;
                OnPropertyChanged(nameof(DetailType));
            }
        }

        /// <summary>
        /// 視聴中の番組の詳細。再生中なら録画の詳細、放送なら番組情報を読み直す
        /// </summary>
        public int CreateDetailViewingInfo(bool isPlaying)
        {
            TabViewModel tab = m_mainWindowViewModel.TabViewModel;
            ContentMetadata current = tab != null ? tab.ContentMetadata : null;
            // With no tab or no current content, an empty Viewing pane is shown and kProcNoData is
            // returned.
            if (current == null)
            {
                Show(null, DetailInfoType.Viewing);
                return AppConst.kProcNoData;
            }
            if (isPlaying)
            {
                // During playback the recording is looked up by the tab's ContentId; the failure
                // code is still returned after the fallback display.
                int result = CreateDetailRecordInfo(current.ContentId);
                if (!PixResult.IsSuccess(result))
                {
                    // ファイル再生など録画一覧にない再生は再生中の情報のまま
                    Show(current, DetailInfoType.Record);
                }
                return result;
            }
            return ShowProgram(current, DetailInfoType.Viewing);
        }

        /// <summary>
        /// 録画番組の詳細
        /// </summary>
        public int CreateDetailRecordInfo(uint contentId)
        {
            ContentsListViewModel contents = m_mainWindowViewModel.SubWindowViewModel.ContentsListViewModel;
            ContentMetadata metadata;
            int result = contents.GetContentMetadata(contentId, out metadata);
            if (PixResult.IsSuccess(result) && metadata != null)
            {
                // Detail is read only when the lookup gave a metadata object, and the detail-read
                // code then replaces the lookup code.
                result = contents.GetDetailInfoinContentMetadata(new System.Collections.Generic.List<ContentMetadata> { metadata });
            }
            return Finish(result, metadata, DetailInfoType.Record, "CreateDetailRecordInfo: contentId = " + contentId);
        }

        /// <summary>
        /// 予約の詳細 (番組予約なら番組情報と重複も読む)
        /// </summary>
        public int CreateDetailInfoReserve(uint reservationId)
        {
            ContentMetadata metadata;
            int result = m_mainWindowViewModel.SubWindowViewModel.ReservationListViewModel.GetReservationMetadata(reservationId, out metadata, true);
            return Finish(result, metadata, DetailInfoType.Reservation, "CreateDetailInfoReserve: reservationId = " + reservationId);
        }

        /// <summary>
        /// 番組表・番組検索で選んだ番組の詳細 (番組情報を読み直す)
        /// </summary>
        public int CreateDetailInfoEPG(ContentMetadata program)
        {
            if (program == null)
            {
                // A null program still clears the pane to an empty Program view and logs the
                // failure.
                return Finish(AppConst.kProcFailed, null, DetailInfoType.Program, "CreateDetailInfoEPG: program = null");
            }
            return ShowProgram(program, DetailInfoType.Program);
        }

        /// <summary>
        /// 番組情報を読み直して表示する (読み直せなくても手元の情報で表示する)
        /// </summary>
        private int ShowProgram(ContentMetadata program, DetailInfoType type)
        {
            ProgramInfo programInfo;
            // On success the passed object itself is updated, so the tab's current metadata or the
            // caller's guide entry gets the fresh program info.
            int result = m_mainWindowViewModel.SubWindowViewModel.ProgramListViewModel.GetProgramDetailInfo(program.ProgramId, out programInfo);
            if (PixResult.IsSuccess(result))
            {
                program.UpdateContentMetadata(programInfo);
            }
            Show(program, type);
            // Returns the refresh code even though the pane was always updated.
            return result;
        }

        private int Finish(int result, ContentMetadata metadata, DetailInfoType type, string trace)
        {
            if (!PixResult.IsSuccess(result))
            {
                // Only failures are logged; the pane is updated either way.
                AppTrace.Debug(trace + ", result = " + result, CATEGORY);
            }
            Show(metadata, type);
            return result;
        }

        private void Show(ContentMetadata metadata, DetailInfoType type)
        {
            // DetailType is set first, so the type already matches when the ContentMetadata
            // notifications fire.
            DetailType = type;
            // 同じ番組を読み直したときも画面の値を入れ替えるため、一度外す
            ContentMetadata = null;
            ContentMetadata = metadata;
        }
    }
}
