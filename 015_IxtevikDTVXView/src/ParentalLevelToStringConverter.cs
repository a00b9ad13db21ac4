/*
 * Maps a parental age level to the label shown in the combo box, and a label back to its level,
 * using one dictionary. Key 0 means no limit, keys 4 to 20 are ages, and the last key, 0xffffffff,
 * has a label of its own.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Ixtevik.DTV_X.ViewModel;


namespace Ixtevik.DTV_X.View
{
    /// <summary>
    /// 視聴年齢設定の変換
    /// </summary>
    [ValueConversion(typeof(uint), typeof(string))]
    public class ParentalLevelToStringConverter : IValueConverter
    {
        private Dictionary<uint, string> _parentalLevels = new Dictionary<uint, string>
        {
            {0, "制限なし(無制限)"},
            {4, "4歳"},
            {5, "5歳"},
            {6, "6歳"},
            {7, "7歳"},
            {8, "8歳"},
            {9, "9歳"},
            {10, "10歳"},
            {11, "11歳"},
            {12, "12歳"},
            {13, "13歳"},
            {14, "14歳"},
            {15, "15歳"},
            {16, "16歳"},
            {17, "17歳"},
            {18, "18歳"},
            {19, "19歳"},
            {20, "20歳"},
            {0xffffffff, "未設定"}// 仮置きで設置後、削除されます。
        };

        /// <summary>
        /// 視聴年齢設定のコンボボックスの内容を取得する
        /// </summary>
        public List<string> ParentalLevels
        {
            get
            {
                // Once RestrictPreferViewModel holds a level other than 0xffffffff, that entry is
                // removed from this converter's dictionary for good. From then on neither this
                // list nor Convert offers it.
                if (RestrictPreferViewModel.GetInstance().ParentalLevel != 0xffffffff && _parentalLevels.ContainsKey(0xffffffff))
                {
                    _parentalLevels.Remove(0xFFFFFFFF);
                }
                return _parentalLevels.Values.ToList();
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Levels that are not in the dictionary, such as 1 to 3 or 21, are shown as an empty
            // string.
            if (_parentalLevels.ContainsKey((uint) value))
            {
                return _parentalLevels[(uint) value];
            }

            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            foreach (var x in _parentalLevels)
            {
                // Compares the label text exactly and returns its numeric key; for example, the
                // label for 12 gives 12.
                if (x.Value.CompareTo(value) == 0)
                {
                    return x.Key;
                }
            }

            return ParentalLevels[0];
        }
    }
}
