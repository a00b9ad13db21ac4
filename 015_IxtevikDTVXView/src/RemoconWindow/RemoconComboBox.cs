/*
 * Combo box for remote-control and keyboard navigation. While its drop-down is closed, arrow keys
 * move focus instead of changing the selection. Focus goes to the element set in North, South,
 * East or West for that direction, or else to wherever WPF directional traversal predicts. While
 * the drop-down is open, arrow keys pass through so the list can be browsed, and Return opens or
 * closes the drop-down. Both key handlers are attached in the constructor.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using Ixtevik.DTV_X.Config;
using Ixtevik.Common;
using Ixtevik.DTV_X.View.RemoconKeyboard;
using System.Windows.Controls.Primitives;

namespace Ixtevik.DTV_X.View.RemoconWindow
{
    public class RemoconComboBox : ComboBox
    {
        /// <summary>
        /// Optional explicit focus targets, one per arrow direction. When one is left null,
        /// cb_PreviewKeyDown falls back to directional traversal for that direction.
        /// </summary>
        public static readonly DependencyProperty NorthProp = DependencyProperty.Register("North", typeof(IInputElement), typeof(RemoconComboBox));
        public static readonly DependencyProperty SouthProp = DependencyProperty.Register("South", typeof(IInputElement), typeof(RemoconComboBox));
        public static readonly DependencyProperty EastProp  = DependencyProperty.Register("East" , typeof(IInputElement), typeof(RemoconComboBox));
        public static readonly DependencyProperty WestProp  = DependencyProperty.Register("West" , typeof(IInputElement), typeof(RemoconComboBox));

        public IInputElement North
        {
            get { return (IInputElement)GetValue(NorthProp); }
            set { SetValue(NorthProp, value); }
        }
        public IInputElement South
        {
            get { return (IInputElement)GetValue(SouthProp); }
            set { SetValue(SouthProp, value); }
        }
        public IInputElement East
        {
            get { return (IInputElement)GetValue(EastProp); }
            set { SetValue(EastProp, value); }
        }
        public IInputElement West
        {
            get { return (IInputElement)GetValue(WestProp); }
            set { SetValue(WestProp, value); }
        }

        public RemoconComboBox()
            : base()
        {
            this.KeyDown += this.cb_KeyDown;
            this.PreviewKeyDown += this.cb_PreviewKeyDown;
        }

        /// <summary>
        /// Return toggles the drop-down, so the same key both opens the list and closes it after a
        /// choice.
        /// </summary>
        private void cb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                IsDropDownOpen = !IsDropDownOpen;
            }
            else if (e.Key == Key.Up && !IsDropDownOpen)
            {
                this.MoveFocus(FocusNavigationDirection.Down);
            }
        }

        /// <summary>
        /// Moves focus from the element that currently holds keyboard focus, which need not be this
        /// combo box. It only moves when PredictFocus finds a focusable element in that direction,
        /// so at an edge with no neighbour, focus stays where it is.
        /// </summary>
        private void MoveFocus(FocusNavigationDirection direction)
        {
            TraversalRequest request = new TraversalRequest(direction);
            UIElement keyboardFocus = Keyboard.FocusedElement as UIElement;
            if (keyboardFocus != null)
            {
                DependencyObject predictElem = keyboardFocus.PredictFocus(direction);
                IInputElement predict = predictElem as IInputElement;
                if (predict != null && predict.Focusable)
                {
                    keyboardFocus.MoveFocus(request);
                }
            }
        }

        /// <summary>
        /// Runs in the preview phase, before the ComboBox's own key handling. Marking an arrow key
        /// handled here stops a closed combo box from stepping its selection.
        /// </summary>
        private void cb_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            IInputElement focusTo = null;
            FocusNavigationDirection direction;

            switch (e.Key)
            {
                case Key.Up:
                    {
                        focusTo = this.North;
                        direction = FocusNavigationDirection.Up;
                        break;
                    }
                case Key.Down:
                    {
                        focusTo = this.South;
                        direction = FocusNavigationDirection.Down;
                        break;
                    }
                case Key.Right:
                    {
                        focusTo = this.East;
                        direction = FocusNavigationDirection.Right;
                        break;
                    }
                case Key.Left:
                    {
                        focusTo = this.West;
                        direction = FocusNavigationDirection.Left;
                        break;
                    }
                // Keys other than the four arrows are left for normal handling, including Return
                // in cb_KeyDown.
                default: return;
            }
            // With the drop-down open the arrow is not handled, so it moves through the list items
            // instead.
            if (!this.IsDropDownOpen)
            {
                // An explicit neighbour takes precedence over the traversal prediction.
                if (focusTo != null)
                {
                    focusTo.Focus();
                }
                else
                {
                    MoveFocus(direction);
                }
                e.Handled = true;
            }
        }
    }
}
