using System;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DigitalTV
{
    /// <summary>
    /// Video and audio output parameters of a preview or play device
    /// </summary>
    public class OutputParameter
    {
        /// <param name="lowerWindowHandle">window the video is drawn in</param>
        public OutputParameter(IntPtr lowerWindowHandle)
        {
            this.LowerWindowHandle = lowerWindowHandle;
        }

        public IntPtr LowerWindowHandle { get; set; }

        public DxvaMode DxvaMode { get; set; }

        public VideoRenderer VideoRenderer { get; set; }

        /// <summary>
        /// Audio endpoint (sound device) ID
        /// </summary>
        public string EndpointId { get; set; }

        public IldbControl IldbControl { get; set; }

        public uint Volume { get; set; }

        public bool IsMute { get; set; }

        public bool UseSbr { get; set; }

        public AudioDecodeMode AudioDecodeMode { get; set; }

        public bool EnableDownMix { get; set; }

        public VideoEncodeType VideoEncodeType { get; set; }
    }

    /// <summary>
    /// A caption language of a programme
    /// </summary>
    public class CaptionLanguage
    {
        public LanguageTag LanguageTag { get; internal set; }

        public LanguageCode LanguageCode { get; internal set; }
    }

    /// <summary>
    /// Caption (subtitle or superimposed text) setting
    /// </summary>
    public class CaptionParameter
    {
        public bool EnableCaption { get; set; }

        public LanguageTag LanguageTag { get; set; }
    }
}
