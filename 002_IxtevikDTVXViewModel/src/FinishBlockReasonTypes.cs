/*
 * Flags for the reasons that block application exit. Each value is a distinct bit, so reasons
 * combine by OR; Unknown is zero.
 */
using System;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// アプリケーション終了を妨げている理由 (複数立つ)
    /// </summary>
    [Flags]
    public enum FinishBlockReasonTypes
    {
        Unknown = 0,
        Recording = 0x01,
        DmsRecording = 0x02,
        Reservation = 0x04,
        WriterActive = 0x08,
        EditorActive = 0x10,
        ContentsMoving = 0x20,
    }
}
