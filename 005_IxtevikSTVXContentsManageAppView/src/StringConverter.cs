/*
 * Static helpers that turn recording metadata into display strings: short record mode text, a
 * zero-padded channel number and the remaining copy count.
 */
using Ixtevik.DTV_X.Types;
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.STVXContentsManageApp.ViewModel
{
    /// <summary>
    /// 録画番組の表示用文字列
    /// </summary>
    public static class StringConverter
    {
        /// <summary>
        /// 録画モードの短い表記 (DR, AVC の H/M/L/LL)
        /// </summary>
        public static string GetRecordModeSimpleString(RecordMode recordMode)
        {
            switch (recordMode)
            {
                case RecordMode.DR:
                case RecordMode.DR_FALLBACK:
                    return "DR";
                default:
                    // Other modes show their enum name without the AVC_ prefix, so a name such as
                    // AVC_LL becomes LL, and a name without the prefix is shown as it is.
                    return recordMode.ToString().Replace("AVC_", string.Empty);
            }
        }

        /// <summary>
        /// 3桁チャンネル番号 (地上波は 3桁番号と枝番、他はサービスID)
        /// </summary>
        public static string GetThreeDigitNumberString(ContentMetadata content)
        {
            if (content.BroadcastingType == BroadcastingType.TR && content.DigitalNumber != 0)
            {
                // D3 pads to at least three digits and never truncates: DigitalNumber 4 gives 004,
                // and 4 with branch 2 gives 004-2; terrestrial content with DigitalNumber 0 falls
                // through to the ServiceId.
                return content.BranchNumber == 0 ? content.DigitalNumber.ToString("D3") : content.DigitalNumber.ToString("D3") + "-" + content.BranchNumber;
            }
            return content.ServiceId.ToString("D3");
        }

        /// <summary>
        /// 残りコピー回数 (番組のデジタルコピー制御記述子の記録制御から: 制限なし、1回、コピー不可)
        /// </summary>
        public static string GetRemainCopyCountString(ContentMetadata content)
        {
            if (content.ProgramInfo == null)
            {
                return string.Empty;
            }
            // Takes the two bits above the low six: for example, 0x80 shifts to 2 and shows 1, and
            // a value of 1 gives an empty string.
            switch ((content.ProgramInfo.DigitalCopyControl >> 6) & 0x03)
            {
                case 0:
                    return "制限なし";
                case 2:
                    return "1";
                case 3:
                    return "0";
                default:
                    return string.Empty;
            }
        }
    }
}
