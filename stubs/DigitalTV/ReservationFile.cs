// Stand-in for the receiver's reservation memory: the receiver is one per machine, so its
// reservations outlive a process. The simulated receiver keeps them in a file beside its data
// file (receiver.xml: receiver.reservations.xml), read when it starts and written on each change.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DigitalTV.Stub
{
    internal sealed partial class Receiver
    {
        private string reservationFile;

        /// <summary>
        /// The reservation file of a data file
        /// </summary>
        public static string ReservationFileOf(string dataFile)
        {
            return Path.ChangeExtension(dataFile, ".reservations.xml");
        }

        /// <summary>
        /// Reads the reservations the receiver kept (none when there is no file)
        /// </summary>
        private void LoadReservations(string dataFile)
        {
            reservationFile = ReservationFileOf(dataFile);
            if (!File.Exists(reservationFile))
            {
                return;
            }
            foreach (XElement e in XDocument.Load(reservationFile).Root.Elements("Reservation"))
            {
                ReservationInfo reservation = new ReservationInfo
                {
                    ReservationId = (uint)e.Attribute("Id"),
                    ReservationType = (ReservationType)Enum.Parse(typeof(ReservationType), (string)e.Attribute("Type")),
                    RepeatType = (RepeatType)Enum.Parse(typeof(RepeatType), (string)e.Attribute("Repeat")),
                    StartTime = (DateTime)e.Attribute("Start"),
                    Duration = (TimeSpan)e.Attribute("Duration"),
                    Title = (string)e.Attribute("Title"),
                    ReservationState = (ReservationState)Enum.Parse(typeof(ReservationState), (string)e.Attribute("State")),
                    RecordParameter = new RecordParameter
                    {
                        RecordType = (RecordType)Enum.Parse(typeof(RecordType), (string)e.Attribute("RecordType")),
                        TargetId = (uint)e.Attribute("TargetId"),
                        TrackingEvent = (bool)e.Attribute("TrackingEvent"),
                        ICommandReservationId = (long)e.Attribute("ICommandReservationId"),
                        ICommandRecordingQualityIndex = (int)e.Attribute("ICommandRecordingQualityIndex"),
                    },
                };
                Reservations.Add(reservation.ReservationId, reservation);
                nextReservationId = Math.Max(nextReservationId, reservation.ReservationId + 1);
            }
        }

        /// <summary>
        /// Writes all reservations to the reservation file
        /// </summary>
        private void SaveReservations()
        {
            new XDocument(new XElement("Reservations", Reservations.Values.Select(r => new XElement("Reservation",
                new XAttribute("Id", r.ReservationId),
                new XAttribute("Type", r.ReservationType),
                new XAttribute("Repeat", r.RepeatType),
                new XAttribute("Start", r.StartTime),
                new XAttribute("Duration", r.Duration),
                new XAttribute("Title", r.Title ?? string.Empty),
                new XAttribute("State", r.ReservationState),
                new XAttribute("RecordType", r.RecordParameter.RecordType),
                new XAttribute("TargetId", r.RecordParameter.TargetId),
                new XAttribute("TrackingEvent", r.RecordParameter.TrackingEvent),
                new XAttribute("ICommandReservationId", r.RecordParameter.ICommandReservationId),
                new XAttribute("ICommandRecordingQualityIndex", r.RecordParameter.ICommandRecordingQualityIndex))))).Save(reservationFile);
        }
    }
}
