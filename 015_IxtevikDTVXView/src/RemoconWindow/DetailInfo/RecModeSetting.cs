using Ixtevik.DTV_X.Types;
using Ixtevik.DTV_X.Config;

namespace Ixtevik.DTV_X.View.RemoconWindow.DetailInfo
{
    /// <summary>
    /// 録画モード設定クラス
    /// </summary>
    public class RecModeSetting
    {
        private RecordMode recMode;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RecModeSetting()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="mode">録画モード</param>
        public RecModeSetting(RecordMode mode)
        {
            this.RecMode = mode;
        }

        /// <summary>
        /// 録画モード
        /// </summary>
        public RecordMode RecMode
        {
            set
            {
                this.recMode = value;
            }

            get
            {
                return this.recMode;
            }
        }

        /// <summary>
        /// ToString
        /// </summary>
        /// <returns>録画モードを文字列化して返す</returns>
        public override string ToString()
        {
            string result = string.Empty;

            // Every label starts with a space. Any mode not listed here, RecordMode.AVC_L in
            // particular when GR is disabled, gets its own text. Otherwise the result is the empty
            // string.
            switch (this.recMode)
            {
                case RecordMode.DR:
                    result = " DR(最高画質)";
                    break;

                case RecordMode.AVC_H:
                    result = " HX(高画質)";
                    break;

                case RecordMode.AVC_M:
                    result = " HS(長時間)";
                    break;

                case RecordMode.AVC_L:
                    result = " HL(超長時間1)";
                    // When the GR recording modes are disabled, HL loses its "1" suffix. HE's
                    // label is left as it is.
                    if (AppConfig.GetDisabledRecMode == DisabledRecMode.GR) result = " HL(超長時間)";
                    break;

                case RecordMode.AVC_LL:
                    result = " HE(超長時間2)";
                    break;
            }

            return result;
        }
    }
}
