/*
 * Declares remote reservation sync: starting reservation and setting syncs, reading upcoming sync
 * times, and managing dummy sync reservations by ID. Most members return an int status and pass
 * data out.
 */
using System.Collections.Generic;

namespace Ixtevik.DTV_X.Model
{
    public interface IRemoteReserve
    {
        int StartSync(bool isForce);
        int StartSettingSync();
        int GetNextSyncTime(out System.DateTime nextSyncTime);
        int GetNearSyncTimeList(int syncTimeNum, out List<System.DateTime> nearSyncTimeList);
        /// <summary>
        /// Creates a dummy reservation from startTime for duration and returns its new ID.
        /// </summary>
        int SetDummySyncReservation(System.DateTime startTime, System.TimeSpan duration, out uint reservationId);
        int GetDummySyncReservationInfo(uint reservationId, out ReservationInfoEx reservationInfo);
        int GetDummySyncReservationList(out List<ReservationInfoEx> reservationList);
        int DeleteDummySyncReservation(uint reservationId);
        int UpdateDummySyncReservationId();

        ReservationInfoEx GetNearestDummySyncReservation();
        uint GetMinimumDummySyncReservationId();
        uint GetMaximumDummySyncReservationId();
    }
}
