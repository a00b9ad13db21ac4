using System;
using System.Collections.ObjectModel;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DigitalTV
{
    /// <summary>
    /// Recorded content interface
    /// </summary>
    public interface IContentControl
    {
        /// <summary>
        /// Search the contents
        /// </summary>
        ReadOnlyCollection<ContentInfo> GetContentList(Collection<SearchItem> searchItems, Collection<SortItem> sortItems);

        /// <exception cref="ArgumentOutOfRangeException">unknown content</exception>
        ContentInfo GetContentInfo(uint contentId);

        /// <exception cref="ArgumentOutOfRangeException">unknown content</exception>
        ContentState GetContentState(uint contentId);

        /// <exception cref="InvalidOperationException">the content is being recorded or played</exception>
        void DeleteContent(uint contentId);

        /// <summary>
        /// Move the content to another partition
        /// </summary>
        void MoveContent(uint contentId, uint partitionId);
    }
}
