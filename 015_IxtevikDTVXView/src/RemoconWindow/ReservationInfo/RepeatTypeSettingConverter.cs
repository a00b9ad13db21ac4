/*
 * Holds three binding converters for the reservation screen. BoolSuruShinaiConverter maps a bool
 * to a selection index, 0 or 1. RecModeSettingConverter and RepeatTypeSettingConverter look up, in
 * an array passed as the converter parameter, the setting object whose enum value matches the
 * bound value, and convert back by reading that enum from the selected object.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Ixtevik.DTV_X.Types;
using Ixtevik.DTV_X.View.RemoconWindow;
using Ixtevik.DTV_X.View.RemoconWindow.DetailInfo;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.View.RemoconWindow.ReservationInfo
{
    /// <summary>
    /// BoolとIntをいい感じに変換
    /// </summary>
    [ValueConversion(typeof(RecModeSetting), typeof(string))]
    internal class BoolSuruShinaiConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                bool flag = (bool)value;
                // True maps to index 0 and false to index 1; ConvertBack undoes this by treating
                // only 0 as true.
                return flag ? 0 : 1;
            }
            catch (Exception e)
            {
                AppTrace.Error("could not convert value to bool. " + e.Message, "[V:CustomReservation]");
            }
            // A non-bool value is logged and yields an empty string.
            return string.Empty;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int num = 0;
            try
            {
                num = (int)value;
            }
            catch (Exception e)
            {
                // After a failed unboxing num stays 0, so the method returns true.
                AppTrace.Error("could not convert value to int. " + e.Message, "[V:CustomReservation]");
            }
            return num==0;
        }
    }

    /// <summary>
    /// 予約情報のEnumとRecModeSettingをコンバートするコンバーターです。
    /// </summary>
    [ValueConversion(typeof(RecModeSetting), typeof(RecordMode))]
    internal class RecModeSettingConverter : IValueConverter
    {
        static RecModeSettingConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            RecordMode mode = (RecordMode)value;
            // The parameter must be an array of RecModeSetting; when it is null or not an array,
            // nothing is selected.
            Array recModeSettings = parameter as Array;

            if (recModeSettings == null)
            {
                return null;
            }

            // The first setting whose RecMode equals the value wins; an element of another type
            // makes the foreach cast throw.
            foreach (RecModeSetting setting in recModeSettings)
            {
                if (setting.RecMode == mode)
                {
                    return setting;
                }
            }
            // When no setting matches, null leaves the selection empty.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            RecModeSetting mode = value as RecModeSetting;
            // Expects the selected RecModeSetting and hands its RecMode back to the source.
            return mode.RecMode;
        }
    }

    /// <summary>
    /// コンボボックス選択用
    /// </summary>
    internal class RepeatTypeSettingConverter : IValueConverter
    {
        static RepeatTypeSettingConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            AppRepeatType type = (AppRepeatType)value;
            Array repeatTypeSettings = parameter as Array;

            if (repeatTypeSettings == null)
            {
                return null;
            }

            // Works like RecModeSettingConverter: the first RepeatTypeSetting whose RepeatType
            // matches is returned, and null when the array is missing or nothing matches.
            foreach (RepeatTypeSetting setting in repeatTypeSettings)
            {
                if (setting.RepeatType == type)
                {
                    return setting;
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            RepeatTypeSetting repeat = value as RepeatTypeSetting;
            // Expects the selected RepeatTypeSetting and returns its RepeatType.
            return repeat.RepeatType;
        }
    }
}
