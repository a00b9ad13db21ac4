using System;
using System.Collections.Generic;
using System.Xml;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DigitalTV
{
    /// <summary>
    /// Receiver configuration interface
    /// </summary>
    public interface IConfig
    {
        /// <summary>
        /// Get whether a parental password is set
        /// </summary>
        bool HavePassword();

        /// <summary>
        /// Check the parental password
        /// </summary>
        bool IsCorrectPassword(uint password);

        /// <summary>
        /// Change the parental password
        /// </summary>
        /// <exception cref="ArgumentException">old password is wrong</exception>
        void SetNewPassword(uint oldPassword, uint newPassword);

        uint GetParentalLevel();

        /// <exception cref="ArgumentException">password is wrong</exception>
        void SetParentalLevel(uint parentalLevel, uint password);

        uint GetZipCode();

        void SetZipCode(uint zipCode);

        PrefectureCode GetPrefectureCode();

        void SetPrefectureCode(PrefectureCode prefectureCode);

        bool GetProgramScanEnableResumeSuspend();

        void SetProgramScanEnableResumeSuspend(bool enable);

        /// <summary>
        /// Get the registered recording partitions
        /// </summary>
        /// <returns>partitions by partition ID</returns>
        Dictionary<uint, PartitionInfo> GetRecordPartitionList();

        /// <summary>
        /// Search the drives that can hold recordings
        /// </summary>
        PartitionInfo[] SearchPartition();

        /// <summary>
        /// Register the drive as a recording partition
        /// </summary>
        /// <param name="driveLetter">drive letter</param>
        void RegisterPartition(char driveLetter);

        /// <exception cref="ArgumentOutOfRangeException">unknown partition</exception>
        void RemovePartition(uint partitionId);

        /// <exception cref="ArgumentOutOfRangeException">unknown partition</exception>
        void SelectRecordPartition(PartitionPriority priority, uint partitionId);

        /// <summary>
        /// Get the selected partitions (UInt32.MaxValue: none)
        /// </summary>
        void GetSelectedRecordPartitionId(out uint primaryPartitionId, out uint secondaryPartitionId);

        bool GetLna(uint deviceId, BroadcastTypes broadcastTypes);

        /// <summary>
        /// Set the LNA of every device
        /// </summary>
        void SetLna(BroadcastTypes broadcastTypes, bool enable);

        void SetLna(uint deviceId, BroadcastTypes broadcastTypes, bool enable);

        bool GetExternalLna(uint deviceId, BroadcastTypes broadcastTypes);

        void SetExternalLna(uint deviceId, BroadcastTypes broadcastTypes, bool enable);

        bool GetAttenuator(BroadcastTypes broadcastTypes);

        bool GetAttenuator(uint deviceId, BroadcastTypes broadcastTypes);

        void SetAttenuator(BroadcastTypes broadcastTypes, bool enable);

        void SetAttenuator(uint deviceId, BroadcastTypes broadcastTypes, bool enable);

        /// <param name="isBS">BS/CS antenna power (true)</param>
        LnbPower GetLnbPower(bool isBS);

        void SetLnbPower(LnbPower lnbPower, bool isBS);

        /// <summary>
        /// Get the transcode parameter of a preset
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">unknown index</exception>
        XmlDocument GetTranscodeParameter(uint index);

        void SetTranscodeParameter(uint index, XmlDocument parameter);

        void SetBitrateForH264Preview(uint bitrate);

        void SetDownloadPermission(bool permit);

        ProxyParameter GetProxyParameter();

        /// <exception cref="ArgumentNullException">parameter is null</exception>
        void SetProxyParameter(ProxyParameter parameter);

        /// <summary>
        /// Get the card contracts by contract ID
        /// </summary>
        Dictionary<uint, CasContractInfo> GetCasContractInfoList();

        /// <exception cref="ArgumentOutOfRangeException">unknown contract</exception>
        void SetCasContractStatus(uint casContractInfoId, ContractStatus status);

        ICommandParameter GetICommandParameter();

        void SetICommandParameter(ICommandParameter parameter);

        void SetICommandRecordingQualityParameter(ICommandRecordingQualityParameter parameter);
    }
}
