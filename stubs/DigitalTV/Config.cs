// Stand-in for the receiver's settings store (IConfig): keeps the values in memory for the life of
// the SdkRoot (the remote reservation setting also in the remote service's file: CommandControl);
// partitions are the data file's partition folders, registered from the start, or when
// it names none, the ready fixed drives of this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DigitalTV.Stub
{
    internal sealed class Config : IConfig
    {
        private readonly Receiver receiver;
        private uint? password;
        private uint parentalLevel;
        private uint zipCode;
        private PrefectureCode prefectureCode;
        private bool programScanEnableResumeSuspend = true;
        private uint primaryPartitionId = UInt32.MaxValue;
        private uint secondaryPartitionId = UInt32.MaxValue;
        private uint nextPartitionId = 1;
        private readonly Dictionary<string, bool> lna = new Dictionary<string, bool>();
        private readonly Dictionary<string, bool> externalLna = new Dictionary<string, bool>();
        private readonly Dictionary<string, bool> attenuator = new Dictionary<string, bool>();
        private readonly Dictionary<bool, LnbPower> lnbPower = new Dictionary<bool, LnbPower>();
        private readonly Dictionary<uint, XmlDocument> transcodeParameters = new Dictionary<uint, XmlDocument>();
        /// <summary>The contracts of the data file's cards, by contract ID</summary>
        internal readonly Dictionary<uint, CasContractInfo> CasContracts = new Dictionary<uint, CasContractInfo>();
        private ProxyParameter proxy = new ProxyParameter { ProxyName = string.Empty };
        private ICommandParameter iCommandParameter = new ICommandParameter();
        private ICommandRecordingQualityParameter iCommandRecordingQuality = new ICommandRecordingQualityParameter();

        public Config(Receiver receiver)
        {
            this.receiver = receiver;
            if (receiver.Data.Partitions.Count > 0)
            {
                foreach (PartitionInfo found in SearchPartition())
                {
                    Register(found);
                }
            }
        }

        internal uint BitrateForH264Preview { get; private set; }

        internal bool DownloadPermission { get; private set; }

        /// <summary>The remote service's setting; the service's file keeps it (CommandControl)</summary>
        internal ICommandParameter ICommandParameter
        {
            get { return iCommandParameter; }
            set { iCommandParameter = value; }
        }

        public bool HavePassword()
        {
            lock (receiver.Sync)
            {
                return password.HasValue;
            }
        }

        public bool IsCorrectPassword(uint password)
        {
            lock (receiver.Sync)
            {
                return this.password.HasValue && this.password.Value == password;
            }
        }

        public void SetNewPassword(uint oldPassword, uint newPassword)
        {
            lock (receiver.Sync)
            {
                receiver.RefuseInSlaveMode();
                CheckPassword(oldPassword, "oldPassword");
                password = newPassword;
            }
        }

        public uint GetParentalLevel()
        {
            lock (receiver.Sync)
            {
                return parentalLevel;
            }
        }

        public void SetParentalLevel(uint parentalLevel, uint password)
        {
            lock (receiver.Sync)
            {
                receiver.RefuseInSlaveMode();
                CheckPassword(password, "password");
                this.parentalLevel = parentalLevel;
            }
        }

        /// <summary>
        /// Without a password set, any value passes
        /// </summary>
        private void CheckPassword(uint given, string name)
        {
            if (password.HasValue && password.Value != given)
            {
                throw new ArgumentException("Invalid password.", name);
            }
        }

        public uint GetZipCode()
        {
            lock (receiver.Sync)
            {
                return zipCode;
            }
        }

        public void SetZipCode(uint zipCode)
        {
            lock (receiver.Sync)
            {
                receiver.RefuseInSlaveMode();
                this.zipCode = zipCode;
            }
        }

        public PrefectureCode GetPrefectureCode()
        {
            lock (receiver.Sync)
            {
                return prefectureCode;
            }
        }

        public void SetPrefectureCode(PrefectureCode prefectureCode)
        {
            lock (receiver.Sync)
            {
                receiver.RefuseInSlaveMode();
                this.prefectureCode = prefectureCode;
            }
        }

        public bool GetProgramScanEnableResumeSuspend()
        {
            lock (receiver.Sync)
            {
                return programScanEnableResumeSuspend;
            }
        }

        public void SetProgramScanEnableResumeSuspend(bool enable)
        {
            lock (receiver.Sync)
            {
                receiver.RefuseInSlaveMode();
                programScanEnableResumeSuspend = enable;
            }
        }

        public Dictionary<uint, PartitionInfo> GetRecordPartitionList()
        {
            lock (receiver.Sync)
            {
                return new Dictionary<uint, PartitionInfo>(receiver.Partitions);
            }
        }

        /// <summary>
        /// The data file's partition folders, else the ready fixed drives, all usable for recording;
        /// a registered one carries its partition ID, the others 0
        /// </summary>
        public PartitionInfo[] SearchPartition()
        {
            List<PartitionInfo> result = new List<PartitionInfo>();
            foreach (CataloguePartition partition in receiver.Data.Partitions)
            {
                result.Add(Found(partition.Path, new DriveInfo(Path.GetPathRoot(partition.Path))));
            }
            if (result.Count > 0)
            {
                return result.ToArray();
            }
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                try
                {
                    if (!drive.IsReady || drive.DriveType != DriveType.Fixed)
                    {
                        continue;
                    }
                    result.Add(Found(drive.RootDirectory.FullName, drive));
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
            return result.ToArray();
        }

        private PartitionInfo Found(string path, DriveInfo drive)
        {
            PartitionInfo registered;
            lock (receiver.Sync)
            {
                registered = receiver.Partitions.Values.FirstOrDefault(p => p.Path == path);
            }
            return new PartitionInfo
            {
                PartitionId = registered != null ? registered.PartitionId : 0,
                Path = path,
                PartitionType = PartitionType.Recording,
                TotalSize = (ulong)drive.TotalSize,
            };
        }

        public void RegisterPartition(char driveLetter)
        {
            PartitionInfo found = SearchPartition().FirstOrDefault(p => char.ToUpperInvariant(p.Path[0]) == char.ToUpperInvariant(driveLetter));
            lock (receiver.Sync)
            {
                receiver.RefuseInSlaveMode();
                if (found == null)
                {
                    throw new ArgumentOutOfRangeException("driveLetter");
                }
                Register(found);
            }
        }

        /// <summary>
        /// The first partition registered becomes the primary one
        /// </summary>
        private void Register(PartitionInfo found)
        {
            if (found.PartitionId != 0)
            {
                return;
            }
            found.PartitionId = nextPartitionId++;
            receiver.Partitions.Add(found.PartitionId, found);
            if (primaryPartitionId == UInt32.MaxValue)
            {
                primaryPartitionId = found.PartitionId;
            }
        }

        public void RemovePartition(uint partitionId)
        {
            lock (receiver.Sync)
            {
                receiver.RefuseInSlaveMode();
                if (!receiver.Partitions.Remove(partitionId))
                {
                    throw new ArgumentOutOfRangeException("partitionId");
                }
                if (primaryPartitionId == partitionId)
                {
                    primaryPartitionId = UInt32.MaxValue;
                }
                if (secondaryPartitionId == partitionId)
                {
                    secondaryPartitionId = UInt32.MaxValue;
                }
            }
        }

        public void SelectRecordPartition(PartitionPriority priority, uint partitionId)
        {
            lock (receiver.Sync)
            {
                receiver.RefuseInSlaveMode();
                if (!receiver.Partitions.ContainsKey(partitionId))
                {
                    throw new ArgumentOutOfRangeException("partitionId");
                }
                if (priority == PartitionPriority.Primary)
                {
                    primaryPartitionId = partitionId;
                }
                else if (priority == PartitionPriority.Secondary)
                {
                    secondaryPartitionId = partitionId;
                }
                else
                {
                    throw new ArgumentOutOfRangeException("priority");
                }
            }
        }

        public void GetSelectedRecordPartitionId(out uint primaryPartitionId, out uint secondaryPartitionId)
        {
            lock (receiver.Sync)
            {
                primaryPartitionId = this.primaryPartitionId;
                secondaryPartitionId = this.secondaryPartitionId;
            }
        }

        public bool GetLna(uint deviceId, BroadcastTypes broadcastTypes)
        {
            return Get(lna, deviceId, broadcastTypes);
        }

        public void SetLna(BroadcastTypes broadcastTypes, bool enable)
        {
            SetAll(lna, broadcastTypes, enable);
        }

        public void SetLna(uint deviceId, BroadcastTypes broadcastTypes, bool enable)
        {
            Set(lna, deviceId, broadcastTypes, enable);
        }

        public bool GetExternalLna(uint deviceId, BroadcastTypes broadcastTypes)
        {
            return Get(externalLna, deviceId, broadcastTypes);
        }

        public void SetExternalLna(uint deviceId, BroadcastTypes broadcastTypes, bool enable)
        {
            Set(externalLna, deviceId, broadcastTypes, enable);
        }

        /// <summary>
        /// On if it is on for any tuner
        /// </summary>
        public bool GetAttenuator(BroadcastTypes broadcastTypes)
        {
            lock (receiver.Sync)
            {
                return receiver.Devices.Keys.Any(id => Get(attenuator, id, broadcastTypes));
            }
        }

        public bool GetAttenuator(uint deviceId, BroadcastTypes broadcastTypes)
        {
            return Get(attenuator, deviceId, broadcastTypes);
        }

        public void SetAttenuator(BroadcastTypes broadcastTypes, bool enable)
        {
            SetAll(attenuator, broadcastTypes, enable);
        }

        public void SetAttenuator(uint deviceId, BroadcastTypes broadcastTypes, bool enable)
        {
            Set(attenuator, deviceId, broadcastTypes, enable);
        }

        private bool Get(Dictionary<string, bool> values, uint deviceId, BroadcastTypes broadcastTypes)
        {
            lock (receiver.Sync)
            {
                receiver.GetDevice(deviceId);
                bool value;
                return values.TryGetValue(deviceId + "/" + broadcastTypes, out value) && value;
            }
        }

        private void Set(Dictionary<string, bool> values, uint deviceId, BroadcastTypes broadcastTypes, bool enable)
        {
            lock (receiver.Sync)
            {
                receiver.RefuseInSlaveMode();
                receiver.GetDevice(deviceId);
                values[deviceId + "/" + broadcastTypes] = enable;
            }
        }

        private void SetAll(Dictionary<string, bool> values, BroadcastTypes broadcastTypes, bool enable)
        {
            lock (receiver.Sync)
            {
                foreach (uint deviceId in receiver.Devices.Keys)
                {
                    Set(values, deviceId, broadcastTypes, enable);
                }
            }
        }

        public LnbPower GetLnbPower(bool isBS)
        {
            lock (receiver.Sync)
            {
                LnbPower value;
                return lnbPower.TryGetValue(isBS, out value) ? value : LnbPower.Off;
            }
        }

        public void SetLnbPower(LnbPower lnbPower, bool isBS)
        {
            lock (receiver.Sync)
            {
                receiver.RefuseInSlaveMode();
                this.lnbPower[isBS] = lnbPower;
            }
        }

        public XmlDocument GetTranscodeParameter(uint index)
        {
            lock (receiver.Sync)
            {
                XmlDocument parameter;
                if (!transcodeParameters.TryGetValue(index, out parameter))
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                return parameter;
            }
        }

        public void SetTranscodeParameter(uint index, XmlDocument parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException("parameter");
            }
            lock (receiver.Sync)
            {
                receiver.RefuseInSlaveMode();
                transcodeParameters[index] = parameter;
            }
        }

        public void SetBitrateForH264Preview(uint bitrate)
        {
            lock (receiver.Sync)
            {
                receiver.RefuseInSlaveMode();
                BitrateForH264Preview = bitrate;
            }
        }

        public void SetDownloadPermission(bool permit)
        {
            lock (receiver.Sync)
            {
                receiver.RefuseInSlaveMode();
                DownloadPermission = permit;
            }
        }

        public ProxyParameter GetProxyParameter()
        {
            lock (receiver.Sync)
            {
                return new ProxyParameter { ProxyName = proxy.ProxyName, ProxyPort = proxy.ProxyPort };
            }
        }

        public void SetProxyParameter(ProxyParameter parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException("parameter");
            }
            lock (receiver.Sync)
            {
                receiver.RefuseInSlaveMode();
                proxy = new ProxyParameter { ProxyName = parameter.ProxyName, ProxyPort = parameter.ProxyPort };
            }
        }

        public Dictionary<uint, CasContractInfo> GetCasContractInfoList()
        {
            lock (receiver.Sync)
            {
                return new Dictionary<uint, CasContractInfo>(CasContracts);
            }
        }

        public void SetCasContractStatus(uint casContractInfoId, ContractStatus status)
        {
            lock (receiver.Sync)
            {
                receiver.RefuseInSlaveMode();
                CasContractInfo contract;
                if (!CasContracts.TryGetValue(casContractInfoId, out contract))
                {
                    throw new ArgumentOutOfRangeException("casContractInfoId");
                }
                contract.Status = status;
            }
        }

        public ICommandParameter GetICommandParameter()
        {
            lock (receiver.Sync)
            {
                return iCommandParameter;
            }
        }

        public void SetICommandParameter(ICommandParameter parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException("parameter");
            }
            lock (receiver.Sync)
            {
                receiver.RefuseInSlaveMode();
                iCommandParameter = parameter;
                receiver.CommandControl.SaveState();
            }
        }

        public void SetICommandRecordingQualityParameter(ICommandRecordingQualityParameter parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException("parameter");
            }
            lock (receiver.Sync)
            {
                receiver.RefuseInSlaveMode();
                iCommandRecordingQuality = parameter;
            }
        }
    }
}
