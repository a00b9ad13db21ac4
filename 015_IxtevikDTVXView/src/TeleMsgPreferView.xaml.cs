/*
 * Code-behind for a view that lists received messages and shows the selected one's text, bound to
 * the shared TeleMsgPreferViewModel instance. On a new selection it marks an unread message as
 * read through the view model. If the message was already read but the list's current item is a
 * different message, it reselects the clicked message, scrolls to it and focuses its container
 * after layout. When a selection is removed and the list is empty, it clears the text. It saves
 * the workspace's setting-changed flag at Initialized and restores it at Loaded, after Loaded has
 * selected the first item.
 */
using System;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.ViewModel;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.View
{
	/// <summary>
	/// TeleMsgPreferView.xaml の相互作用ロジック
	/// </summary>
	public partial class TeleMsgPreferView : UserControl
	{
		/// <summary>
		/// Id of the message picked in the first branch; the else branch compares the selected item
		/// against it to pull the selection back.
		/// </summary>
		private uint m_targetId;
		/// <summary>
		/// Runs through the Dispatcher at Loaded priority, because the item's container may not
		/// exist until ScrollIntoView has realized it, and ContainerFromItem returns null until
		/// then.
		/// </summary>
		private static Action<ItemsControl, object> s_addAction = delegate(ItemsControl element, object selectedItem)
		{
			FocusManager.SetFocusedElement(element, element.ItemContainerGenerator.ContainerFromItem(selectedItem) as IInputElement);
		};
		/// <summary>
		/// ｺﾝｽﾄﾗｸﾀ
		/// </summary>
		public TeleMsgPreferView()
		{
			InitializeComponent();
			this.DataContext = TeleMsgPreferViewModel.GetInstance();
		}
		/// <summary>
		/// Routes SelectionChanged: it is cleared while the first branch runs, so a
		/// SelectionChanged raised re-entrantly by that branch's own SelectedItem assignment goes
		/// to the else branch; it is set back before returning.
		/// </summary>
		private bool m_isFirstCalled = true;
		/// <summary>
		/// Copy of IsSettingChanged taken in ListBox_Initialized and written back in
		/// ListBox_Loaded.
		/// </summary>
		private bool m_settingChanged;

		/// <summary>
		/// ListBox.SelectionChangedEventHandler
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			
			AppTrace.Debug( "ListBox_SelectionChanged ENTER" , "[V:Setting]" );

			if ( e.AddedItems.Count != 0 )
			{
				AppTrace.Debug( "ListBox_SelectionChanged Add Start" , "[V:Setting]" );
				//追加
				var addItem = (ReceiverMessage)e.AddedItems[0];
				AppTrace.Debug( "ListBox_SelectionChanged AddID:" + addItem.MessageId.ToString() , "[V:Setting]" );
				if (m_isFirstCalled)
				{
					AppTrace.Debug("ListBox_SelectionChanged FirstLoop In", "[V:Setting]");
					m_isFirstCalled = false;
					m_targetId = addItem.MessageId;

					// Unread: assigning ReadMessage hands the id to the view model, and the
					// selection is left as it is.
					if (false == addItem.HasRead)
					{
						AppTrace.Debug("ListBox_SelectionChanged 既読化", "[V:Setting]");
						TeleMsgPreferViewModel.GetInstance().ReadMessage = m_targetId;//既読化
					}
					else
					{
						AppTrace.Debug("ListBox_SelectionChanged 既読処理(A)", "[V:Setting]");

						// The message was already read; if the collection view's current item
						// differs from it, the loop finds it by id and reselects it.
						if (m_targetId != (ReceiverMessageListBox.Items.CurrentItem as ReceiverMessage).MessageId)
						{
							foreach (ReceiverMessage item in ReceiverMessageListBox.Items)
							{
								if (m_targetId == item.MessageId)
								{
									AppTrace.Debug("ListBox_SelectionChanged 選択変更(A):" + m_targetId.ToString(), "[V:Setting]");
									ReceiverMessageListBox.SelectedItem = item;
									ReceiverMessageListBox.ScrollIntoView(item);
									// The SelectionChanged raised by the assignment above reaches
									// the else branch, finds the ids equal and does nothing more.
									ReceiverMessageListBox.Dispatcher.BeginInvoke(s_addAction, DispatcherPriority.Loaded, ReceiverMessageListBox, item);
									break;
								}
							}
						}
					}
					//本文更新
					ReceiverMessageTextBox.Text = ( ReceiverMessageListBox.SelectedItem as ReceiverMessage ).Message;
					//スクロールバーを初期化
					ReceiverMessageScrollViewer.ScrollToTop();
					// Resets the flag so the next user selection takes the first branch again; the
					// else branch is reached only while the first branch is running.
					m_isFirstCalled = true;
					AppTrace.Debug("ListBox_SelectionChanged EXIT & Add End & FirstLoop Out", "[V:Setting]");
					return;
				}
				else
				{
					// Reached during the re-entrant call; if the selection differs from
					// m_targetId, it is moved back to that message.
					if (m_targetId != (ReceiverMessageListBox.SelectedItem as ReceiverMessage).MessageId)
					{
						AppTrace.Debug("ListBox_SelectionChanged 既読処理(B)", "[V:Setting]");

						foreach (ReceiverMessage item in ReceiverMessageListBox.Items)
						{
							if (m_targetId == item.MessageId)
							{
								AppTrace.Debug("ListBox_SelectionChanged 選択変更(B):" + m_targetId.ToString(), "[V:Setting]");

								ReceiverMessageListBox.SelectedItem = item;
								ReceiverMessageListBox.ScrollIntoView(item);
								ReceiverMessageListBox.Dispatcher.BeginInvoke(s_addAction, DispatcherPriority.Loaded, ReceiverMessageListBox, item);
								break;
							}
						}
					}
					AppTrace.Debug("ListBox_SelectionChanged Add End", "[V:Setting]");
				}
			}
			// This runs even when an item was also added. The text is cleared only when the list
			// has no items left.
			if ( e.RemovedItems.Count != 0 )
			{
				AppTrace.Debug( "ListBox_SelectionChanged Remove Start" , "[V:Setting]" );
				//削除
				var removeItem = (ReceiverMessage)e.RemovedItems[0];
				AppTrace.Debug( "ListBox_SelectionChanged RemoveID:" + removeItem.MessageId.ToString() , "[V:Setting]" );
				if ( 0 == ReceiverMessageListBox.Items.Count )
				{
					AppTrace.Debug( "ListBox_SelectionChanged Remove Execute" , "[V:Setting]" );
					ReceiverMessageTextBox.Text = "";
					ReceiverMessageScrollViewer.ScrollToTop();
				}
				AppTrace.Debug( "ListBox_SelectionChanged Remove End" , "[V:Setting]" );
			}
			AppTrace.Debug( "ListBox_SelectionChanged EXIT" , "[V:Setting]" );
		}

		/// <summary>
		/// ListBox.Loaded イベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ListBox_Loaded( object sender , RoutedEventArgs e )
		{
			AppTrace.Debug( "ListBox_Loaded ENTER" , "[V:Setting]" );
			//×ボタンでPreferView復帰した時の、以前設定情報の復元を行う
			if ( 0 != ReceiverMessageListBox.Items.Count )
			{
				// Selecting index 0 raises SelectionChanged, which fills the text box and marks
				// the first message read if needed.
				ReceiverMessageListBox.SelectedIndex = 0;
			}
			//設定変更フラグを元に戻す
			( (PreferWorkspaceViewModel)PartitionPreferViewModel.GetInstance() ).IsSettingChanged = m_settingChanged;
			AppTrace.Debug( "ListBox_Loaded EXIT" , "[V:Setting]" );
		}

		/// <summary>
		/// ListBox.Initialized イベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ListBox_Initialized( object sender , System.EventArgs e )
		{
			AppTrace.Debug( "ListBox_Inisialized ENTER" , "[V:Setting]" );
			//設定値を一時保存しておく
			m_settingChanged = ( (PreferWorkspaceViewModel)PartitionPreferViewModel.GetInstance() ).IsSettingChanged;
			AppTrace.Debug( "ListBox_Inisialized EXIT" , "[V:Setting]" );
		}
	}
}
