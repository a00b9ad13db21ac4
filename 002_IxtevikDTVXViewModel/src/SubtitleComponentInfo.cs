/*
 * Holds a subtitle component's language tag and language code as a mutable pair.
 */
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DTV_X.ViewModel
{
    public class SubtitleComponentInfo
    {
        /// <summary>
        /// Stores both arguments as given, without validation.
        /// </summary>
        public SubtitleComponentInfo(LanguageTag tag, LanguageCode code)
        {
            Tag = tag;
            Language = code;
        }
        public LanguageTag Tag { set; get; }
        public LanguageCode Language { set; get; }
    }
}
