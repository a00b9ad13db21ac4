using System;
using System.Collections.ObjectModel;

namespace Ixtevik.DigitalTV
{
    /// <summary>
    /// Receiver events given to the handler of SdkRoot.Initialize. Each name is the upper snake
    /// case of the application event it becomes. Args[0] is the device ID for device, channel,
    /// scan, record and play events, the reservation ID for reservation events and the content ID
    /// for content events.
    /// </summary>
    public enum DtvEvent
    {
        /// <summary>Device detection started</summary>
        DEVICE_DETECTION_START,
        /// <summary>A device was detected (deviceId)</summary>
        DEVICE_DETECTED,
        /// <summary>Every device was detected; the controls can be used</summary>
        DEVICE_DETECTION_COMPLETE,
        /// <summary>A device was deleted (deviceId)</summary>
        DEVICE_DELETED,
        /// <summary>A tuner was detached (deviceId)</summary>
        TUNER_DETACHED,
        /// <summary>Channel selected (deviceId, channelServiceId)</summary>
        CHANNEL_SELECT_COMPLETE,
        /// <summary>Channel selection failed (deviceId, channelServiceId)</summary>
        CHANNEL_SELECT_FAILED,
        /// <summary>Channel scan started (deviceId)</summary>
        CHANNEL_SCAN_START,
        /// <summary>Channel scan progress (deviceId, number of steps, steps done)</summary>
        CHANNEL_SCAN_PROGRESS,
        /// <summary>Channel scan ended (deviceId, number of channels found)</summary>
        CHANNEL_SCAN_COMPLETE,
        /// <summary>Channel scan aborted (deviceId)</summary>
        CHANNEL_SCAN_ABORT,
        /// <summary>Programme scan started (deviceId)</summary>
        PROGRAM_SCAN_START,
        /// <summary>Programme scan progress (deviceId, number of steps, steps done)</summary>
        PROGRAM_SCAN_PROGRESS,
        /// <summary>Programme scan ended (deviceId, number of programmes stored)</summary>
        PROGRAM_SCAN_COMPLETE,
        /// <summary>Programme scan aborted (deviceId, ProgramScanAbortCode)</summary>
        PROGRAM_SCAN_ABORT,
        /// <summary>Programme information changed (channelServiceId)</summary>
        EVENT_UPDATE,
        /// <summary>Board scan ended (deviceId)</summary>
        BOARD_SCAN_COMPLETE,
        /// <summary>Board scan aborted (deviceId)</summary>
        BOARD_SCAN_ABORT,
        /// <summary>Recording started (deviceId, reservationId (0: a direct recording), contentId)</summary>
        START_RECORD,
        /// <summary>Recording stopped (deviceId, contentId, RecordState, RecordErrorState)</summary>
        STOP_RECORD,
        /// <summary>A content was added (contentId)</summary>
        CONTENT_ADD,
        /// <summary>A content changed or was deleted (contentId)</summary>
        CONTENT_UPDATE,
        /// <summary>A reservation was added (reservationId)</summary>
        RESERVATION_ADDED,
        /// <summary>A reservation was changed (reservationId)</summary>
        RESERVATION_UPDATED,
        /// <summary>A reservation was deleted (reservationId)</summary>
        RESERVATION_DELETED,
        /// <summary>A reservation's start time came (reservationId)</summary>
        START_UP_FOR_RESERVATION,
        /// <summary>Play reached the end of the content (deviceId, contentId)</summary>
        END_OF_STREAM,
        /// <summary>Play rate changed (deviceId, rate; the model hands it on as content, device, PlayRateType)</summary>
        PLAY_RATE_CHANGED,
        /// <summary>A receiver message arrived (mailId)</summary>
        NEW_MAIL,
        /// <summary>Remote reservation sync started</summary>
        RESERVATION_SYNC_START,
        /// <summary>Remote reservation sync ended</summary>
        RESERVATION_SYNC_COMPLETE,
        /// <summary>Remote reservation sync failed (ICommandErrorCode)</summary>
        RESERVATION_SYNC_ERROR,
        /// <summary>The remote reservation service handed over reservations (one ReservationInfo each)</summary>
        SYNC_RESERVATION_ADD,
        /// <summary>Setting sync started</summary>
        SETTING_SYNC_START,
        /// <summary>Setting sync ended</summary>
        SETTING_SYNC_COMPLETE,
        /// <summary>Setting sync failed (ICommandErrorCode)</summary>
        SETTING_SYNC_ERROR,
    }

    /// <summary>
    /// Payload of receiver events; Args is a read-only view of the posted arguments
    /// </summary>
    public sealed class DtvEventArgs : EventArgs
    {
        public DtvEventArgs(DtvEvent dtvEvent, ReadOnlyCollection<Object> args)
        {
            dtvEvent__ = dtvEvent;
            args__ = args;
        }

        public DtvEvent DtvEvent
        {
            get
            {
                return dtvEvent__;
            }
        }

        public ReadOnlyCollection<Object> Args
        {
            get
            {
                return args__;
            }
        }

        private DtvEvent dtvEvent__;
        private ReadOnlyCollection<Object> args__;
    }
}
