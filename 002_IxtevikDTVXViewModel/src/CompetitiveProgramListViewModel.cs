/*
 * Keeps a list of what is airing on every receivable channel, built by joining the SDK's channel
 * list with its competing-program list into one row per channel, with no program where none
 * matches. Activate starts a one-shot timer that fires at once: the first fire builds and
 * publishes the collection, and later fires replace rows whose program has ended, then re-arm the
 * timer. Each row's Previewing, Recording, Delivering and IsFavorite flags come from the main
 * window's tabs, from dispatcher events for recording, channel selection, ARIB errors and
 * favorites, and from weak PropertyChanged notifications for "TabViewModel".
 * SetMainWindowViewModel must be called before the first timer fire, because building the list and
 * updating flags throw InvalidOperationException without it. Reads and writes of the collection
 * lock its ICollection.SyncRoot, SDK calls lock MainWindowViewModel.s_syncModel, and row
 * replacement runs on the application dispatcher.
 */
using System ;
using System . Collections . Generic ;
using System . Collections . ObjectModel ;
using System . Globalization ;
using System . Linq ;
using System . Text ;
using System . Threading ;
using System . Windows . Input ;
using Ixtevik;
using Ixtevik . DigitalTV ;
using Ixtevik . DigitalTV . Type ;
using Ixtevik . DTV_X . Model ;
using Ixtevik . Tracer ;
using System . Diagnostics ;
using Ixtevik . Common;

namespace Ixtevik.DTV_X.ViewModel
{
	/// <summary>
	/// Implements IWeakEventListener so that PropertyChangedEventManager can deliver the main
	/// window's notifications without the main window holding a strong reference to this view
	/// model.
	/// </summary>
	public class CompetitiveProgramListViewModel : WorkspaceViewModel , System.Windows.IWeakEventListener
	{
		private const string LOG_CATEGORY = "[VM:CompetitionProgramList]" ;
		
		/// <summary>
		/// Set by SetMainWindowViewModel. Building the list, updating flags, selecting a channel
		/// and showing a message all throw InvalidOperationException while it is null.
		/// </summary>
		private MainWindowViewModel m_mainWinViewModel ;

		/// <summary>
		/// Stays null until the first timer fire. CreateCompetitiveProgramDatas replaces it as a
		/// whole; RenewCompetitiveProgramDatas only swaps rows inside it.
		/// </summary>
		private ObservableCompetitiveProgramDataCollection m_competitiveProgramDatas ;

		/// <summary>
		/// A one-shot timer with an infinite period. ChangeTimer re-arms it after each use, and
		/// OnDispose sets it to null so later ChangeTimer calls do nothing.
		/// </summary>
		private Timer m_timer ;
		
		public static readonly RoutedCommand SelectCompetitiveChannelCommand = 
			new RoutedCommand( "SelectCompetitiveChannel", typeof( System.Windows.FrameworkElement ) ) ;

		/// <summary>
		/// Static, so it outlives this instance. OnDispose saves the current tab here, and the next
		/// build opens the Favorite tab only if this value is Favorite and at least one favorite
		/// channel is in the list.
		/// </summary>
		private static ProgramListType s_defaultProgramListType = ProgramListType.Favorite ;

		/// <summary>
		/// Stays None until the first build picks a tab.
		/// </summary>
		private ProgramListType m_programListType = ProgramListType.None ;

		/// <summary>
		/// Each build replaces this with the broadcasting types that actually appear in the data.
		/// </summary>
		private BroadcastingType[] m_selectableBroadcastingType = 
			new BroadcastingType[] { BroadcastingType.TR , BroadcastingType.BS , BroadcastingType.CS , BroadcastingType.ADTV } ;

		#region コンストラクタ&デストラクタ

		/// <summary>
		/// Subscribes six dispatcher handlers. OnDispose removes each one by passing a new delegate
		/// for the same method, which delegate equality treats as the same handler.
		/// </summary>
		public CompetitiveProgramListViewModel()
		{
			EventDispatcher.AribError += new EventDispatcherHandler( AppAribErrorEventHandlingMethod ) ;
			EventDispatcher.ChannelSelectComplete += new EventDispatcherHandler( AppEventHandlingMethod ) ;
			EventDispatcher.StartRecord += new EventDispatcherHandler( AppStartRecordEventHandlingMethod ) ;
			EventDispatcher.StopRecord += new EventDispatcherHandler( AppStopRecordEventHandlingMethod ) ;
			EventDispatcher.RecordEventRelay += new EventDispatcherHandler( AppRecordEventRelayEventHandlingMethod ) ;
			EventDispatcher.FavoriteChannelUpdated += new EventDispatcherHandler( EventDispatcher_FavoriteChannelUpdated ) ;
		}
		#endregion

		#region プロパティ

		//裏番組表内のタブの初期状態
		public ProgramListType ProgramListType
		{
			get
			{
				return m_programListType ;
			}

			set
			{
				if ( m_programListType != value )
				{
					m_programListType = value ;

					OnPropertyChanged( "ProgramListType" ) ;
				}
			}
		}

		/// <summary>
		/// Change is detected by array reference, so every build raises PropertyChanged because it
		/// always assigns a new array, even when the contents are the same.
		/// </summary>
		public BroadcastingType[] SelectableBroadcastingType
		{
			get
			{
				return m_selectableBroadcastingType ;
			}

			set
			{
				if ( m_selectableBroadcastingType != value )
				{
					m_selectableBroadcastingType = value ;

					OnPropertyChanged( "SelectableBroadcastingType" ) ;
				}
			}
		}

		//裏番組データ
		public ObservableCompetitiveProgramDataCollection CompetitiveProgramDatas
		{
			get
			{
				return m_competitiveProgramDatas ;
			}
			
			// The setter is private. Only CreateCompetitiveProgramDatas publishes a new collection
			// through it, and the reference comparison raises one notification per rebuild.
			private set
			{
				if ( m_competitiveProgramDatas != value )
				{
					m_competitiveProgramDatas = value;

					OnPropertyChanged( "CompetitiveProgramDatas" ) ;
				}
			}
		}

		/// <summary>
		/// Reports true until the SDK is initialized, then asks LayerManager, with the check and
		/// the call done under the same s_syncModel lock.
		/// </summary>
		public bool IsSupportBS
		{
			get
			{
				lock ( MainWindowViewModel.s_syncModel )
				{
					if ( LayerManager.GetInstance().IsSdkInitialized )
					{
						return LayerManager.GetInstance().IsSupportBS() ;
					}

					return true ;
				}
			}
		}

		/// <summary>
		/// Follows the same rule as IsSupportBS: true before the SDK is initialized, then the
		/// LayerManager answer.
		/// </summary>
		public bool IsSupportADTV
		{
			get
			{
				lock ( MainWindowViewModel.s_syncModel )
				{
					if ( LayerManager.GetInstance().IsSdkInitialized )
					{
						return LayerManager.GetInstance().IsSupportADTV() ;
					}

					return true ;
				}
			}
		}
		#endregion

		#region パブリック メソッド

		/// <summary>
		/// A due time of 0 runs the first callback at once on a thread-pool thread. The infinite
		/// period means each callback must schedule the next one through ChangeTimer. This method
		/// always returns 0.
		/// </summary>
		public int Activate()
		{
			m_timer = new Timer( TimerCallBack , null , 0 , Timeout.Infinite ) ;
			
			return 0 ;
		}

		/// <summary>
		/// Registers only for the "TabViewModel" property. ReceiveWeakEvent routes these
		/// notifications to MainWindowViewModelPropertyChanged, which refreshes the row flags.
		/// </summary>
		public void SetMainWindowViewModel( MainWindowViewModel mainWinViewModel )
		{
			System.ComponentModel.PropertyChangedEventManager.AddListener( mainWinViewModel,
			                                                               this,
			                                                               "TabViewModel" ) ;
		
			m_mainWinViewModel = mainWinViewModel ;
		}

		public CompetitiveProgramData GetPreviewingProgramData()
		{
			// The property is read once into a local, so the lock and the search work on the same
			// collection even if a rebuild publishes a new one in between.
			ObservableCompetitiveProgramDataCollection prgDatas = CompetitiveProgramDatas ;
			if ( prgDatas == null )
			{
				return null ;
			}
			
			lock ( ( ( System.Collections.ICollection ) prgDatas ).SyncRoot )
			{
				// The first row marked previewing is returned when more than one is marked.
				return prgDatas.FirstOrDefault( arg => arg.Previewing ) ;
			}
		}

		/// <summary>
		/// Returns the previewed row itself when it is a head row. Otherwise it returns the row
		/// whose ServiceId equals the previewed row's HeadSerrviceID and whose broadcasting type is
		/// the same, or null when there is none.
		/// </summary>
		public CompetitiveProgramData GetPreviewingHeadProgramData()
		{
			CompetitiveProgramData previewingData = GetPreviewingProgramData() ;
			if ( previewingData == null )
			{
				return null ;
			}
			
			if ( previewingData.IsHead )
			{
				return previewingData ;
			}
			
			ObservableCompetitiveProgramDataCollection prgDatas = CompetitiveProgramDatas ;
			if ( prgDatas == null )
			{
				return null ;
			}
			
			UInt16 serviceId = previewingData.HeadSerrviceID ;
			BroadcastingType broadcastType = previewingData.BroadCastingType ;
			lock ( ( ( System.Collections.ICollection ) prgDatas ).SyncRoot )
			{
				// SingleOrDefault returns null when no row matches and throws
				// InvalidOperationException when two or more rows match.
				return prgDatas.SingleOrDefault( arg => 
				                                arg.ServiceId == serviceId && 
				                                arg.BroadCastingType == broadcastType ) ;
			}
		}

		/// <summary>
		/// Runs its checks in order: a null row throws, a missing main view model throws, and no
		/// active tab logs and returns. A tab playing a file shows a message, a tab that refuses
		/// selection returns with no message, and otherwise the row's ChannelServiceId is tuned
		/// directly.
		/// </summary>
		public void SelectCompetitiveChannel( CompetitiveProgramData prgData )
		{
			if ( prgData == null )
			{
				throw new ArgumentNullException( nameof( prgData ) ) ;
			}

			MainWindowViewModel mainWinViewModel = m_mainWinViewModel ;
			if ( mainWinViewModel == null )
			{
				throw new InvalidOperationException( "MainWindowViewModelが設定されていません．" ) ;
			}

			// The D4 format pads the digital number to four digits, so channel 21 is logged as
			// 0021.
			AppTrace.Info( $"裏番組({Enum.GetName( typeof( BroadcastingType ) , prgData.BroadCastingType)} " +
			               $"{prgData.DigitalNumber:D4})を選局" , LOG_CATEGORY ) ;
			
			TabViewModel tabVM = mainWinViewModel.TabViewModel ;
			if ( tabVM == null )
			{
				AppTrace.Info( "裏番組選局：アクティブなTabViewModelが無い" , LOG_CATEGORY );
				return ;
			}
			
			if ( tabVM.TabViewModelState == TabViewModel.State.FilePlayState )
			{
				// The message depends on whether the row's broadcasting type matches the type the
				// tab currently has selected.
				ShowMessage( ( tabVM.SelectedBroadCastingType == prgData.BroadCastingType ) ?
				             MessageID.MSG01_87 : MessageID.MSG01_86 ) ;
				return ;
			}
			
			// When CanSelectChannel fails, this method returns without any dialog of its own.
			int iResult = tabVM.CanSelectChannel() ;
			if ( !PixResult.IsSuccess( iResult ) )
			{
				return ;
			}
			
			iResult = tabVM.SelectDirectChannel( prgData.ChannelServiceId ,
			                                     HowToSkipChannelAtServiceSuspend.NotSkipChannel ,
			                                     doSendAppEvent : true ,
			                                     doKeepCurrentlyContentValid : false ) ;
			if ( !PixResult.IsSuccess( iResult ) )
			{
				AppTrace.Error( "裏番組の選局に失敗！ result = " + iResult , LOG_CATEGORY ) ;
				
				// Only results 32 and 81 produce a dialog, shown for five seconds. Every other
				// failure is only logged. For 32 the message is chosen by the same
				// broadcasting-type match as in file playback.
				switch ( iResult )
				{
					case 32 :
						ShowMessage( ( tabVM.SelectedBroadCastingType == prgData.BroadCastingType ) ? 
						             MessageID.MSG03_07 : MessageID.MSG02_39 ) ;
						break ;

					case 81 :
						ShowMessage( MessageID.MSG03_42 ) ;
						break ;
				}
			}
		}


		/// <summary>
		/// Maps each of the four broadcast tabs to its broadcasting type. Favorite, None and any
		/// other value become Other.
		/// </summary>
		public static BroadcastingType ConvertProgramListType( ProgramListType prgListType )
		{
			switch ( prgListType )
			{
				case ProgramListType.TR :
					return BroadcastingType.TR ;

				case ProgramListType.BS :
					return BroadcastingType.BS ;

				case ProgramListType.CS :
					return BroadcastingType.CS ;

				case ProgramListType.ADTV :
					return BroadcastingType.ADTV ;

				default :
					return BroadcastingType.Other ;
			}
		}
		#endregion

		/// <summary>
		/// リソースを解放します．
		/// </summary>
		/// <param name="disposing">明示的に解放しているかどうか</param>
		protected override void OnDispose( bool disposing )
		{
			// The current tab is saved for the next instance, and the timer is disposed, only on
			// an explicit dispose. The event handlers are removed in both cases.
			if ( disposing )
			{
				s_defaultProgramListType = ProgramListType ;
				
				// m_timer is cleared before Dispose, so a ChangeTimer running at the same moment
				// either sees null or catches ObjectDisposedException.
				Timer timer = m_timer ;
				m_timer = null ;
				if ( timer != null )
				{
					timer.Dispose() ;
				}
			}
			
			EventDispatcher.AribError -= new EventDispatcherHandler( AppAribErrorEventHandlingMethod ) ;
			EventDispatcher.ChannelSelectComplete -= new EventDispatcherHandler( AppEventHandlingMethod ) ;
			EventDispatcher.StartRecord -= new EventDispatcherHandler( AppStartRecordEventHandlingMethod ) ;
			EventDispatcher.StopRecord -= new EventDispatcherHandler( AppStopRecordEventHandlingMethod ) ;
			EventDispatcher.RecordEventRelay -= new EventDispatcherHandler( AppRecordEventRelayEventHandlingMethod ) ;
			EventDispatcher.FavoriteChannelUpdated -= new EventDispatcherHandler( EventDispatcher_FavoriteChannelUpdated ) ;
			
			base.OnDispose( disposing ) ;
		}
		
		#region プライベート メソッド

		/// <summary>
		/// Runs on a thread-pool thread. It builds the list on the first fire and refreshes ended
		/// rows on later fires, then sets the next fire for the earliest end time among rows that
		/// matter.
		/// </summary>
		private void TimerCallBack( object state )
		{
			AppTrace.Info( "裏番組表タイマー発火！" , LOG_CATEGORY ) ;
			
			if ( CompetitiveProgramDatas == null )
			{
				CreateCompetitiveProgramDatas() ;
			}
			else
			{
				RenewCompetitiveProgramDatas() ;
			}
			
			//Timer(スケジュール)の再設定
			ObservableCompetitiveProgramDataCollection prgDatas = CompetitiveProgramDatas ;
			DateTime nextInterval = DateTime.MaxValue ;
			if ( prgDatas != null && 0 < prgDatas.Count )
			{
				try
				{
					// Only rows that are not empty, or that are being previewed, recorded or
					// delivered, take part. If no row qualifies, Min on the empty DateTime
					// sequence throws InvalidOperationException, and the catch below turns that
					// into the 2 s retry.
					nextInterval = prgDatas.Where( comp => !comp.IsEmpty || 
					                               comp.Previewing || 
					                               comp.Recording || 
					                               comp.Delivering )
						.Select( comp => comp.EndTime ).Min() ;
				}
				// 変化点取得中に番組表の更新が行われて例外が発生する可能性を考慮...
				catch ( System.Exception ex )
				{
					AppTrace.Error( "[EXCEPTION] TimerCallBack, " + ex.ToString() , LOG_CATEGORY ) ;
					nextInterval = DateTime.Now ;
				}
			}
			else
			{
				nextInterval = DateTime.Now ;
			}
			// 最短で 2[s] 後に更新を試みる
			int timespan = Math.Max( ( int ) ( nextInterval - DateTime.Now ).TotalMilliseconds , 2000 ) ;
			
			ChangeTimer( timespan ) ;
			
			AppTrace.Info( $"{timespan:#,0}[ms] 後に裏番組表を更新" , LOG_CATEGORY ) ;
		}

		/// <summary>
		/// 裏番組表の更新を dueTime [ms] 後に設定します．破棄後は何もしません．
		/// </summary>
		private void ChangeTimer( int dueTime )
		{
			// Change is called on the local that passed the null check.
			Timer timer = m_timer ;
			if ( timer != null )
			{
				try
				{
					// The infinite period keeps the timer one-shot, so it fires once at dueTime
					// until it is re-armed.
					timer.Change( dueTime , Timeout.Infinite );
				}
				catch ( ObjectDisposedException )
				{
					// Dispose ran after the null check.
				}
			}
		}

		/// <summary>
		/// Never returns null. An empty list comes back when the SDK is not initialized, when
		/// GetServiceList fails, or when it gives back null. The SDK call is made under
		/// s_syncModel.
		/// </summary>
		private List<ChannelInfo> GetChannelInfos()
		{
			LayerManager iLayer = LayerManager.GetInstance() ;
			
			lock ( MainWindowViewModel.s_syncModel )
			{
				if ( !LayerManager.GetInstance().IsSdkInitialized )
				{
					AppTrace.Debug( "EnumerateCompetitiveProgramData : SDK isn't initialized" , LOG_CATEGORY ) ;
					return new List<ChannelInfo>() ;
				}

				if ( !PixResult.IsSuccess( iLayer.IProgram.GetServiceList( out List<ChannelInfo> chanInfos ) ) )
				{
					return new List<ChannelInfo>() ;
				}

				return chanInfos ?? new List<ChannelInfo>() ;
			}
		}

		/// <summary>
		/// Follows the same empty-list rules as GetChannelInfos, asking the SDK for competing
		/// programs at the given time.
		/// </summary>
		private List<ProgramInfo> GetProgramInfos( DateTime dateTime )
		{
			LayerManager iLayer = LayerManager.GetInstance() ;
			
			lock ( MainWindowViewModel.s_syncModel )
			{
				if ( !LayerManager.GetInstance().IsSdkInitialized )
				{
					AppTrace.Debug( "EnumerateCompetitiveProgramData : SDK isn't initialized" , LOG_CATEGORY ) ;
					return new List<ProgramInfo>() ;
				}

				if ( !PixResult.IsSuccess( iLayer.IProgram.GetCompetingProgramList(
					           false , 
					           dateTime ,
					           out List<ProgramInfo> prgInfos )) )
				{
					return new List<ProgramInfo>() ;
				}

				return prgInfos ?? new List<ProgramInfo>() ;
			}
		}

		/// <summary>
		/// Performs a left outer join. Channels with a service type IsContainableService rejects
		/// are dropped. The rest are matched to programs on the (ServiceId, BroadcastTypes) pair;
		/// anonymous types compare by value. A channel with no program gives one row with a null
		/// program, and a channel with two matching programs gives two rows. The argument checks
		/// run at once, but the join is lazy and runs when the caller enumerates it.
		/// </summary>
		private IEnumerable<CompetitiveProgramData> GenerateCompetitiveProgramDatas( IEnumerable<ChannelInfo> chanInfos ,
		                                                                              IEnumerable<ProgramInfo> prgInfos )
		{
			if ( chanInfos == null )
			{
				throw new ArgumentNullException( nameof( chanInfos ) ) ;
			}

			if ( prgInfos == null )
			{
				throw new ArgumentNullException( nameof( prgInfos ) ) ;
			}

			return chanInfos.Where( chanInfo => IsContainableService( chanInfo.ServiceType ) )
				.GroupJoin( prgInfos ,
				            chanInfo => new { chanInfo.ServiceId , chanInfo.BroadcastTypes } ,
				            prgInfo => new { prgInfo.ServiceId , prgInfo.BroadcastTypes } ,
				            ( chanInfo , joinedInfos ) => new { chanInfo , joinedInfos } )
				.SelectMany( a => a.joinedInfos.DefaultIfEmpty() ,
				             ( a , joinedInfo ) => new CompetitiveProgramData( a.chanInfo , joinedInfo ) ) ;
		}

		/// <summary>
		/// Builds a new collection that no one else can see yet, sets its flags, publishes it, and
		/// then picks the tab to show. It also runs on every favorite update, so the rebuild then
		/// recomputes all flags.
		/// </summary>
		private void CreateCompetitiveProgramDatas()
		{
			IEnumerable<ChannelInfo> chanInfos = GetChannelInfos() ;
			// Both a build and a refresh query programs at 10 s ahead of now.
			IEnumerable<ProgramInfo> prgInfos = GetProgramInfos( DateTime.Now.AddSeconds( 10 ) ) ;
			IEnumerable<CompetitiveProgramData> allData = GenerateCompetitiveProgramDatas( chanInfos ,
			                                                                                prgInfos ) ;

			var collection = new ObservableCompetitiveProgramDataCollection() ;
			// Collects the broadcasting types that occur, in order of first appearance, to limit
			// which tabs can be selected.
			var broadcastingTypeHash = new HashSet<BroadcastingType>() ;
			
			// 元のコレクションを操作していないし、マルチスレッド化されたところで競合しないので同期なしとしておく
			foreach ( CompetitiveProgramData prgData in allData )
			{
				collection.Add( prgData ) ;
				broadcastingTypeHash.Add( prgData.BroadCastingType ) ;
			}

			SelectableBroadcastingType = broadcastingTypeHash.ToArray() ;

			// プログラムの状態を更新
			UpdateProgramDataState( collection ) ;
			
			// お気に入り状態の更新
			int favoriteChanCount = UpdateFavoriteInfo( collection ) ;

			// ブランチ番号有効状態の更新
			UpdateBranchInfo( collection , chanInfos ) ;

			// 裏番組表を更新
			CompetitiveProgramDatas = collection ;

			// The Favorite tab is chosen only when at least one favorite channel is in the list
			// and the saved default is Favorite. For example, a default of Favorite with no
			// favorite rows falls through to the main window's last broadcasting type.
			if ( 0 < favoriteChanCount )
			{
				if ( s_defaultProgramListType == ProgramListType.Favorite )
				{
					ProgramListType = ProgramListType.Favorite ;
					return ;
				}
			}

			// 規定以外の値
			//（裏番組表を見るために初回起動時に使われるだけで、何も気にせず本体のTABの選択状態を参照する）
			MainWindowViewModel mainWinViewModel = m_mainWinViewModel ;
			// This throws only after the new collection has already been published above.
			if ( mainWinViewModel == null )
			{
				throw new InvalidOperationException( "MainWindowViewModelが設定されていません．" ) ;
			}
			
			TabViewModel tabVM = mainWinViewModel.TabViewModel ;
			// With no active tab, ProgramListType keeps its value, which on the first build is
			// None.
			if ( tabVM != null )
			{
				// BS, CS and ADTV map to their own tabs. Any other last broadcasting type opens
				// the TR tab.
				switch ( mainWinViewModel.GetLastBroadcastType() )
				{
					case BroadcastTypes.BS :
						ProgramListType = ProgramListType.BS ;
						break ;

					case BroadcastTypes.CS :
						ProgramListType = ProgramListType.CS ;
						break ;

					case BroadcastTypes.ADTV :
						ProgramListType = ProgramListType.ADTV ;
						break ;

					default :
						ProgramListType = ProgramListType.TR ;
						break ;
				}
			}
		}

		private void UpdateCompetitiveProgramDatas()
		{
			ObservableCompetitiveProgramDataCollection prgDatas = CompetitiveProgramDatas ;
			if ( prgDatas != null )
			{
				// プログラムの状態を更新
				UpdateProgramDataState( prgDatas ) ;
			}
		}

		/// <summary>
		/// Rebuilds the joined rows and replaces only those whose channel is already listed and
		/// whose old program ends at or before now plus 10 s. Channels new to the data are not
		/// added, and listed channels missing from the data stay as they are.
		/// </summary>
		private void RenewCompetitiveProgramDatas()
		{
			IEnumerable<ChannelInfo> chanInfos = GetChannelInfos() ;
			
			ObservableCompetitiveProgramDataCollection prgDatas = CompetitiveProgramDatas ;
			if ( prgDatas == null )
			{
				throw new InvalidOperationException( "更新する裏番組リストが存在しません．" ) ;
			}
			
			DateTime upperLimit = DateTime.Now.AddSeconds( 10 ) ;
			IEnumerable<CompetitiveProgramData> allData = GenerateCompetitiveProgramDatas( chanInfos ,
			                                                                                GetProgramInfos( upperLimit ) ) ;
			
			// Keyed by the old row's index, so the UI thread can replace each row in place.
			Dictionary<int , CompetitiveProgramData> replaceChans = new Dictionary<int, CompetitiveProgramData>() ;
			
			// 現在の裏番組リストに存在する番組で、終了時間を過ぎているものは更新する
			lock ( ( ( System.Collections.ICollection ) prgDatas ).SyncRoot )
			{
				foreach ( CompetitiveProgramData newData in allData )
				{
					UInt32 channelId = newData.ChannelServiceId ;
					
					if ( prgDatas.Contains( channelId ) )
					{
						CompetitiveProgramData oldData = prgDatas[channelId] ;
						
						// For example, at 12:00:00 the limit is 12:00:10. A row ending at 12:00:05
						// is replaced, and a row ending at 12:00:30 is kept.
						if ( oldData.EndTime <= upperLimit )
						{
							replaceChans.Add( prgDatas.IndexOf( oldData ) , newData ) ;
						}
					}
				}
			}

			if ( 0 < replaceChans.Count )
			{
				// Invoke runs the replacement on the UI thread and waits for it to finish, so the
				// collection-change notifications are raised there while the timer thread blocks.
				System.Windows.Application.Current.Dispatcher.Invoke(
					new Action<Collection<CompetitiveProgramData> , IEnumerable<KeyValuePair<int , CompetitiveProgramData>>>(
						( arg1 , arg2 ) =>
						{
							lock ( ( ( System.Collections.ICollection ) arg1 ).SyncRoot )
							{
								foreach ( var pair in arg2 )
								{
									CompetitiveProgramData oldData = arg1[pair.Key] ;
									CompetitiveProgramData newData = pair.Value ;
									
									// The new row takes over the old row's flags so that icons
									// stay the same until the next flag update. IsFavorite is
									// carried over because a refresh does not recompute favorites.
									newData.IsFavorite = oldData.IsFavorite ;
									newData.Previewing = oldData.Previewing ;
									newData.Recording = oldData.Recording ;
									newData.Delivering = oldData.Delivering ;
									
									// Setting the index replaces the item at that position rather
									// than removing it and inserting it again.
									arg1[pair.Key] = pair.Value ;
								}
							}
						} ) ,
					prgDatas ,
					replaceChans ) ;
			}
			
			// ブランチ情報の更新
			UpdateBranchInfo( prgDatas , chanInfos ) ;
		}

		/// <summary>
		/// Clears every row's flags and then sets them again from the tabs, both under the
		/// collection lock, so no row keeps a flag from a tab that has changed. If a flagged row is
		/// empty, the list is refreshed again in 2 s.
		/// </summary>
		private void UpdateProgramDataState( ObservableKeyedCollection<UInt32 , CompetitiveProgramData> prgDatas )
		{
			if ( prgDatas == null )
			{
				throw new ArgumentNullException( nameof( prgDatas ) ) ;
			}

			MainWindowViewModel mainWinViewModel = m_mainWinViewModel ;
			if ( mainWinViewModel == null )
			{
				throw new InvalidOperationException( "MainWindowViewModelが設定されていません．" ) ;
			}
			
			var tabVMs = mainWinViewModel.TabViewModels ;
			if ( tabVMs == null )
			{
				return ;
			}

			// The query is lazy. Tab states are read when the foreach below enumerates it inside
			// the lock, and only tabs that are previewing, recording or delivering are kept.
			var previewAndRecordingInfo =
				from tab in tabVMs
				let state = tab.TabViewModelState
				let isPreviewing = IsPreviewing( state )
				let isRecording = IsRecording( state )
				let isDelivering = tab.IsDMSRecording
				where isPreviewing || isRecording || isDelivering
				select new
				{
					tabid = tab.TabId ,
					channelServiceId = tab.ContentMetadataOSD.ChannelServiceId ,
					isPreviewing ,
					isRecording = ! isDelivering && isRecording ,
					isDelivering
				} ;

			bool hasEmptyProgram = false ;
			lock ( ( ( System.Collections.ICollection )prgDatas).SyncRoot )
			{
				foreach ( CompetitiveProgramData prgData in prgDatas )
				{
					prgData.Previewing = false ;
					prgData.Recording = false ;
					prgData.Delivering = false ;
				}
				
				foreach ( var data in previewAndRecordingInfo )
				{
					AppTrace.Debug( $"UpdateProgramDataState: tabId={data.tabid}, " +
					                $"Channel={data.channelServiceId}, " +
					                $"Preview={data.isPreviewing}, " +
					                $"Record={data.isRecording}, " +
					                $"Delivering={data.isDelivering}" , LOG_CATEGORY ) ;
					
					UInt32 channelSid = data.channelServiceId ;
					if ( prgDatas.Contains( channelSid ) )
					{
						CompetitiveProgramData prgData = prgDatas[channelSid] ;
						// The flags are ORed, so two tabs on the same channel combine. For
						// example, one tab previewing and one background-recording gives both
						// Previewing and Recording.
						prgData.Previewing |= data.isPreviewing ;
						prgData.Recording |= ( ! data.isDelivering && data.isRecording ) ;
						prgData.Delivering |= data.isDelivering ;

						hasEmptyProgram |= prgData.IsEmpty ;
					}
				}
			}

			if ( hasEmptyProgram )
			{
				ChangeTimer( 2000 ) ;

				AppTrace.Info( "視聴中の番組情報を取得する為に 2[s] 後に裏番組表を更新" , LOG_CATEGORY ) ;
			}
		}

		/// <summary>
		/// Marks each listed favorite channel, clears IsFavorite on every other row, and returns
		/// how many favorite rows it found. For example, three favorites of which two are in the
		/// list returns 2. A missing favorite list counts as empty.
		/// </summary>
		private int UpdateFavoriteInfo( ObservableKeyedCollection<UInt32 , CompetitiveProgramData> prgDatas )
		{
			if ( prgDatas == null )
			{
				throw new ArgumentNullException( nameof( prgDatas ) ) ;
			}
			
			List<ChannelInfo> favoriteChanInfos = LayerManager.GetInstance().IAppSetting.FavoriteChannelList ??
			                                      new List<ChannelInfo>() ;
			var favoriteProgramDatas = new List<CompetitiveProgramData>( favoriteChanInfos.Count ) ;
			
			lock ( ( ( System.Collections.ICollection ) prgDatas ).SyncRoot )
			{
				foreach ( ChannelInfo chanInfo in favoriteChanInfos )
				{
					if ( prgDatas.Contains( chanInfo.ChannelServiceId ) )
					{
						CompetitiveProgramData favoriteProgramData = prgDatas[chanInfo.ChannelServiceId] ;
						favoriteProgramData.IsFavorite = true ;
						favoriteProgramDatas.Add( favoriteProgramData ) ;
					}
				}
				
				// The rows left after Except, meaning every row not just marked, lose IsFavorite.
				// The lock stays held so the two passes see the same rows.
				IEnumerable<CompetitiveProgramData> unfavoritePgrDatas = prgDatas.Except( favoriteProgramDatas ) ;
				foreach ( CompetitiveProgramData prgData in unfavoritePgrDatas )
				{
					prgData.IsFavorite = false ;
				}
			}
			
			return favoriteProgramDatas.Count ;
		}

		/// <summary>
		/// Flattens the groups of branch-number channels and sets BranchNumberEnabled on each
		/// listed match. This method only ever sets the flag to true.
		/// </summary>
		private void UpdateBranchInfo( ObservableKeyedCollection<UInt32 , CompetitiveProgramData> prgDatas ,
		                               IEnumerable<ChannelInfo> chanInfos )
		{
			if ( prgDatas == null )
			{
				throw new ArgumentNullException( nameof( prgDatas ) ) ;
			}

			IEnumerable<UInt32> replaceChans =
				ProgramListUtility.FindBranchNumberChannelInfos( chanInfos )
					.SelectMany( branchInfos => branchInfos ,
					             ( branchInfos , branchInfo ) => branchInfo.ChannelServiceId ) ;
			
			lock ( ( ( System.Collections.ICollection ) prgDatas ).SyncRoot )
			{
				foreach ( UInt32 replaceChan in replaceChans )
				{
					if ( prgDatas.Contains( replaceChan ) )
					{
						prgDatas[replaceChan].BranchNumberEnabled = true ;
					}
				}
			}
		}

		/// <summary>
		/// The live-record states count as both previewing and recording. PreviewStopState still
		/// counts as previewing.
		/// </summary>
		private bool IsPreviewing( TabViewModel.State state )
		{
			switch ( state )
			{
				case TabViewModel.State.PreviewStopState :
				case TabViewModel.State.PreviewState :
				case TabViewModel.State.LiveRecordState :
				case TabViewModel.State.LiveReserveRecordState :
				case TabViewModel.State.PrepareLiveReserveRecordState :
					return true ;

				default :
					return false ;
			}
		}

		/// <summary>
		/// BackgroundRecordState counts as recording but not as previewing.
		/// </summary>
		private bool IsRecording( TabViewModel.State state )
		{
			switch ( state )
			{
				case TabViewModel.State.LiveRecordState :
				case TabViewModel.State.LiveReserveRecordState :
				case TabViewModel.State.BackgroundRecordState :
					return true ;

				default :
					return false ;
			}
		}

		/// <summary>
		/// Only these six service types get rows. Channels of any other type are left out of the
		/// join.
		/// </summary>
		private bool IsContainableService( ServiceType type )
		{
			switch ( type )
			{
				case ServiceType.TempTV :
				case ServiceType.Radio :
				case ServiceType.Data :
				case ServiceType.None :
				case ServiceType.Engineering :
				case ServiceType.TV :
					return true ;

				default :
					return false ;
			}
		}

		/// <summary>
		/// Shows a Close-type dialog that closes itself after 5 s and does not wait for it. If
		/// CreateDialog returns null, nothing is shown.
		/// </summary>
		private void ShowMessage( MessageID messageId )
		{
			MainWindowViewModel mainWinViewModel = m_mainWinViewModel ;
			if ( mainWinViewModel == null )
			{
				throw new InvalidOperationException( "MainWindowViewModelが設定されていません．" ) ;
			}
			
			DialogViewModel dialogVM = mainWinViewModel.CreateDialog( messageId , DialogType.Close , null ) ;
			if ( dialogVM != null ) {
				dialogVM.SetTimer( new TimeSpan( 0 , 0 , 5 ) ) ;
				dialogVM.ShowMessageAsync( null ) ;
			}
		}

		/// <summary>
		/// Finds the first tab with the given device id and returns its channel from
		/// GetChannelInfo, falling back to the OSD metadata. It returns null when there are no
		/// tabs, no matching tab, or no content metadata.
		/// </summary>
		private ChannelInfo FindChannelInfo( uint deviceId )
		{
			MainWindowViewModel mainWinViewModel = m_mainWinViewModel ;
			if ( mainWinViewModel == null )
			{
				throw new InvalidOperationException( "MainWindowViewModelが設定されていません．" ) ;
			}
			
			IEnumerable<TabViewModel> tabVMs = mainWinViewModel.TabViewModels ;
			if ( tabVMs == null )
			{
				return null ;
			}
			
			TabViewModel tabVM = tabVMs.FirstOrDefault( arg => arg.ViewRecPlayViewModelDeviceId == deviceId ) ;
			if ( tabVM == null )
			{
				AppTrace.Info( $"デバイスID = {deviceId} のタブが見付かりません．" , LOG_CATEGORY ) ;
				return null ;
			}
			
			if ( PixResult.IsSuccess( tabVM.GetChannelInfo( out ChannelInfo chanInfo ) ) )
			{
				return chanInfo ;
			}
			
			return tabVM.ContentMetadata != null ? tabVM.ContentMetadataOSD.ChannelInfo : null ;
		}
		
		/// <summary>
		/// Follows a recorded content to its channel: record detail, then the program's
		/// broadcasting type and service id, then the channel info. Every failed step logs its
		/// cause and returns null.
		/// </summary>
		private ChannelInfo FindChannelInfoByContentId( uint contentId )
		{
			AppTrace.Debug( $"FindChannelInfoByContentId: contentId={contentId}" , LOG_CATEGORY ) ;
			
			lock ( MainWindowViewModel.s_syncModel )
			{
				if ( !LayerManager.GetInstance().IsSdkInitialized )
				{
					AppTrace.Info( "SDK not initialized." , LOG_CATEGORY ) ;
					return null ;
				}
				
				IContent iContent = LayerManager.GetInstance().IContent ;
				IProgram iProgram = LayerManager.GetInstance().IProgram ;
				if ( iContent == null || iProgram == null )
				{
					if ( iContent == null )
					{
						AppTrace.Error( "contentCtrl is null." , LOG_CATEGORY ) ;
					}
					if ( iProgram == null )
					{
						AppTrace.Error( "programCtrl is null." , LOG_CATEGORY ) ;
					}
					return null ;
				}
				
				// コンテンツ情報取得
				int sdkResult = 0 ;
				sdkResult = iContent.GetRecordDetailInfo( contentId , out RecordInfo recordInfo ) ;
				if ( !PixResult.IsSuccess( sdkResult ) )
				{
					AppTrace.Error( $"IContent.GetRecordDetailInfo() failed: {sdkResult}" , LOG_CATEGORY ) ;
					return null ;
				}
				if ( recordInfo == null || recordInfo.ProgramInfo == null )
				{
					if ( recordInfo == null )
					{
						AppTrace.Error( "recordInfo is null" , LOG_CATEGORY ) ;
					}
					else
					{
						AppTrace.Error( "recordInfo.ProgramInfo is null" , LOG_CATEGORY ) ;
					}
					return null ;
				}
				
				// チャンネル情報取得
				sdkResult = iProgram.GetChannelInfo( recordInfo.ProgramInfo.BroadcastTypes ,
				                                     recordInfo.ProgramInfo.ServiceId ,
				                                     out ChannelInfo chanInfo ) ;
				if ( !PixResult.IsSuccess( sdkResult ) )
				{
					AppTrace.Error( $"IProgram.GetChannelInfo() failed: {sdkResult}" , LOG_CATEGORY ) ;
					return null ;
				}
				
				return chanInfo ;
			}
		}

		/// <summary>
		/// Returns the listed row for the recorded content's channel, or null when the channel
		/// cannot be resolved or has no row.
		/// </summary>
		private CompetitiveProgramData FindProgramDataByContentId( uint contentId )
		{
			AppTrace.Debug( $"FindProgramDataByContentId: contentId={contentId}" , LOG_CATEGORY ) ;

			ChannelInfo chanInfo = FindChannelInfoByContentId( contentId ) ;
			if ( chanInfo == null )
			{
				AppTrace.Error( "FindChannelInfoByContentId() failed." , LOG_CATEGORY ) ;
				return null ;
			}
			
			ObservableCompetitiveProgramDataCollection prgDatas = CompetitiveProgramDatas ;
			CompetitiveProgramData prgData = null ;
			if ( prgDatas != null )
			{
				lock ( ( ( System.Collections.ICollection )prgDatas).SyncRoot )
				{
					if ( prgDatas.Contains( chanInfo.ChannelServiceId ) )
					{
						prgData = prgDatas[chanInfo.ChannelServiceId] ;
					} 
				}
			}
			
			if ( prgData == null )
			{
				AppTrace.Error( "ProgramData not found." , LOG_CATEGORY ) ;
				return null ;
			}

			return prgData ;
		}

		/// <summary>
		/// Returns false when there are no tabs or no tab has the device id.
		/// </summary>
		private bool IsDMSRecording( uint deviceId )
		{
			MainWindowViewModel mainWinViewModel = m_mainWinViewModel ;
			if ( mainWinViewModel == null )
			{
				throw new InvalidOperationException( "MainWindowViewModelが設定されていません．" ) ;
			}
			
			IEnumerable<TabViewModel> tabVMs = mainWinViewModel.TabViewModels ;
			if ( tabVMs == null )
			{
				return false ;
			}
			
			TabViewModel tabVM = tabVMs.FirstOrDefault( arg => arg.ViewRecPlayViewModelDeviceId == deviceId ) ;
			if ( tabVM == null )
			{
				AppTrace.Info( $"デバイスID = {deviceId} のタブが見付かりません．" , LOG_CATEGORY ) ;
				return false ;
			}
			
			return tabVM.IsDMSRecording ;
		}
		#endregion
		
		#region イベントハンドラ

		/// <summary>
		/// Shared by channel-select-complete, the chosen ARIB errors, and the stop-record fallback.
		/// It recomputes every row's flags from the current tabs.
		/// </summary>
		private void AppEventHandlingMethod( object sender , ReadOnlyCollection<object> e )
		{
			ObservableCompetitiveProgramDataCollection prgDatas = CompetitiveProgramDatas ;
			if ( prgDatas != null )
			{
				// プログラムの状態を更新
				UpdateProgramDataState( prgDatas ) ;
			}
		}

		/// <summary>
		/// e[0] is unboxed as the device id. Only one flag is set, Delivering for a DMS recording
		/// and Recording otherwise, and an empty row triggers a refresh 2 s later.
		/// </summary>
		private void AppStartRecordEventHandlingMethod( object sender , ReadOnlyCollection<object> e )
		{
			ChannelInfo chanInfo = FindChannelInfo( ( uint ) e[0] ) ;
			if ( chanInfo == null )
			{
				AppTrace.Warn( "録画を開始するデバイスのチャンネル情報が取得できない" , LOG_CATEGORY ) ;
				return ;
			}
			
			ObservableCompetitiveProgramDataCollection prgDatas = CompetitiveProgramDatas ;
			if ( prgDatas == null )
			{
				return ;
			}

			CompetitiveProgramData prgData = null ;
			lock ( ( ( System.Collections.ICollection ) prgDatas ).SyncRoot )
			{
				UInt32 serviceId = chanInfo.ChannelServiceId ;
				if ( prgDatas.Contains( serviceId ) )
				{
					prgData = prgDatas[serviceId] ;
				}
			}

			if ( prgData != null )
			{
				if ( IsDMSRecording( ( uint ) e[0] ) )
				{
					prgData.Delivering = true ;
				}
				else
				{
					prgData.Recording = true ;
				}
				
				// 番組掲載状態取得
				if ( prgData.IsEmpty )
				{
					ChangeTimer( 2000 ) ;

					AppTrace.Info( "視聴中の番組情報を取得する為に 2[s] 後に裏番組表を更新" , LOG_CATEGORY ) ;
				}
			}
		}
		
		/// <summary>
		/// When the device's channel is unknown, it falls back to recomputing all flags. Otherwise
		/// it clears both Recording and Delivering on that channel's row.
		/// </summary>
		private void AppStopRecordEventHandlingMethod( object sender , ReadOnlyCollection<object> e )
		{
			ChannelInfo chanInfo = FindChannelInfo( ( uint ) e[0] ) ;
			if ( chanInfo == null )
			{
				AppTrace.Info( "録画を停止するデバイスのチャンネル情報が取得できない" , LOG_CATEGORY ) ;
				AppEventHandlingMethod( sender , e ) ;
				return ;
			}

			ObservableCompetitiveProgramDataCollection prgDatas = CompetitiveProgramDatas ;
			if ( prgDatas == null )
			{
				return ;
			}

			CompetitiveProgramData prgData = null ;
			lock ( ( ( System.Collections.ICollection ) prgDatas ).SyncRoot )
			{
				UInt32 serviceId = chanInfo.ChannelServiceId ;
				if ( prgDatas.Contains( serviceId ) )
				{
					prgData = prgDatas[serviceId] ;
				}
			}

			if ( prgData != null )
			{
				// 録画停止時は、録画中アイコンを消す
				if ( prgData.Recording )
				{
					prgData.Recording = false ;
				}

				if ( prgData.Delivering )
				{
					prgData.Delivering = false ;
				}
			}
		}

		/// <summary>
		/// e[1] and e[2] are the content ids before and after the relay. Each matching row takes
		/// its Recording flag from the SDK content state, and a missing state or row is only
		/// logged.
		/// </summary>
		private void AppRecordEventRelayEventHandlingMethod( object sender , ReadOnlyCollection<object> e )
		{
			IContent iContent ;
			ContentState prevState ;
			CompetitiveProgramData prevProgramData ;
			ContentState nextState ;
			CompetitiveProgramData nextProgramData ;
			lock ( MainWindowViewModel.s_syncModel )
			{
				if ( !LayerManager.GetInstance().IsSdkInitialized )
				{
					AppTrace.Info( "SDK not initialized." , LOG_CATEGORY ) ;
					return ;
				}

				iContent = LayerManager.GetInstance().IContent ;
				if ( iContent == null )
				{
					AppTrace.Error( "contentCtrl is null." , LOG_CATEGORY ) ;
					return ;
				}
				// [1] : uint beforeContentId
				// [2] : uint afterContentId
				
				// 録画中情報更新
				prevState = iContent.GetContentState( ( uint ) e[1] ) ;
				// FindChannelInfoByContentId locks s_syncModel again. This works because lock is
				// re-entrant for the thread that already holds it.
				prevProgramData = FindProgramDataByContentId( ( uint ) e[1] ) ;
				if ( prevState != null && prevProgramData != null )
				{
					prevProgramData.Recording = prevState.IsRecording ;
				}
				else
				{
					if ( prevState == null )
					{
						AppTrace.Error( "prevState is null." , LOG_CATEGORY ) ;
					}
					if ( prevProgramData == null )
					{
						AppTrace.Error( "prevProgramData is null." , LOG_CATEGORY ) ;
					}
				}
				
				nextState = iContent.GetContentState( ( uint ) e[2] ) ;
				nextProgramData = FindProgramDataByContentId( ( uint ) e[2] ) ;
				if ( nextState != null && nextProgramData != null )
				{
					nextProgramData.Recording = nextState.IsRecording ;
				}
				else
				{
					if ( nextState == null )
					{
						AppTrace.Error( "nextState is null." , LOG_CATEGORY ) ;
					}
					if ( nextProgramData == null )
					{
						AppTrace.Error( "nextProgramData is null." , LOG_CATEGORY ) ;
					}
				}
			}
		}

		/// <summary>
		/// Checks that e[1] is an AribErrorCode. The five listed codes trigger a full flag update,
		/// and any other code is ignored.
		/// </summary>
		private void AppAribErrorEventHandlingMethod( object sender , ReadOnlyCollection<object> e )
		{
			if ( e == null || e.Count < 2 || !( e[1] is AribErrorCode ) )
			{
				AppTrace.Warn( "裏番組 AribErrorイベントハンドリングメソッド：引数不正" , LOG_CATEGORY ) ;
				return ;
			}

			AribErrorCode aribErrCode = ( AribErrorCode ) e[1] ;
			switch ( aribErrCode )
			{
				case AribErrorCode.NonBroadcastChannel :
				case AribErrorCode.ServiceSuspend :
				case AribErrorCode.InvalidChannel :
				case AribErrorCode.NonsupportChannel :
				case AribErrorCode.CommunicationFail :
					AppEventHandlingMethod( sender , e ) ;
					break ;
			}
		}

		private void MainWindowViewModelPropertyChanged( object sender , System.ComponentModel.PropertyChangedEventArgs e )
		{
			if ( sender is MainWindowViewModel && e.PropertyName == "TabViewModel" )
			{
				UpdateCompetitiveProgramDatas() ;
			}
		}

		/// <summary>
		/// Rebuilds and republishes the whole collection, so favorite marks, flags and the chosen
		/// tab are all worked out again.
		/// </summary>
		private void EventDispatcher_FavoriteChannelUpdated( object sender , ReadOnlyCollection<object> args )
		{
			CreateCompetitiveProgramDatas() ;
		}
		#endregion

		#region イベント リスナー
		
		/// <summary>
		/// Returns true only for PropertyChangedEventManager notifications from a
		/// MainWindowViewModel. Anything else returns false, meaning this listener did not handle
		/// it.
		/// </summary>
		public bool ReceiveWeakEvent( Type managerType , object sender , EventArgs e )
		{
			if ( managerType == typeof( System.ComponentModel.PropertyChangedEventManager ) &&
			     sender is MainWindowViewModel )
			{
				MainWindowViewModelPropertyChanged(
					sender ,
					e as System.ComponentModel.PropertyChangedEventArgs ) ;
				
				return true ;
			}

			return false ;
		}
		#endregion
	}
}
