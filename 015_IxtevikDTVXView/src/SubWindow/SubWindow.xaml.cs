/*
 * Hosts a secondary window bound to a SubWindowViewModel supplied by the caller. It also provides
 * two one-way value converters for XAML bindings: one turns an int into true when it is zero or
 * greater, and the other negates a bool. Both converters throw NotSupportedException when asked to
 * convert back to the source.
 */
using System;
using System.Windows;
using System.Windows.Data;

using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.DTV_X.View.SubWindow
{
	/// <summary>
	/// SubWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class SubWindow : Window
	{
		/// <summary>
		/// ｺﾝｽﾄﾗｸﾀ
		/// </summary>
		public SubWindow( SubWindowViewModel subWindowViewModel )
		{
			// DataContext is assigned before InitializeComponent, so bindings created while the
			// XAML loads already see the view model.
			this.DataContext = subWindowViewModel;
			InitializeComponent();
		}
	}

	/// <summary>
	/// int → bool Converter
	/// </summary>
	[ValueConversion( typeof( int ), typeof( bool ) )]
	public class ContentListBoolIntConverter : IValueConverter
	{
		#region IValueConverter declarations
		/// <summary>
		/// 判定処理
		/// </summary>
		public Object Convert( Object value, System.Type targetType, Object parameter, System.Globalization.CultureInfo culture )
		{
			// Zero or positive gives true, e.g. 0 and 5 give true and -1 gives false; a value that
			// is not a boxed int fails the cast and throws.
			return ( 0 <= (int)value );
		}

		/// <summary>
		/// 逆判定処理
		/// </summary>
		public Object ConvertBack( Object value, System.Type targetType, Object parameter, System.Globalization.CultureInfo culture )
		{
			throw new System.NotSupportedException();
		}
		#endregion IValueConverter declarations
	}

	/// <summary>
	/// Bool 反転 Converter
	/// </summary>
	[ValueConversion( typeof( bool ), typeof( bool ) )]
	public class BoolReverseConverter : IValueConverter
	{
		#region IValueConverter declarations
		/// <summary>
		/// 判定処理
		/// </summary>
		public Object Convert( Object value, System.Type targetType, Object parameter, System.Globalization.CultureInfo culture )
		{
			// A null or non-bool value fails the cast and throws.
			return !( (bool)value );
		}

		/// <summary>
		/// 逆判定処理
		/// </summary>
		public Object ConvertBack( Object value, System.Type targetType, Object parameter, System.Globalization.CultureInfo culture )
		{
			throw new System.NotSupportedException();
		}
		#endregion IValueConverter declarations
	}
}
