/*
 * Lists the two application modes: main and edit.
 */
namespace Ixtevik.DTV_X.ViewModel {
    public enum ApplicationMode {
        MainApplicationMode,
        EditApplicationMode
    }
}
