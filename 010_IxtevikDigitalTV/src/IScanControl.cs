using System;
using System.Collections.ObjectModel;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DigitalTV
{
    /// <summary>
    /// Channel scan of a device
    /// </summary>
    public interface IChannelScanControl
    {
        /// <param name="isNewScan">forget the channels of the broadcast types first</param>
        void StartChannelScan(BroadcastTypes broadcastTypes, AreaCode areaCode, bool isNewScan);

        void AbortChannelScan();

        bool IsScanning { get; }
    }

    /// <summary>
    /// Programme information collection of a device
    /// </summary>
    public interface IProgramScanControl
    {
        void StartProgramScan(BroadcastTypes broadcastTypes);

        void AbortProgramScan();

        bool IsScanning { get; }
    }

    /// <summary>
    /// Bulletin board collection of a device
    /// </summary>
    public interface IBoardScanControl
    {
        void StartBoardScan();

        void AbortBoardScan();

        ReadOnlyCollection<BoardInfo> GetBoardList();
    }

    /// <summary>
    /// Signal level measurement of a device
    /// </summary>
    public interface ISignalLevelControl
    {
        void SelectChannel(uint channelServiceId);

        void SelectChannel(BroadcastTypes broadcastTypes, uint physicalChannel);

        SignalParameter GetSignalParameter();
    }
}
