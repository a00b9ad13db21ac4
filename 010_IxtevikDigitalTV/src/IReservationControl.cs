using System;
using System.Collections.ObjectModel;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DigitalTV
{
    /// <summary>
    /// Reservation interface
    /// </summary>
    public interface IReservationControl
    {
        /// <summary>
        /// Add a reservation
        /// </summary>
        /// <returns>new reservation ID</returns>
        /// <exception cref="ArgumentNullException">reservation or its RecordParameter is null</exception>
        /// <exception cref="ArgumentOutOfRangeException">unknown target, or no duration</exception>
        uint AddReservation(ReservationInfo reservation);

        /// <summary>
        /// Replace the reservation with the same ReservationId
        /// </summary>
        void UpdateReservation(ReservationInfo reservation);

        /// <exception cref="ArgumentOutOfRangeException">unknown reservation</exception>
        void DeleteReservation(uint reservationId);

        /// <summary>
        /// Skip the next run of a repeated reservation
        /// </summary>
        void SkipReservation(uint reservationId);

        /// <exception cref="ArgumentOutOfRangeException">unknown reservation</exception>
        ReservationInfo GetReservationInfo(uint reservationId);

        /// <summary>
        /// Get the reservations in start time order
        /// </summary>
        ReadOnlyCollection<ReservationInfo> GetReservationList();

        /// <summary>
        /// Get the reservations that meet the search items, sorted by the sort items (start time when none).
        /// Keys: StartTime, EndTime, Duration, Title / EventName, and the ServiceId, BroadcastType and ServiceName
        /// of the channel the reservation records.
        /// </summary>
        ReadOnlyCollection<ReservationInfo> GetReservationList(Collection<SearchItem> searchItems, Collection<SortItem> sortItems);
    }
}
