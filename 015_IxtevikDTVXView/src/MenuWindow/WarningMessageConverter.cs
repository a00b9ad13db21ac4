/*
 * Chooses a warning text from three bound values: a bool that suppresses any warning when true,
 * the collection of supported broadcasting types, and the current program-list type. A TR, BS or
 * CS list whose broadcasting type is not supported gets DialogManager.MSG10_03, a Favorite list
 * always gets MSG10_02, and every other case gets an empty string.
 */
using Ixtevik.DTV_X.View.Dialog;
using Ixtevik.DTV_X.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;

namespace Ixtevik.DTV_X.View.MenuWindow
{
    /// <summary>
    /// 警告メッセージ用マルチコンバータ．
    /// </summary>
    public class WarningMessageConverter : IMultiValueConverter
    {
        /// <summary>
        /// マルチコンバートを行う．
        /// </summary>
        /// <param name="values"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything other than exactly three values, or values of the wrong types, yields
            // UnsetValue instead of a message.
            if (values == null || 3 != values.Length) {
                return DependencyProperty.UnsetValue;
            }

            if (!(values[0] is bool) || !(values[1] is ICollection<BroadcastingType>) || !(values[2] is ProgramListType)) {
                return DependencyProperty.UnsetValue;
            }

            // When the first value is true no message is produced, and the binding uses its
            // fallback or default.
            if ((bool)values[0]) {
                return DependencyProperty.UnsetValue;
            }

            var supportedBroadcastingTypeList = values[1] as ICollection<BroadcastingType>;
            var prgListType = (ProgramListType)values[2];

            string warningMessage = string.Empty;
            switch (prgListType)
            {
                case ProgramListType.TR:
                case ProgramListType.BS:
                case ProgramListType.CS:
                    // Example: for a BS list, if the collection lacks the broadcasting type that
                    // ConvertProgramListType gives for BS, the result is MSG10_03; if the
                    // collection contains it, the message stays empty.
                    BroadcastingType broadcastType = CompetitiveProgramListViewModel.ConvertProgramListType(prgListType);
                    if (supportedBroadcastingTypeList.Contains(broadcastType) == false) {
                        warningMessage = DialogManager.MSG10_03;
                    }
                    break;

                case ProgramListType.Favorite:
                    warningMessage = DialogManager.MSG10_02;
                    break;
            }

            return warningMessage;
        }

        /// <summary>
        /// マルチコンバートを行う．
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetTypes"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way use is supported; a single UnsetValue element is returned however many
            // target types are passed.
            return new object[] { DependencyProperty.UnsetValue };
        }
    }
}
