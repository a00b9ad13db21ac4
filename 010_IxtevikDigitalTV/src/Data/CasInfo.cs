using System;
using System.Collections.ObjectModel;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DigitalTV
{
    /// <summary>
    /// Conditional access card information
    /// </summary>
    public class CasInfo
    {
        public CasId CasId { get; internal set; }

        public ReadOnlyCollection<CasId> GroupIds { get; internal set; }
    }

    /// <summary>
    /// Card ID: maker, version and the twenty-digit number (body and check code)
    /// </summary>
    public class CasId
    {
        public byte MakerType { get; internal set; }

        public ushort Version { get; internal set; }

        public byte Head { get; internal set; }

        public ulong Body { get; internal set; }

        public ushort CheckCode { get; internal set; }
    }

    /// <summary>
    /// Contract state of one card, with the devices it is inserted in
    /// </summary>
    public class CasContractInfo
    {
        public uint CasContractInfoId { get; internal set; }

        public string CasId { get; internal set; }

        public ReadOnlyCollection<uint> DeviceIds { get; internal set; }

        public bool IsInserted { get; internal set; }

        public ContractStatus Status { get; internal set; }
    }
}
