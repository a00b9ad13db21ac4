/*
 * Pairs a device ID with a record state and has no behaviour of its own.
 */
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DTV_X.ViewModel
{
    public class StopRecordInfoForTunerDetached
    {
        public uint DeviceId { get; set; }
        public RecordState RecState { get; set; }
    }
}
