using System;
using System.Collections.ObjectModel;
using System.IO;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DigitalTV
{
    /// <summary>
    /// Channel and programme information interface
    /// </summary>
    public interface IProgramControl
    {
        /// <summary>
        /// Get the scanned channels of the broadcast types (None: every type)
        /// </summary>
        ReadOnlyCollection<ChannelInfo> GetServiceList(BroadcastTypes broadcastTypes);

        /// <summary>
        /// Get every known channel, scanned or not
        /// </summary>
        /// <param name="inactiveOnly">only the channels that are not scanned</param>
        ReadOnlyCollection<ChannelInfo> GetEntireServiceList(bool inactiveOnly);

        /// <exception cref="ArgumentOutOfRangeException">unknown channel</exception>
        ChannelInfo GetChannelInfo(uint channelServiceId);

        /// <summary>
        /// Search the stored programmes
        /// </summary>
        /// <param name="isSimple">leave out the description and the extended items</param>
        ReadOnlyCollection<ProgramInfo> GetProgramList(Collection<SearchItem> searchItems, Collection<SortItem> sortItems, bool isSimple);

        /// <exception cref="ArgumentOutOfRangeException">unknown programme</exception>
        ProgramInfo GetProgramInfo(uint programId);

        void GetGenreList(out string[] genreNames, out string[][] subgenreNames);

        /// <summary>
        /// Get the logo of a channel (null: none)
        /// </summary>
        Stream GetServiceLogo(Logotype logotype, uint channelServiceId);

        /// <summary>
        /// Forget the scanned channels and their programmes
        /// </summary>
        void ClearServiceList();
    }
}
