using System;

namespace Ixtevik.DigitalTV
{
    /// <summary>
    /// Sound device entry returned by ISystemControl.GetSoundDeviceList
    /// </summary>
    public class SoundDevice
    {
    }

    /// <summary>
    /// Disc information returned by IWritingControl.GetMediumInfo
    /// </summary>
    public class MediumInfo
    {
    }

    /// <summary>
    /// Created AV format returned by IWritingControl.GetAVFormatInfo
    /// </summary>
    public class AVFormatInfo
    {
    }

    /// <summary>
    /// Writing parameters given to IWritingControl.PrepareWriting
    /// </summary>
    public class WritingParameter
    {
    }

    /// <summary>
    /// Title text given to and returned by IWritingControl.TruncateTitleText
    /// </summary>
    public class TitleText
    {
    }
}
