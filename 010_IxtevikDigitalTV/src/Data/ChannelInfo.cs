using System;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DigitalTV
{
    /// <summary>
    /// Channel (service) information held by the receiver
    /// </summary>
    public class ChannelInfo
    {
        /// <summary>
        /// Receiver-wide channel service ID
        /// </summary>
        public uint ChannelServiceId { get; internal set; }

        public BroadcastTypes BroadcastTypes { get; internal set; }

        public ushort ServiceId { get; internal set; }

        public string ServiceName { get; internal set; }

        public ServiceType ServiceType { get; internal set; }

        /// <summary>
        /// Three-digit channel number
        /// </summary>
        public uint DigitalNumber { get; internal set; }

        /// <summary>
        /// Branch number (0: none)
        /// </summary>
        public uint BranchNumber { get; internal set; }

        /// <summary>
        /// One-touch (remote control key) number
        /// </summary>
        public ushort RemoteControlNumber { get; internal set; }

        /// <summary>
        /// Physical channel number the service is carried on
        /// </summary>
        public uint PhysicalChannel { get; internal set; }

        /// <summary>
        /// Centre frequency (Hz)
        /// </summary>
        public uint PhysicalFrequency { get; internal set; }

        /// <summary>
        /// Key of the service logo
        /// </summary>
        public uint ChannelServiceLogoId { get; internal set; }

        /// <summary>
        /// Pay service that the inserted card has a contract for
        /// </summary>
        public bool IsContract { get; internal set; }

        /// <summary>
        /// Whether the service type can be selected (TV, radio, data and their temporary services)
        /// </summary>
        public bool IsSupportServiceType()
        {
            switch (this.ServiceType)
            {
                case ServiceType.TV:
                case ServiceType.Radio:
                case ServiceType.Data:
                case ServiceType.TempTV:
                case ServiceType.TempRadio:
                case ServiceType.TempData:
                    return true;
                default:
                    return false;
            }
        }
    }
}
