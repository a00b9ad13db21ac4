/*
 * Default button choice; None is zero, so an unset value reads None.
 */
namespace Ixtevik.DTV_X.ViewModel {
    public enum DefaultButton {
        None,
        Yes,
        No
    }
}
