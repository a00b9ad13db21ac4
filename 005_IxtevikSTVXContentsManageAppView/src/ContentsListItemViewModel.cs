/*
 * Wraps one recorded program's ContentMetadata as a row for a bound list. The constructor copies
 * the title, start time, duration, thumbnails, extraction, new and protection flags and two
 * formatted strings out of the metadata. It then listens to the metadata's PropertyChanged, so
 * later changes flow into the matching row properties, and OnDispose removes that listener. Every
 * row property except RemainCopyCount has a private setter, so outside code can change only that
 * one.
 */
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.DTV_X.Types;
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Input;
using System.Threading.Tasks;
using Ixtevik.MvvmToolkit.Commands;

namespace Ixtevik.STVXContentsManageApp.ViewModel
{
    public class ContentsListItemViewModel : ViewModel
    {
        /// <summary>
        /// Contentオブジェクト
        /// </summary>
        public ContentMetadata Content { get; private set; }

        private string m_title;
        /// <summary>
        /// 番組名
        /// </summary>
        public string Title
        {
            get
            {
                return m_title;
            }
            private set
            {
                SetProperty(ref m_title, value, nameof(Title));
            }
        }
        private DateTime m_startTime;
        /// <summary>
        /// 録画開始時刻
        /// </summary>
        public DateTime StartTime
        {
            get
            {
                return m_startTime;
            }
            private set
            {
                SetProperty(ref m_startTime, value, nameof(StartTime));
            }
        }
        private TimeSpan m_duration;
        /// <summary>
        /// 録画時間
        /// </summary>
        public TimeSpan Duration
        {
            get
            {
                return m_duration;
            }
            private set
            {
                SetProperty(ref m_duration, value, nameof(Duration));
            }
        }
        private Dictionary<uint, Stream> m_thumbnail;
        /// <summary>
        /// サムネイル情報
        /// </summary>
        public Dictionary<uint, Stream> Thumbnail
        {
            get
            {
                return m_thumbnail;
            }
            private set
            {
                SetProperty(ref m_thumbnail, value, nameof(Thumbnail));
            }
        }
        private bool m_isExtracted;
        /// <summary>
        /// 抽出済みかどうか
        /// </summary>
        public bool IsExtracted
        {
            get
            {
                return m_isExtracted;
            }
            private set
            {
                SetProperty(ref m_isExtracted, value, nameof(IsExtracted));
            }
        }
        /// <summary>
        /// Holds the inverse of the metadata's IsFileWatched, both at construction and whenever
        /// that field changes.
        /// </summary>
        private bool m_isNew;
        /// <summary>
        /// 新着かどうか
        /// </summary>
        public bool IsNew
        {
            get
            {
                return m_isNew;
            }
            private set
            {
                SetProperty(ref m_isNew, value, nameof(IsNew));
            }
        }
        private bool m_isProtected;
        /// <summary>
        /// 消去禁止かどうか
        /// </summary>
        public bool IsProtected
        {
            get
            {
                return m_isProtected;
            }
            private set
            {
                SetProperty(ref m_isProtected, value, nameof(IsProtected));
            }
        }
        /// <summary>
        /// Built by StringConverter from the whole metadata and rebuilt when BroadcastingType,
        /// DigitalNumber, BranchNumber or ServiceId change.
        /// </summary>
        private string m_threeDigitNumber;
        public string ThreeDigitNumber
        {
            get
            {
                return m_threeDigitNumber;
            }
            private set
            {
                SetProperty(ref m_threeDigitNumber, value, nameof(ThreeDigitNumber));
            }
        }
        /// <summary>
        /// Filled once in the constructor through GetRemainCopyCountString; no metadata change
        /// updates it afterwards, only an assignment through this public setter does.
        /// </summary>
        private string m_remainCopyCount;
        public string RemainCopyCount
        {
            get
            {
                return m_remainCopyCount;
            }
            set
            {
                SetProperty(ref m_remainCopyCount, value, nameof(RemainCopyCount));
            }
        }
        /// <summary>
        /// Computed from Content.RecordMode on every read and never raised through PropertyChanged,
        /// so a bound view sees a new value only when it reads the property again.
        /// </summary>
        public string RecordModeString
        {
            get
            {
                return StringConverter.GetRecordModeSimpleString(Content.RecordMode);
            }
        }
        public DelegateCommand m_updateThumbnailCommand;
        /// <summary>
        /// Declared async void so it fits the parameterless command delegate; it moves
        /// UpdateThumbnail onto a thread-pool thread and returns to the command at the first await.
        /// </summary>
        async void UpdateThumbnailCommandExecute()
        {
            await Task.Run(() =>
            {
                UpdateThumbnail();
            });
        }
        /// <summary>
        /// Creates the DelegateCommand on first access and returns that same instance on every
        /// later access.
        /// </summary>
        public ICommand UpdateThumbnaiCommand
        {
            get
            {
                if (m_updateThumbnailCommand == null)
                {
                    m_updateThumbnailCommand = new DelegateCommand(UpdateThumbnailCommandExecute);
                }
                return m_updateThumbnailCommand;
            }
        }
        /// <summary>
        /// The subscription keeps the row current after construction, and it also keeps a reference
        /// from the metadata back to this row until OnDispose removes it.
        /// </summary>
        public ContentsListItemViewModel(ContentMetadata content)
        {
            Content = content;
            Content.PropertyChanged += ContentPropertyChanged;

            Title = content.RecordTitle;
            StartTime = content.RecordStartTime;
            Duration = content.RecordDuration;
            IsExtracted = content.AppExtractionState == AppExtractionState.Extracted;
            IsNew = !content.IsFileWatched;
            IsProtected = content.DeleteProtected;
            Thumbnail = content.Thumbnail;

            ThreeDigitNumber = StringConverter.GetThreeDigitNumberString(Content);
            RemainCopyCount = GetRemainCopyCountString(content);
        }
        /// <summary>
        /// Detaching here stops a disposed row from receiving and applying metadata changes.
        /// </summary>
        protected override void OnDispose(bool disposing)
        {
            base.OnDispose(disposing);
            Content.PropertyChanged -= ContentPropertyChanged;
        }
        /// <summary>
        /// サムネイルを最新の情報に更新する
        /// </summary>
        void UpdateThumbnail()
        {
            var thumbnails = Content.Thumbnail;
        }

        /// <summary>
        /// Maps a changed metadata property name to the row property that mirrors it; other names,
        /// including RecordTitle and RecordStartTime, are ignored, so Title and StartTime keep
        /// their constructor values. The sender is cast to ContentMetadata, so this handler expects
        /// to be attached only to metadata objects.
        /// </summary>
        private void ContentPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Thumbnail":
                    Thumbnail = ((ContentMetadata)sender).Thumbnail;
                    break;
                case "AppExtractionState":
                    IsExtracted = ((ContentMetadata)sender).AppExtractionState == AppExtractionState.Extracted;
                    break;
                case "IsFileWatched":
                    IsNew = !((ContentMetadata)sender).IsFileWatched;
                    break;
                case "DeleteProtected":
                    IsProtected = ((ContentMetadata)sender).DeleteProtected;
                    break;
                case "RecordDuration":
                    Duration = ((ContentMetadata)sender).RecordDuration;
                    break;
                // All four of these fields feed the three-digit text, so a change to any one of
                // them rebuilds the text from the whole metadata.
                case nameof(ContentMetadata.BroadcastingType):
                case nameof(ContentMetadata.DigitalNumber):
                case nameof(ContentMetadata.BranchNumber):
                case nameof(ContentMetadata.ServiceId): 
                    ThreeDigitNumber = StringConverter.GetThreeDigitNumberString((ContentMetadata)sender); 
                    break;
            }
        }

        /// <summary>
        /// For a service that is not TV this returns an empty string, so that column stays blank;
        /// for TV services StringConverter does the formatting.
        /// </summary>
        public string GetRemainCopyCountString(ContentMetadata metadata)
        {
            var isTV = metadata.IsServiceTypeTV;
            if (!isTV)
            {
                return string.Empty;
            }

            return StringConverter.GetRemainCopyCountString(metadata);
        }
    }
}
