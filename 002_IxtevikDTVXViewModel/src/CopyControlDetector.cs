/*
 * Maps the two-bit digital copy control value given to the constructor to a CopyControlType: 0 is
 * copy free, 2 copy once, 3 copy never, and 1 or any other byte is Unknown.
 */
namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// 番組のデジタルコピー制御記述子 (digital_recording_control_data) からコピー制御の種類を判定する
    /// </summary>
    public class CopyControlDetector
    {
        /// <summary>
        /// コピー制御の種類
        /// </summary>
        public enum CopyControlType
        {
            /// <summary>制約条件なし (00)</summary>
            CopyFree,
            /// <summary>1世代のみコピー可 (10)</summary>
            CopyOnce,
            /// <summary>コピー禁止 (11)</summary>
            CopyNever,
            /// <summary>運用しない値 (01) またはそれ以外</summary>
            Unknown,
        }

        private readonly byte m_digitalRecordingControlData;

        /// <param name="digitalCopyControl">ProgramInfo.DigitalCopyControl</param>
        public CopyControlDetector(byte digitalCopyControl)
        {
            m_digitalRecordingControlData = digitalCopyControl;
        }

        public CopyControlType GetCopyControlType()
        {
            // The whole byte is compared without masking, so a value with higher bits set, such as
            // 0x12, gives Unknown.
            switch (m_digitalRecordingControlData)
            {
                case 0:
                    return CopyControlType.CopyFree;
                case 2:
                    return CopyControlType.CopyOnce;
                case 3:
                    return CopyControlType.CopyNever;
                default:
                    return CopyControlType.Unknown;
            }
        }
    }
}
