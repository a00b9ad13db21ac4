/*
 * Creates the settings user control and binds it to the view model returned by
 * FinishPreferViewModel.GetInstance.
 */
using System.Windows;
using System.Windows.Controls;

using Ixtevik.Tracer;
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik.DTV_X.View
{
	/// <summary>
	/// 電源拡張View
	/// </summary>
	public partial class FinishPreferView : UserControl
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public FinishPreferView ()
		{
			InitializeComponent();
			this.DataContext = FinishPreferViewModel.GetInstance();
		}
	}
}
