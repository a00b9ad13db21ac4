using System;

namespace Ixtevik.DTV_X.DB
{
    /// <summary>
    /// Application data of one reservation (ReservationInfo\<id>.db); the SDK keeps the reservation itself.
    /// </summary>
    [Serializable]
    public class ReservationInfo : DefaultedInfo
    {
        /// <summary>
        /// Sets every field to its default.
        /// </summary>
        public override void ResetDB(Company company)
        {
            // No field is kept per reservation yet: nothing to reset.
        }
    }
}
