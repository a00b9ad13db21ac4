using System;
using System.Collections.Generic;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DigitalTV
{
    /// <summary>
    /// Device control interface: gives out the devices and the controls bound to them
    /// </summary>
    public interface IDeviceControl
    {
        /// <summary>
        /// Get the devices by device ID
        /// </summary>
        Dictionary<uint, DeviceInfo> GetDeviceList();

        /// <exception cref="ArgumentOutOfRangeException">unknown device</exception>
        DeviceInfo GetDeviceInfo(uint deviceId);

        /// <summary>
        /// Initialize the device (stops what it does and deletes its half-written recording)
        /// </summary>
        void InitializeDevice(uint deviceId);

        bool IsInitializingDevice(uint deviceId);

        void ClearBadGroupTable(uint deviceId);

        /// <summary>
        /// Use the device for preview and recording
        /// </summary>
        /// <exception cref="ArgumentException">"parameter.LowerWindowHandle", "parameter.EndpointId"</exception>
        /// <exception cref="InvalidOperationException">"Capture Device is detached."</exception>
        void CreatePreviewRecordDevice(uint deviceId, OutputParameter parameter, out IOutputControl outputControl,
            out IChannelControl channelControl, out IRecordControl recordControl, out ICasControl casControl);

        /// <summary>
        /// Create a virtual device that plays recorded contents
        /// </summary>
        void CreateContentPreviewDevice(out uint deviceId, OutputParameter parameter, out IOutputControl outputControl,
            out IContentPlayControl contentPlayControl, out ICasControl casControl);

        void CreateChannelScanDevice(uint deviceId, out IChannelScanControl channelScanControl);

        void CreateProgramScanDevice(uint deviceId, out IProgramScanControl programScanControl);

        void CreateSignalLevelDevice(uint deviceId, out ISignalLevelControl signalLevelControl, out ICasControl casControl);

        void CreateBoardScanDevice(uint deviceId, out IBoardScanControl boardScanControl);

        /// <summary>
        /// Release the device from its mode (back to Idle; a virtual device is removed)
        /// </summary>
        void DeleteDevice(uint deviceId);

        /// <summary>
        /// Get the card control of a device in use
        /// </summary>
        ICasControl GetICasControl(uint deviceId);

        void SetProgramScanRestrict(bool isEnabled);

        void SetScheduleInfoCollect(bool isEnabled);

        /// <summary>
        /// Start the background tasks (programme collection of reservations)
        /// </summary>
        void StartBackgroundTask();

        /// <summary>
        /// Start receiving the broadcast time
        /// </summary>
        void StartTotReceive();
    }

    /// <summary>
    /// Conditional access card of a device
    /// </summary>
    public interface ICasControl
    {
        CasInfo GetCasInfo();

        CasState GetCasState();
    }
}
