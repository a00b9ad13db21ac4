/*
 * Code-behind for a WPF program-guide window that lays out a grid of channel columns against eight
 * days of hour rows and lets the user scroll, zoom and pick a day or a wave button. Init or
 * TestInit fills the line, channel and day-label collections through initListData and sets the
 * scroll limits, initial scale and selected buttons. The scale, scroll and translate values live
 * in dependency properties so the XAML can bind to them. Input handlers clamp scrolling into
 * scrollMaxX/scrollMaxY and keep buttonDayCur matched to the day under the top of the list. These
 * handlers read buttonDayCur, which only initListData assigns.
 */
using Ixtevik.TVList;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Ixtevik.DTV_X.ViewModel;

namespace Ixtevik
{
	/// <summary>
	/// PrgWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class PrgWindow : Window
	{
		#region DependencyProperty

		/// <summary>
		/// Registered without metadata, so each of these double properties reads 0 until SetValue
		/// runs; the registered names match the CLR wrappers below so bindings by name resolve.
		/// </summary>
		public static readonly DependencyProperty listScaleProperty =
			DependencyProperty.Register("LIST_SCALE",
			typeof(double), typeof(PrgWindow));

		public static readonly DependencyProperty listScrollXProperty =
			DependencyProperty.Register("LIST_SCROLL_X",
			typeof(double), typeof(PrgWindow));

		public static readonly DependencyProperty listScrollYProperty =
			DependencyProperty.Register("LIST_SCROLL_Y",
			typeof(double), typeof(PrgWindow));

		public static readonly DependencyProperty listTranslateXProperty =
			DependencyProperty.Register("LIST_TRANSLATE_X",
			typeof(double), typeof(PrgWindow));

		public static readonly DependencyProperty listTranslateYProperty =
			DependencyProperty.Register("LIST_TRANSLATE_Y",
			typeof(double), typeof(PrgWindow));

		/// <summary>
		/// Derived values: initListData and the scale handlers set HOUR_WIDTH to listScale*80 and
		/// SERVICE_HEIGHT to listScale*50, so a scale of 1.5 gives 120 and 75.
		/// </summary>
		public static readonly DependencyProperty hourWidthProperty =
			DependencyProperty.Register("HOUR_WIDTH",
			typeof(double), typeof(PrgWindow));


		public static readonly DependencyProperty serviceHeightProperty =
			DependencyProperty.Register("SERVICE_HEIGHT",
			typeof(double), typeof(PrgWindow));


		#endregion
		#region variable

		/// <summary>
		/// Sixteen slots indexed 0x0 to 0xF; initGenreBrush assigns entries 0x0 through 0xE.
		/// </summary>
		private Brush[] genreBrush;

		/// <summary>
		/// Currently highlighted wave and day buttons. The highlighted one carries the
		/// "ButtonSelect" style and a replaced one is set back to "ButtonDefault".
		/// </summary>
		private Button buttonWaveCur;
		private Button buttonDayCur;

		private DateTime nowTime;
		/// <summary>
		/// listTopTime is nowTime truncated to the hour, and startHour is that hour of day. scrollY
		/// and shiftButtonDay use startHour to turn a vertical offset into a day index.
		/// </summary>
		private DateTime listTopTime;

		private int startHour;

		/// <summary>
		/// Upper clamps for horizontal and vertical scrolling, computed in initListData; the lower
		/// clamp is always 0.
		/// </summary>
		private double scrollMaxX;
		private double scrollMaxY;

		#endregion

		#region list

		#region variable

		private ObservableCollection<ProgramItem> proItem
			= new ObservableCollection<ProgramItem>();

		private ObservableCollection<LineItem> hourLine
			= new ObservableCollection<LineItem>();
		private ObservableCollection<LineItem> serviceLine
			= new ObservableCollection<LineItem>();
		private ObservableCollection<LineItem> listServiceLine
			= new ObservableCollection<LineItem>();

		private double listScale = 1;

		private int listWidth = 2000;
		/// <summary>
		/// Eight days of 24 hour rows, each HOUR_HEIGHT tall; with an hour height of 100 this is
		/// 19200.
		/// </summary>
		private int listHeight = 24 * 8 * ListVar.GetInstance().HOUR_HEIGHT;

		private ObservableCollection<HourItem> hourItem
			= new ObservableCollection<HourItem>();

		private ObservableCollection<ChannelItem> chaItem
			= new ObservableCollection<ChannelItem>();

		#endregion

		#region property
		public double LIST_WIDTH
		{
			get
			{
				return listWidth;
			}
		}

		public int LIST_HEIGHT
		{
			get
			{
				return listHeight;
			}
		}

		/// <summary>
		/// The setter stores the value unclamped; the scroll handlers below clamp before writing.
		/// </summary>
		public double LIST_SCROLL_X
		{
			get
			{
				return (double)GetValue(listScrollXProperty);
			}
			set
			{
				SetValue(listScrollXProperty, value);
			}
		}

		public double LIST_SCROLL_Y
		{
			get
			{
				return (double)GetValue(listScrollYProperty);
			}
			set
			{
				SetValue(listScrollYProperty, value);
			}
		}

		/// <summary>
		/// Holds the negated scroll offset, so content moves left or up as the scroll value grows.
		/// Only SetValue inside this class changes it.
		/// </summary>
		public double LIST_TRANSLATE_X
		{
			get
			{
				return (double)GetValue(listTranslateXProperty);
			}
		}

		public double LIST_TRANSLATE_Y
		{
			get
			{
				return (double)GetValue(listTranslateYProperty);
			}
		}

		public double SCROLL_MAX_X
		{
			get
			{
				return scrollMaxX;
			}
		}

		public double SCROLL_MAX_Y
		{
			get
			{
				return scrollMaxY;
			}
		}

		public double LIST_SCALE
		{
			get
			{
				return (double)GetValue(listScaleProperty);
			}
		}

		public double HOUR_WIDTH
		{
			get
			{
				return (double)GetValue(hourWidthProperty);
			}
		}

		public double SERVICE_HEIGHT
		{
			get
			{
				return (double)GetValue(serviceHeightProperty);
			}
		}

		public ObservableCollection<ProgramItem> ProItem
		{
			get
			{
				return proItem;
			}
		}

		public ObservableCollection<LineItem> HourLine
		{
			get
			{
				return hourLine;
			}
		}

		public ObservableCollection<LineItem> ServiceLine
		{
			get
			{
				return serviceLine;
			}
		}

		public ObservableCollection<LineItem> ListServiceLine
		{
			get
			{
				return listServiceLine;
			}
		}

		public ObservableCollection<HourItem> Hour
		{
			get
			{
				return hourItem;
			}
		}

		public ObservableCollection<ChannelItem> Channel
		{
			get
			{
				return chaItem;
			}
		}

		#endregion
		#endregion

		#region Constructor

		/// <summary>
		/// ウィンドウ
		/// </summary>
		public PrgWindow()
		{
			// The parameterless constructor fills the grid with generated test channels.
			InitializeComponent();
			TestInit();
		}

		public PrgWindow(ProgramListViewModel viewModel)
		{
			InitializeComponent();
			// This constructor only sets the DataContext; Init must then run to build the grid and
			// assign buttonDayCur before any scroll or day handler fires.
			this.DataContext = viewModel;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Init()
		{
			nowTime = DateTime.Now;
			// Start of the current hour, e.g. 14:37 becomes 14:00.
			listTopTime = new DateTime(
				nowTime.Year, nowTime.Month, nowTime.Day, nowTime.Hour, 0, 0);
			startHour = nowTime.Hour;

			// Init requires the DataContext to be a ProgramListViewModel; with any other object
			// model is null and the next call throws.
			var model = DataContext as ProgramListViewModel;
			// Requests program metadata covering four days starting now.
			var metadatas = model.GetProgramListMetadatas(
				ProgramListType.Now, DateTime.Now, new TimeSpan(4, 0, 0, 0));

			var channelInfoAndLogos = new List<ChannelInfoAndLogo>();
			var programInfoLocals = new List<ProgramInfoLocal>();
			var channelInfoLocals = new List<ChannelInfoLocal>();

			transProInfo(programInfoLocals, metadatas);
			transChaInfo(channelInfoLocals, channelInfoAndLogos);

			initListData(programInfoLocals, channelInfoLocals);
		}

		public void TestInit()
		{
			nowTime = DateTime.Now;
			listTopTime = new DateTime(
				nowTime.Year, nowTime.Month, nowTime.Day, nowTime.Hour, 0, 0, 0);
			startHour = nowTime.Hour;


			var proInfo = new List<ProgramInfoLocal>();
			var chaInfo = new List<ChannelInfoLocal>();

			initTestInfo(proInfo, chaInfo);

			initListData(proInfo, chaInfo);
		}

		private void transProInfo(
			List<ProgramInfoLocal> proInfo,
			List<ContentMetadata> metaData)
		{
			// Wraps each metadata entry in a ProgramInfoLocal, appending in the same order.
			for (var i = 0; i < metaData.Count; i++)
			{
				proInfo.Add(new ProgramInfoLocal(metaData[i]));
			}
		}

		private void transChaInfo(
			List<ChannelInfoLocal> chaInfo,
			List<ChannelInfoAndLogo> chaLogo)
		{
			// Wraps each channel-and-logo entry in a ChannelInfoLocal, appending in the same
			// order.
			for (var i = 0; i < chaLogo.Count; i++)
			{
				chaInfo.Add(new ChannelInfoLocal(chaLogo[i]));
			}
		}

		private void initTestInfo(
			List<ProgramInfoLocal> proInfo,
			List<ChannelInfoLocal> chaInfo)
		{
			var random = new Random();

			for (int i = 0; i < 12; i++)
			{
				// "00" pads to two digits, so channel 3 is named "TestService03"; its two numeric
				// fields both take the loop index.
				String en = "TestService" + i.ToString("00");
				chaInfo.Add(new ChannelInfoLocal(
					(uint)i, (ushort)i, en));
			}

			for (int i = 0; i < 1; i++)
			{
				for (int j = 0; j < 12; j++)
				{
					DateTime st = listTopTime;
					for (int p = 0; p <= 100; p++)
					{
						int durationMinutes = random.Next(5, 120);
						TimeSpan duration = new TimeSpan(
							0, durationMinutes, 0);

						st = st + duration;
					}
				}
			}
		}

		private void initListData(
			List<ProgramInfoLocal> proInfo,
			List<ChannelInfoLocal> chaInfo)
		{
			// Each channel column is 200 wide, so 12 channels give 2400 and a horizontal maximum
			// of 2300.
			listWidth = chaInfo.Count * 200;
			double scrollX = listWidth - 100;
			if (scrollX < 0)
			{
				scrollX = 0;
			}
			scrollMaxX = scrollX;
			scrollBarX.ViewportSize = 100;
			scrollBarX.SmallChange = 200;

			// The vertical maximum leaves 400 of the list height; a list shorter than that cannot
			// scroll.
			double scrollY = listHeight - 400;
			if (scrollY < 0)
			{
				scrollY = 0;
			}

			scrollMaxY = scrollY;
			scrollBarY.Maximum = scrollY;
			scrollBarY.ViewportSize = 10000;
			// One arrow click on the vertical bar moves one hour row.
			scrollBarY.SmallChange = ListVar.GetInstance().HOUR_HEIGHT;

			// Publishes the starting scale and its derived widths so the bindings have values
			// before any zoom input.
			SetValue(listScaleProperty, listScale);
			SetValue(hourWidthProperty, listScale * 80);
			SetValue(serviceHeightProperty, listScale * 50);

			// Day 0 and the TR wave start selected; later day logic parses the digit in
			// buttonDayCur's name, so it must be set here.
			buttonWaveCur = ButtonTR;
			buttonWaveCur.Style = (Style)this.FindResource("ButtonSelect");

			buttonDayCur = ButtonDay0;
			buttonDayCur.Style = (Style)this.FindResource("ButtonSelect");

			// The top and left border lines of the grid.
			ListServiceLine.Add(new LineItem(0, 0, listWidth, 0));
			ListServiceLine.Add(new LineItem(0, 0, 0, listHeight));
			// Hour separators at every hour boundary after the first (1 to 191), drawn across the
			// 80-wide hour column.
			for (var i = 1; i < 24 * 8; i++)
			{
				int y = i * ListVar.GetInstance().HOUR_HEIGHT;
				HourLine.Add(new LineItem(0, y, 80, y));
			}
			// A separator at the right edge of each channel column: a short one in the 50-high
			// header and a full-height one in the list.
			for (var i = 1; i <= chaInfo.Count; i++)
			{
				int x = i * 200;
				ServiceLine.Add(new LineItem(x, 0, x, 50));
				ListServiceLine.Add(new LineItem(x, 0, x, listHeight));
			}

			int nowHour = nowTime.Hour;
			for (int i = 0; i < 24 * 8; i++)
			{
				++nowHour;
				if (nowHour == 24)
				{
					nowHour = 0;
				}
			}

			DateTime nowDayTime = nowTime;
			for (var i = 0; i < 8; i++)
			{
				// DayOfWeek runs from Sunday as 0, which indexes this string of weekday
				// characters; each label is two-digit day plus weekday, stored as resources Day0
				// to Day7.
				string week = "日月火水木金土".Substring((int)nowDayTime.DayOfWeek, 1);
				Resources["Day" + i] =
					nowDayTime.Day.ToString("00") + "日(" + week + ")";
				nowDayTime = nowDayTime.AddDays(1);
			}

			for (var i = 0; i < chaInfo.Count; i++)
			{
				// Each channel item gets its column position as its index.
				chaItem.Add(new ChannelItem(chaInfo[i], (i)));
			}
		}

		private void initGenreBrush()
		{
			genreBrush = new Brush[0x10];

			genreBrush[0x0] =
				new SolidColorBrush(Color.FromRgb(150, 200, 125));

			genreBrush[0x1] =
				new SolidColorBrush(Color.FromRgb(150, 125, 200));

			genreBrush[0x2] =
				new SolidColorBrush(Color.FromRgb(150, 200, 125));
			genreBrush[0x3] =
				new SolidColorBrush(Color.FromRgb(150, 200, 125));
			genreBrush[0x4] =
				new SolidColorBrush(Color.FromRgb(150, 200, 125));
			genreBrush[0x5] =
				new SolidColorBrush(Color.FromRgb(150, 200, 125));
			genreBrush[0x6] =
				new SolidColorBrush(Color.FromRgb(150, 200, 125));
			genreBrush[0x7] =
				new SolidColorBrush(Color.FromRgb(150, 200, 125));
			genreBrush[0x8] =
				new SolidColorBrush(Color.FromRgb(150, 200, 125));
			genreBrush[0x9] =
				new SolidColorBrush(Color.FromRgb(150, 200, 125));
			genreBrush[0xA] =
				new SolidColorBrush(Color.FromRgb(150, 200, 125));
			genreBrush[0xB] =
				new SolidColorBrush(Color.FromRgb(150, 200, 125));
			genreBrush[0xC] =
				new SolidColorBrush(Color.FromRgb(150, 200, 125));
			genreBrush[0xD] =
				new SolidColorBrush(Color.FromRgb(150, 200, 125));
			genreBrush[0xE] =
				new SolidColorBrush(Color.FromRgb(150, 200, 125));
		}
		#endregion

		#region event

		public void OnCellItem(object sender, RoutedEventArgs e)
		{
			// The sender's Tag is a fixed-width string; characters 8 to 15 hold the index into
			// ProItem.
			var tag = ((Panel)sender).Tag.ToString();
			int listIndex = int.Parse(tag.Substring(8, 8));
			popButtonProgram(listIndex);
		}

		/// <summary>
		/// Turns the popup button into the chosen program: it copies the item's expanded size,
		/// position and texts (trimmed), shows and focuses it, then scrolls so it is fully in view.
		/// </summary>
		private void popButtonProgram(int listIndex)
		{
			ButtonProgram.Tag = ProItem[listIndex].TAG;
			ButtonProgram.Width = ProItem[listIndex].WIDTH_ON;
			ButtonProgram.Height = ProItem[listIndex].HEIGHT_ON;

			Resources["ButtonDate"] = ProItem[listIndex].DATE;
			Resources["ButtonTime"] = ProItem[listIndex].DURATION;
			Resources["ButtonName"] = ProItem[listIndex].EVENT_NAME.Trim();
			Resources["ButtonDes"] = ProItem[listIndex].EVENT_DES.Trim();

			double x = ProItem[listIndex].CANVAS_LEFT_ON;
			double y = ProItem[listIndex].CANVAS_TOP_ON;
			ButtonProgram.SetValue(Canvas.LeftProperty, x);
			ButtonProgram.SetValue(Canvas.TopProperty, y);

			ButtonProgram.Visibility = Visibility.Visible;
			ButtonProgram.Focus();

			ButtonRect.Width = ButtonProgram.Width;
			ButtonRect.Height = ButtonProgram.Height;

			shiftButtonVisible(listIndex);
		}

		/// <summary>
		/// Uses the scrollbars' rendered lengths as the viewport size. Example: left 900, width
		/// 200, scroll 0, viewport 1000 gives a right edge of 1100, so the list scrolls to 100 and
		/// the right edges line up.
		/// </summary>
		private void shiftButtonVisible(int listIndex)
		{
			double itemLeft = ProItem[listIndex].CANVAS_LEFT_ON;
			double itemTop = ProItem[listIndex].CANVAS_TOP_ON;
			double itemWidth = ProItem[listIndex].WIDTH_ON;
			double itemHeight = ProItem[listIndex].HEIGHT_ON;
			double scrollX = (double)GetValue(listScrollXProperty);
			double scrollY = (double)GetValue(listScrollYProperty);
			double listWidth = scrollBarX.ActualWidth;
			double listHeight = scrollBarY.ActualHeight;

			if (itemLeft < scrollX)
			{
				// The this. prefix is needed because the locals scrollX and scrollY hide the
				// methods of the same names.
				this.scrollX(itemLeft);
			}
			else if (itemLeft + itemWidth > scrollX + listWidth)
			{
				this.scrollX(itemLeft + itemWidth - listWidth);
			}

			if (itemTop < scrollY)
			{
				this.scrollY(itemTop);
			}
			else if (itemTop + itemHeight > scrollY + listHeight)
			{
				this.scrollY(itemTop + itemHeight - listHeight);
			}
		}

		public void ClickPopButton(object sender, RoutedEventArgs e)
		{
			var tag = ((Button)sender).Tag.ToString();
			// The popup's Tag has the same layout as a cell tag, with the list index in characters
			// 8 to 15.
			int listIndex = int.Parse(tag.Substring(8, 8));
			uint id = ProItem[listIndex].ID;
		}

		private void resetButtonDay()
		{

		}

		/// <summary>
		/// Cycles TR, BS, CS, Fa and back to TR; if the current button is none of these, nothing
		/// changes.
		/// </summary>
		private void shiftButtonWave()
		{
			if (buttonWaveCur == ButtonTR)
			{
				buttonWaveCur.Style = (Style)this.FindResource("ButtonDefault");
				buttonWaveCur = ButtonBS;
				buttonWaveCur.Style = (Style)this.FindResource("ButtonSelect");
			}
			else if (buttonWaveCur == ButtonBS)
			{
				buttonWaveCur.Style = (Style)this.FindResource("ButtonDefault");
				buttonWaveCur = ButtonCS;
				buttonWaveCur.Style = (Style)this.FindResource("ButtonSelect");
			}
			else if (buttonWaveCur == ButtonCS)
			{
				buttonWaveCur.Style = (Style)this.FindResource("ButtonDefault");
				buttonWaveCur = ButtonFa;
				buttonWaveCur.Style = (Style)this.FindResource("ButtonSelect");
			}
			else if (buttonWaveCur == ButtonFa)
			{
				buttonWaveCur.Style = (Style)this.FindResource("ButtonDefault");
				buttonWaveCur = ButtonTR;
				buttonWaveCur.Style = (Style)this.FindResource("ButtonSelect");
			}
		}

		public void OnKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.F)
			{
				shiftButtonWave();
			}
			else if (e.Key == Key.X)
			{
				// Day buttons are named "ButtonDay" plus one digit, so character 9 is the day
				// index; X moves forward and wraps 7 to 0.
				int dateCur = int.Parse(buttonDayCur.Name.Substring(9, 1));
				dateCur++;
				if (dateCur == 8)
				{
					dateCur = 0;
				}
				shiftButtonDay(dateCur);
			}
			else if (e.Key == Key.Z)
			{
				// Z moves back one day and wraps 0 to 7.
				int dateCur = int.Parse(buttonDayCur.Name.Substring(9, 1));
				dateCur--;
				if (dateCur == -1)
				{
					dateCur = 7;
				}
				shiftButtonDay(dateCur);
			}
			else if (e.Key == Key.F7)
			{
				scalingList();
			}

			if (ButtonProgram.Visibility != Visibility.Visible)
			{
				return;
			}

			// Characters 0 to 3 of the popup tag hold the service index and 4 to 7 the event
			// index.
			var tag = ButtonProgram.Tag.ToString();
			int serviceIndex = int.Parse(tag.Substring(0, 4));
			int eventIndex = int.Parse(tag.Substring(4, 4));
		}

		/// <summary>
		/// F7 cycles the scale 0.75, 1, 1.25, … 2, then back to 0.75. Quarter steps are exact in
		/// binary, so the comparison with 2 is exact.
		/// </summary>
		private void scalingList()
		{
			listScale += 0.25;
			if (listScale > 2)
			{
				listScale = 0.75;
			}

			SetValue(listScaleProperty, listScale);
			SetValue(hourWidthProperty, listScale * 80);
			SetValue(serviceHeightProperty, listScale * 50);
		}

		public void AddListScale(object sender, RoutedEventArgs e)
		{
			// Unlike F7 these buttons stop at the ends rather than wrapping: at most 2 here and at
			// least 0.75 below.
			if (listScale < 2)
			{
				listScale += 0.25;
				SetValue(listScaleProperty, listScale);
				SetValue(hourWidthProperty, listScale * 80);
				SetValue(serviceHeightProperty, listScale * 50);
			}
		}

		public void SubListScale(object sender, RoutedEventArgs e)
		{
			if (listScale > 0.75)
			{
				listScale -= 0.25;
				SetValue(listScaleProperty, listScale);
				SetValue(hourWidthProperty, listScale * 80);
				SetValue(serviceHeightProperty, listScale * 50);
			}
		}

		public void OffCellItem(object sender, RoutedEventArgs e)
		{
			ButtonProgram.Visibility = Visibility.Hidden;
		}

		public void OnScrollHorizontal(object sender, RoutedEventArgs e)
		{
			// Applies the same clamp as scrollX.
			double value = ((ScrollBar)sender).Value;
			if (value < 0)
			{
				value = 0;
			}
			else if (value > scrollMaxX)
			{
				value = scrollMaxX;
			}

			SetValue(listScrollXProperty, value);
			SetValue(listTranslateXProperty, value * (-1));
		}

		public void OnMouseWheel(object sender, MouseWheelEventArgs e)
		{
			// Delta is positive when the wheel turns away from the user, so a delta of 120 moves
			// the list up by 120.
			double value = e.Delta;
			double before = (double)GetValue(listScrollYProperty);

			scrollY(before - value);
		}

		public void OnScrollVertical(object sender, RoutedEventArgs e)
		{
			double value = ((ScrollBar)sender).Value;

			scrollY(value);
		}

		private void scrollX(double x)
		{
			if (x < 0)
			{
				x = 0;
			}
			else if (x > scrollMaxX)
			{
				x = scrollMaxX;
			}

			SetValue(listScrollXProperty, x);
			SetValue(listTranslateXProperty, x * (-1));
		}

		/// <summary>
		/// Clamps into [0, scrollMaxY], writes the offset and its negation, then reselects the day
		/// button to match the day at the top of the view.
		/// </summary>
		private void scrollY(double y)
		{
			if (y < 0)
			{
				y = 0;
			}
			else if (y > scrollMaxY)
			{
				y = scrollMaxY;
			}

			SetValue(listScrollYProperty, y);
			SetValue(listTranslateYProperty, y * (-1));

			// Dayの選択設定
			int topTime = (int)y
				+ startHour * ListVar.GetInstance().HOUR_HEIGHT;
			int nowDay = topTime
				/ (ListVar.GetInstance().HOUR_HEIGHT * 24);

			int uiDay = int.Parse(buttonDayCur.Name.Substring(9, 1));

			if (nowDay != uiDay)
			{
				buttonDayCur.Style = (Style)this.FindResource("ButtonDefault");

				// No case matches a nowDay outside 0 to 7, so the same button is simply restyled
				// as selected.
				switch (nowDay)
				{
					case 0:
						{
							buttonDayCur = ButtonDay0;
							break;
						}
					case 1:
						{
							buttonDayCur = ButtonDay1;
							break;
						}
					case 2:
						{
							buttonDayCur = ButtonDay2;
							break;
						}
					case 3:
						{
							buttonDayCur = ButtonDay3;
							break;
						}
					case 4:
						{
							buttonDayCur = ButtonDay4;
							break;
						}
					case 5:
						{
							buttonDayCur = ButtonDay5;
							break;
						}
					case 6:
						{
							buttonDayCur = ButtonDay6;
							break;
						}
					case 7:
						{
							buttonDayCur = ButtonDay7;
							break;
						}
				}
				buttonDayCur.Style = (Style)this.FindResource("ButtonSelect");
			}
		}

		public void ClickSelectWave(object sender, RoutedEventArgs e)
		{
			// e.Source is the clicked wave button; a repeat click on the current one changes
			// nothing.
			Button selected = (Button)e.Source;
			if (selected == buttonWaveCur)
			{
				return;
			}

			buttonWaveCur.Style = (Style)this.FindResource("ButtonDefault");
			selected.Style = (Style)this.FindResource("ButtonSelect");

			buttonWaveCur = selected;
		}

		/// <summary>
		/// Keeps the time of day and jumps to the chosen day. Example: hour height 100, startHour
		/// 20, offset 500 give a day position of (500+2000) % 2400 = 100, and day 2 gives 100 +
		/// (48-20)*100 = 2900.
		/// </summary>
		private void shiftButtonDay(int day)
		{
			int before = (int)(double)GetValue(listScrollYProperty);

			int beforeDayTop = (before
				+ startHour * ListVar.GetInstance().HOUR_HEIGHT)
				% (ListVar.GetInstance().HOUR_HEIGHT * 24);

			int afterTop = beforeDayTop
				+ (day * 24 - startHour)
				* ListVar.GetInstance().HOUR_HEIGHT;

			// Only the lower bound is clamped: day 0 before startHour would be negative and
			// becomes 0.
			if (afterTop < 0)
			{
				afterTop = 0;
			}

			// Writes the offset directly instead of calling scrollY, so the day comes from the
			// argument, not from the offset.
			SetValue(listScrollYProperty, (double)afterTop);
			SetValue(listTranslateYProperty, (double)(afterTop * (-1)));


			buttonDayCur.Style = (Style)this.FindResource("ButtonDefault");
			switch (day)
			{
				case 0:
					{
						buttonDayCur = ButtonDay0;
						break;
					}
				case 1:
					{
						buttonDayCur = ButtonDay1;
						break;
					}
				case 2:
					{
						buttonDayCur = ButtonDay2;
						break;
					}
				case 3:
					{
						buttonDayCur = ButtonDay3;
						break;
					}
				case 4:
					{
						buttonDayCur = ButtonDay4;
						break;
					}
				case 5:
					{
						buttonDayCur = ButtonDay5;
						break;
					}
				case 6:
					{
						buttonDayCur = ButtonDay6;
						break;
					}
				case 7:
					{
						buttonDayCur = ButtonDay7;
						break;
					}
			}
			buttonDayCur.Style = (Style)this.FindResource("ButtonSelect");
		}

		public void ClickSelectDay(object sender, RoutedEventArgs e)
		{
			Button selected = (Button)e.Source;
			if (selected == buttonDayCur)
			{
				return;
			}
			// Reads the day digit from the button name, like the key handlers.
			int day = int.Parse(selected.Name.Substring(9, 1));

			shiftButtonDay(day);
		}
		#endregion

	}
}
