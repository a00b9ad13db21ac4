using Ixtevik.PxDTVSDK;

namespace Ixtevik.DTV_X.ViewModel {
    /// <summary>
    /// This handler is paired with CloseDialogEventArgs from Ixtevik.PxDTVSDK.
    /// </summary>
    public delegate void CloseDialogEventHandler(object sender, CloseDialogEventArgs e);
}
