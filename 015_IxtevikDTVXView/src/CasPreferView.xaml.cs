/*
 * Binds the CAS settings control to the shared CasPreferViewModel. CasStateToForegroundConverter
 * turns a CasState into a text colour: Valid gives black and every other state gives red.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.DigitalTV.Type;

namespace Ixtevik.DTV_X.View
{
    /// <summary>
    /// Logic of CasPreferView.xaml
    /// </summary>
    public partial class CasPreferView : UserControl
    {
        public CasPreferView()
        {
            InitializeComponent();

            this.DataContext = CasPreferViewModel.GetInstance();
        }
    }

    /// <summary>
    /// 状態のコンバータ
    /// -0 : 本体状態不正
    /// -1 : ICカード装着中
    /// -2 : ICカード不装着／未認証／不正
    /// -3 : 契約時間満了 or 有効期限切れ
    /// -4 : デジタルテレビ放送視聴契約期間外
    /// -5 : B-CAS処理失敗 or B-CAS判定中
    /// -6 : 本体が地上デジタル放送非対応
    /// </summary>
    [ValueConversion(typeof(CasState), typeof(string))]
    public class CasStateToForegroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns the Color's string form rather than a brush. ConvertBack returns null, so
            // nothing is written back to the source.
            if ((CasState) value == CasState.Valid)
            {
                var c = Colors.Black;
                return c.ToString();
            }

            return Colors.Red.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
