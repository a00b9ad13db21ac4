/*
 * Shows the selected recording's details and derives the channel number and record mode text from
 * Content through StringConverter.
 */
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.STVXContentsManageApp.ViewModel
{
    /// <summary>
    /// 選んだ録画番組の詳細
    /// </summary>
    public class DetailedInfoViewModel : ChildViewModel
    {
        public DetailedInfoViewModel(ContentsManageViewModel rootViewModel)
            : base(rootViewModel)
        {
        }

        private ContentMetadata m_content;
        /// <summary>
        /// 表示する録画番組 (なければ null)
        /// </summary>
        public ContentMetadata Content
        {
            get { return m_content; }
            set
            {
                // The derived properties change only with Content, so they are announced here, and
                // only when Content really changed.
                if (SetProperty(ref m_content, value, nameof(Content)))
                {
                    OnPropertyChanged(nameof(ChannelNumber));
                    OnPropertyChanged(nameof(RecordModeString));
                }
            }
        }

        public string ChannelNumber
        {
            // Example: a terrestrial recording with DigitalNumber 11 and BranchNumber 1 gives
            // 011-1; with no content, the text is empty.
            get { return m_content == null ? string.Empty : StringConverter.GetThreeDigitNumberString(m_content); }
        }

        public string RecordModeString
        {
            get { return m_content == null ? string.Empty : StringConverter.GetRecordModeSimpleString(m_content.RecordMode); }
        }
    }
}
