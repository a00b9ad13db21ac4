/*
 * Holds an AppRepeatType value and turns it into a short display label with a leading space; the
 * value comes from the constructor or the RepeatType property, and ToString maps it through a
 * switch.
 */
using Ixtevik.DTV_X.Types;

namespace Ixtevik.DTV_X.View.RemoconWindow.DetailInfo
{
    /// <summary>
    /// 録画繰り返し設定クラス
    /// </summary>
    public class RepeatTypeSetting
    {
        /// <summary>
        /// Left at the enum's zero value when the parameterless constructor is used.
        /// </summary>
        private AppRepeatType repeatType;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RepeatTypeSetting()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="type">録画リピートタイプ</param>
        public RepeatTypeSetting(AppRepeatType type)
        {
            this.RepeatType = type;
        }

        /// <summary>
        /// 録画リピートタイプ
        /// </summary>
        public AppRepeatType RepeatType
        {
            set
            {
                this.repeatType = value;
            }

            get
            {
                return this.repeatType;
            }
        }

        /// <summary>
        /// ToString
        /// </summary>
        /// <returns>録画リピートタイプを文字列化して返す</returns>
        public override string ToString()
        {
            string result = string.Empty;

            // Only the five listed values get a label; any other value falls through and ToString
            // returns the empty string, so callers that concatenate it get no text and no
            // separating space.
            switch (this.repeatType)
            {
                case AppRepeatType.Once:
                    result = " 1回";
                    break;

                case AppRepeatType.EveryWeek:
                    result = " 毎週";
                    break;

                case AppRepeatType.EveryDay:
                    result = " 毎日";
                    break;

                case AppRepeatType.Weekday:
                    result = " 月－金";
                    break;

                case AppRepeatType.ExceptSunday:
                    result = " 月－土";
                    break;
            }

            return result;
        }
    }
}
