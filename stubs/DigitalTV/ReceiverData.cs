// Stand-in for the receiver hardware's broadcast: reads the channels, programmes, devices (with
// their cards), recording partitions with their recordings, bulletin boards and mails of the simulated receiver,
// and the account and reservations of the remote reservation service it syncs with, from its data file (receiver.xml beside
// Ixtevik.DigitalTV.dll, or the file the DigitalTvDataFile appSettings key or the
// IXTEVIK_DTV_DATA environment variable names).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DigitalTV.Stub
{
    /// <summary>
    /// A channel the antenna can receive: the channel a scan registers, its area and signal level
    /// </summary>
    internal class CatalogueChannel
    {
        public ChannelInfo Channel;
        public AreaCode Area;
        public uint Signal;
    }

    /// <summary>
    /// A programme of the data file; its date is Day days after the day it is stored
    /// </summary>
    internal class CatalogueProgram
    {
        public BroadcastTypes BroadcastTypes;
        public ushort ServiceId;
        public ushort EventId;
        public int Day;
        public TimeSpan Start;
        public TimeSpan Duration;
        public byte Genre;
        public string Name;
        public string Description;
    }

    internal class CatalogueBoard
    {
        public string UniqueId;
        public int Tuners;
        public uint SupportBroadcast;
        public bool Detached;
        public string DriverVersion;
        public uint BadGroupTableNumber;
        public uint MaxGroupTableNumber;
        /// <summary>The twenty-digit number of the board's card (null: no card)</summary>
        public string Card;
        public bool CardInserted;
        public ContractStatus Contract;
    }

    /// <summary>
    /// A recording partition: a folder standing in for a drive, and the titles of the recordings on it
    /// </summary>
    internal class CataloguePartition
    {
        public string Path;
        public List<string> Contents;
    }

    /// <summary>
    /// A reservation made on the remote reservation service: a programme (EventId) or a time of a channel,
    /// its date Day days after the day it is handed over
    /// </summary>
    internal class CatalogueRemoteReservation
    {
        public BroadcastTypes BroadcastTypes;
        public ushort ServiceId;
        public ushort? EventId;
        public int Day;
        public TimeSpan Start;
        public TimeSpan Duration;
        public string Title;
    }

    internal class ReceiverData
    {
        public const string SettingKey = "DigitalTvDataFile";
        public const string EnvironmentVariable = "IXTEVIK_DTV_DATA";

        public readonly List<CatalogueBoard> Boards = new List<CatalogueBoard>();
        public readonly List<CatalogueChannel> Channels = new List<CatalogueChannel>();
        public readonly List<CatalogueProgram> Programs = new List<CatalogueProgram>();
        public readonly List<CataloguePartition> Partitions = new List<CataloguePartition>();
        public readonly List<BoardInfo> BulletinBoards = new List<BoardInfo>();
        public readonly List<string> Mails = new List<string>();
        /// <summary>The remote reservation service's account (no user name: there is no service)</summary>
        public string RemoteUserName;
        public string RemotePassword;
        public readonly List<CatalogueRemoteReservation> RemoteReservations = new List<CatalogueRemoteReservation>();

        /// <summary>
        /// The data file: the environment variable wins over the appSettings key, which wins over
        /// the file beside this assembly
        /// </summary>
        public static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(EnvironmentVariable);
                if (string.IsNullOrEmpty(path))
                {
                    path = ConfigurationManager.AppSettings[SettingKey];
                }
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Path.GetDirectoryName(typeof(ReceiverData).Assembly.Location), "DigitalTV", "receiver.xml");
                }
                return path;
            }
        }

        /// <exception cref="InvalidOperationException">the file cannot be read</exception>
        public static ReceiverData Load(string path)
        {
            XElement root;
            try
            {
                root = XDocument.Load(path).Root;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Initialization Failed.", ex);
            }

            ReceiverData data = new ReceiverData();
            foreach (XElement e in root.Elements("Device"))
            {
                data.Boards.Add(new CatalogueBoard
                {
                    UniqueId = (string)e.Attribute("UniqueId") ?? ("SIM-BOARD-" + (data.Boards.Count + 1)),
                    Tuners = (int?)e.Attribute("Tuners") ?? 1,
                    SupportBroadcast = (uint)ParseBroadcastTypes((string)e.Attribute("SupportBroadcast") ?? "TR"),
                    Detached = (bool?)e.Attribute("Detached") ?? false,
                    DriverVersion = (string)e.Attribute("DriverVersion") ?? string.Empty,
                    BadGroupTableNumber = (uint?)e.Attribute("BadGroupTableNumber") ?? 0,
                    MaxGroupTableNumber = (uint?)e.Attribute("MaxGroupTableNumber") ?? 0,
                    Card = ((string)e.Attribute("Card"))?.Replace(" ", string.Empty),
                    CardInserted = (bool?)e.Attribute("CardInserted") ?? true,
                    Contract = (ContractStatus)Enum.Parse(typeof(ContractStatus), (string)e.Attribute("Contract") ?? "Unknown"),
                });
            }
            foreach (XElement e in root.Elements("Channel"))
            {
                BroadcastTypes type = ParseBroadcastTypes((string)e.Attribute("BroadcastType"));
                ushort serviceId = (ushort)(int)e.Attribute("ServiceId");
                ChannelInfo channel = new ChannelInfo
                {
                    ChannelServiceId = ChannelServiceIdOf(type, serviceId),
                    BroadcastTypes = type,
                    ServiceId = serviceId,
                    ServiceName = (string)e.Attribute("Name") ?? string.Empty,
                    ServiceType = (ServiceType)Enum.Parse(typeof(ServiceType), (string)e.Attribute("ServiceType") ?? "TV"),
                    DigitalNumber = (uint?)e.Attribute("DigitalNumber") ?? 0,
                    BranchNumber = (uint?)e.Attribute("BranchNumber") ?? 0,
                    RemoteControlNumber = (ushort)((int?)e.Attribute("RemoteControlNumber") ?? 0),
                    PhysicalChannel = (uint?)e.Attribute("PhysicalChannel") ?? 0,
                    PhysicalFrequency = (uint?)e.Attribute("Frequency") ?? 0,
                    ChannelServiceLogoId = ChannelServiceIdOf(type, serviceId),
                    IsContract = !((bool?)e.Attribute("Pay") ?? false),
                };
                data.Channels.Add(new CatalogueChannel
                {
                    Channel = channel,
                    Area = (AreaCode)Enum.Parse(typeof(AreaCode), (string)e.Attribute("Area") ?? "None"),
                    Signal = (uint?)e.Attribute("Signal") ?? 0,
                });
            }
            foreach (XElement e in root.Elements("Program"))
            {
                data.Programs.Add(new CatalogueProgram
                {
                    BroadcastTypes = ParseBroadcastTypes((string)e.Attribute("BroadcastType")),
                    ServiceId = (ushort)(int)e.Attribute("ServiceId"),
                    EventId = (ushort)(int)e.Attribute("EventId"),
                    Day = (int?)e.Attribute("Day") ?? 0,
                    Start = TimeSpan.Parse((string)e.Attribute("Start"), CultureInfo.InvariantCulture),
                    Duration = TimeSpan.FromMinutes((int)e.Attribute("Duration")),
                    Genre = ParseByte((string)e.Attribute("Genre") ?? "0xff"),
                    Name = (string)e.Attribute("Name") ?? string.Empty,
                    Description = (string)e.Attribute("Description") ?? string.Empty,
                });
            }
            foreach (XElement e in root.Elements("Partition"))
            {
                // A relative path is from the data file's folder; paths end with a separator, as
                // the root of a drive does
                data.Partitions.Add(new CataloguePartition
                {
                    Path = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), (string)e.Attribute("Path"))).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar,
                    Contents = e.Elements("Content").Select(c => (string)c.Attribute("Title") ?? string.Empty).ToList(),
                });
            }
            data.BulletinBoards.AddRange(root.Elements("Board").Select(e => new BoardInfo { Title = (string)e.Attribute("Title") ?? string.Empty, Message = (string)e.Attribute("Text") }));
            data.Mails.AddRange(root.Elements("Mail").Select(e => (string)e.Attribute("Text")));
            foreach (XElement service in root.Elements("RemoteService"))
            {
                data.RemoteUserName = (string)service.Attribute("UserName") ?? string.Empty;
                data.RemotePassword = (string)service.Attribute("Password") ?? string.Empty;
                data.RemoteReservations.AddRange(service.Elements("Reservation").Select(e => new CatalogueRemoteReservation
                {
                    BroadcastTypes = ParseBroadcastTypes((string)e.Attribute("BroadcastType")),
                    ServiceId = (ushort)(int)e.Attribute("ServiceId"),
                    EventId = (ushort?)(int?)e.Attribute("EventId"),
                    Day = (int?)e.Attribute("Day") ?? 0,
                    Start = TimeSpan.Parse((string)e.Attribute("Start") ?? "0:00", CultureInfo.InvariantCulture),
                    Duration = TimeSpan.FromMinutes((int?)e.Attribute("Duration") ?? 0),
                    Title = (string)e.Attribute("Title") ?? string.Empty,
                }));
            }
            return data;
        }

        /// <summary>
        /// Channel service IDs are the broadcast type above the service ID, so they stay the same
        /// from scan to scan
        /// </summary>
        public static uint ChannelServiceIdOf(BroadcastTypes type, ushort serviceId)
        {
            return ((uint)type << 16) | serviceId;
        }

        /// <summary>
        /// "TR BS" gives TR | BS
        /// </summary>
        private static BroadcastTypes ParseBroadcastTypes(string text)
        {
            BroadcastTypes result = BroadcastTypes.None;
            foreach (string name in (text ?? string.Empty).Split(new char[] { ' ', ',', '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                result |= (BroadcastTypes)Enum.Parse(typeof(BroadcastTypes), name);
            }
            return result;
        }

        private static byte ParseByte(string text)
        {
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                return byte.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            return byte.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
