/*
 * Preferences panel for the realtime extract setting, bound to the shared
 * RealtimeExtractPreferViewModel. When the default-enabled config flag is false and the combo box
 * moves from "OFF" to "ON", it shows an OK/Cancel dialog over the hosting preferences window. If
 * that dialog returns false, it resets the view model's RealtimeExtractEnabled to false. On unload
 * the panel removes its own handlers, so no further selection changes reach it.
 */
using Ixtevik.DTV_X.View.Dialog;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.Tracer;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Ixtevik.DTV_X.View
{
    public partial class RealtimeExtractPreferView : System.Windows.Controls.UserControl
    {
        public RealtimeExtractPreferView()
        {
            InitializeComponent();
            DataContext = RealtimeExtractPreferViewModel.GetInstance();
            Unloaded += new RoutedEventHandler(RealtimeExtractPreferView_Unloaded);
        }

        private void RealtimeExtractPreferView_Unloaded(object sender, RoutedEventArgs e)
        {
            // The handler removes itself first and then detaches the combo box handler, so a later
            // load of this instance no longer runs either handler.
            Unloaded -= new RoutedEventHandler(RealtimeExtractPreferView_Unloaded);
            RealtimeExtractCombo.SelectionChanged -= new SelectionChangedEventHandler(ComboBox_SelectionChanged);
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes that arrive after unload are only logged and ignored.
            if (!this.IsLoaded)
            {
                AppTrace.Debug($"[ERROR] {nameof(RealtimeExtractPreferView)} is unloaded.", "[V:RealtimeExtractPrefer]");
                return;
            }

            if (!(this.DataContext is RealtimeExtractPreferViewModel dataContext))
            {
                AppTrace.Debug($"[ERROR] ViewModel is null.", "[V:RealtimeExtractPrefer]");
                return;
            }

            try
            {
                // Applies only to a single OFF-to-ON change. A change from ON to OFF, or a change
                // with an empty added or removed list, skips the dialog. If an item is not a
                // string, the cast throws and the catch below logs it.
                if ((!DTV_X.Config.AppConfig.GetDefaultRealtimeExtractEnabled) && (0 < e.AddedItems.Count) && (0 < e.RemovedItems.Count) && ((string)e.AddedItems[0] == "ON") && ((string)e.RemovedItems[0] == "OFF"))
                {
                    var prefWindow = System.Windows.Application.Current.Windows.OfType<PreferView>().FirstOrDefault();
                    // The dialog is shown only when the open PreferView window is the same window
                    // that hosts this control.
                    if (null == prefWindow)
                    {
                        AppTrace.Debug($"[ERROR] Host window dose not exist.", "[V:RealtimeExtractPrefer]");
                        return;
                    }
                    Window pWindow = Window.GetWindow(this);
                    if (pWindow != prefWindow)
                    {
                        AppTrace.Debug($"[ERROR] Host window was closed.", "[V:RealtimeExtractPrefer]");
                        return;
                    }
                    var topMost = pWindow.Topmost;
                    // The host is forced topmost while the dialog is open. Its previous Topmost
                    // value is restored afterwards.
                    pWindow.Topmost = true;
                    if (!DialogManager.GetInstance().ShowOKCancelDialogForView(pWindow, DialogManager.MSG13_60, DialogType.None, false))
                    {
                        // When the dialog result is false, this reverts the setting in the view
                        // model.
                        dataContext.RealtimeExtractEnabled = false;
                    }
                    pWindow.Activate();
                    pWindow.Topmost = topMost;
                }
            }
            catch (Exception ex)
            {
                AppTrace.Debug($"[EXCEPTION] {ex}", "[V:RealtimeExtractPrefer]");
            }
        }
    }
}
