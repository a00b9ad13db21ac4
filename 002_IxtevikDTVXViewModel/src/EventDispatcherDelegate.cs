/*
 * Internal callback signature that takes a sender and a read-only list of objects.
 */
namespace Ixtevik.DTV_X.ViewModel {
    internal delegate void EventDispatcherHandler(object sender, System.Collections.ObjectModel.ReadOnlyCollection<object> args);
}
