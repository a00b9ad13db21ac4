// Stands in for the maker's MVVM toolkit (Ixtevik.MvvmToolkit): what a drop target accepts, decided
// by its view model.
using System.Windows;

namespace Ixtevik.MvvmToolkit
{
    /// <summary>
    /// A drop target's view model handles DragOver (sets Effects) and DragDrop; the view hands its
    /// element's drag events on through OnDragOver / OnDragDrop
    /// </summary>
    public class DropAcceptSpecifications
    {
        public event DragEventHandler DragOver;

        public event DragEventHandler DragDrop;

        public void OnDragOver(object sender, DragEventArgs args)
        {
            DragOver?.Invoke(sender, args);
            args.Handled = true;
        }

        public void OnDragDrop(object sender, DragEventArgs args)
        {
            DragDrop?.Invoke(sender, args);
            args.Handled = true;
        }
    }
}
