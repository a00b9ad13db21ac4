/*
 * Lets a bool binding stand for one enum member, named by the converter parameter. Convert reports
 * whether the bound value equals that member, and ConvertBack writes the member back only when the
 * bool is true. The public methods forward to protected virtual cores, so a subclass can change
 * either direction.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Ixtevik.DTV_X.View.MenuWindow
{
    /// <summary>
    /// Enum値とbool値の相互検査コンバータクラス．
    /// </summary>
    public class EnumBooleanConverter : IValueConverter
    {
        #region public method

        /// <summary>
        /// Enum値をbool値に変換する．
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ConvertCore(value, targetType, parameter, culture);
        }

        /// <summary>
        /// bool値をEnum値に変換する．
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ConvertBackCore(value, targetType, parameter, culture);
        }
        #endregion

        #region private method

        /// <summary>
        /// Enum値をbool値に変換する．
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        protected virtual object ConvertCore(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var enumValueBuf = parameter as string;

            // A missing value or parameter gives UnsetValue, so the binding falls back to its
            // fallback or default instead of showing false.
            if (parameter == null || value == null) {
                return DependencyProperty.UnsetValue;
            }

            // The parameter is parsed as a member name of the bound value's own enum type and both
            // sides are compared as int; for example, a value of ProgramListType.BS with the
            // parameter "BS" gives true.
            int parameterValue = (int)Enum.Parse(value.GetType(), enumValueBuf);

            return parameterValue == (int)value;
        }

        /// <summary>
        /// bool値をEnum値に変換する．
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        protected virtual object ConvertBackCore(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is bool)) {
                return DependencyProperty.UnsetValue;
            }

            // A false bool, or a value that is not bool, gives UnsetValue, which leaves the source
            // property unchanged; only true writes a member back.
            if (!(bool)value) {
                return DependencyProperty.UnsetValue;
            }

            var enumValueBuf = parameter as string;
            if (enumValueBuf == null) {
                return DependencyProperty.UnsetValue;
            }

            // Parses the parameter as a member of the binding's target type, so "BS" with
            // ProgramListType as targetType yields ProgramListType.BS.
            return Enum.Parse(targetType, enumValueBuf);
        }
        #endregion
    }
}
