/*
 * Close-notification handler signature that takes a sender and plain EventArgs.
 */
using System;

namespace Ixtevik.DTV_X.ViewModel {
    public delegate void CloseEventHandler(object sender, EventArgs e);
}
