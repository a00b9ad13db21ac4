/*
 * Adds PageDown and PageUp methods that feed a made-up key-down event for the matching key
 * straight into the list's own OnKeyDown, so the ListBox's built-in keyboard navigation handles it
 * as if the key were pressed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System;

namespace Ixtevik.DTV_X.View.RemoconWindow.ListCommons
{
    class ListBoxEx : ListBox
    {
        public void PageDown()
        {
            // Built from the primary keyboard, this control's presentation source and the current
            // tick count cut to int as the timestamp; RoutedEvent is set to KeyDown so the
            // arguments match a real key-down.
            this.OnKeyDown(new KeyEventArgs(Keyboard.PrimaryDevice,
                                            PresentationSource.FromVisual(this),
                                            (int)DateTime.Now.Ticks,
                                            Key.PageDown) { RoutedEvent = Keyboard.KeyDownEvent });
        }

        public void PageUp()
        {
            this.OnKeyDown(new KeyEventArgs(Keyboard.PrimaryDevice,
                                            PresentationSource.FromVisual(this),
                                            (int)DateTime.Now.Ticks,
                                            Key.PageUp) { RoutedEvent = Keyboard.KeyDownEvent });
        }
    }
}
