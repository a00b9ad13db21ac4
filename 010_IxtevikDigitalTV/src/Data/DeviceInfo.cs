using System;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DigitalTV
{
    /// <summary>
    /// Capture device (tuner) information
    /// </summary>
    public class DeviceInfo
    {
        public uint DeviceId { get; internal set; }

        /// <summary>
        /// Identifies the board; tuners on one board share it
        /// </summary>
        public string UniqueId { get; internal set; }

        /// <summary>
        /// Tuner number on the board (from 1)
        /// </summary>
        public uint TunerId { get; internal set; }

        public DeviceType DeviceType { get; internal set; }

        /// <summary>
        /// What the device is used for now
        /// </summary>
        public DeviceMode DeviceMode { get; internal set; }

        public CaptureDeviceType CaptureDeviceType { get; internal set; }

        public CaptureDeviceCapability Capability { get; internal set; }

        /// <summary>
        /// Broadcast types the tuner receives (BroadcastTypes bits)
        /// </summary>
        public uint SupportBroadcast { get; internal set; }

        public bool IsDetected { get; internal set; }

        public bool IsDetached { get; internal set; }

        public uint RemainRecordNumber { get; internal set; }

        public uint MaxRecordNumber { get; internal set; }

        public uint BadGroupTableNumber { get; internal set; }

        public uint MaxGroupTableNumber { get; internal set; }

        public string DriverVersion { get; internal set; }
    }

    /// <summary>
    /// Recording partition
    /// </summary>
    public class PartitionInfo
    {
        public uint PartitionId { get; internal set; }

        /// <summary>
        /// Root folder of the partition, ending with a separator
        /// </summary>
        public string Path { get; internal set; }

        public PartitionType PartitionType { get; internal set; }

        /// <summary>
        /// Size in bytes
        /// </summary>
        public ulong TotalSize { get; internal set; }
    }

    /// <summary>
    /// Signal state of the tuned channel
    /// </summary>
    public class SignalParameter
    {
        /// <summary>
        /// Signal level (C/N, 0.01 dB)
        /// </summary>
        public uint SignalLevel { get; internal set; }

        public bool IsLocked { get; internal set; }
    }
}
