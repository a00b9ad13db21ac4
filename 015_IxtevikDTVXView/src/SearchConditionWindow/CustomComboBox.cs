/*
 * Gives a combo box keyboard focus navigation. Arrow keys move focus to another control instead of
 * changing the selection while the drop-down is closed, and Return opens or closes the list. The
 * preview handler picks the target in one of two ways: an explicitly assigned neighbour property
 * for that direction, or otherwise the nearest focusable element in that direction found through
 * WPF's spatial focus prediction.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixtevik.DTV_X.View.SearchConditionWindow
{
    public class CustomComboBox : ComboBox
    {
        /// <summary>
        /// Each property names the element that takes focus for one arrow key (Up to North, Down to
        /// South, Right to East, Left to West); when it is null, focus moves spatially instead.
        /// </summary>
        public static readonly DependencyProperty NorthProp = DependencyProperty.Register("North", typeof(IInputElement), typeof(CustomComboBox));
        public static readonly DependencyProperty SouthProp = DependencyProperty.Register("South", typeof(IInputElement), typeof(CustomComboBox));
        public static readonly DependencyProperty EastProp = DependencyProperty.Register("East", typeof(IInputElement), typeof(CustomComboBox));
        public static readonly DependencyProperty WestProp = DependencyProperty.Register("West", typeof(IInputElement), typeof(CustomComboBox));

        public IInputElement North { get { return (IInputElement)GetValue(NorthProp); } set { SetValue(NorthProp, value); } }
        public IInputElement South { get { return (IInputElement)GetValue(SouthProp); } set { SetValue(SouthProp, value); } }
        public IInputElement East { get { return (IInputElement)GetValue(EastProp); } set { SetValue(EastProp, value); } }
        public IInputElement West { get { return (IInputElement)GetValue(WestProp); } set { SetValue(WestProp, value); } }

        public CustomComboBox() : base()
        {
            this.KeyDown += cb_KeyDown;
            this.PreviewKeyDown += cb_PreviewKeyDown;
        }

        private void cb_KeyDown(object sender, KeyEventArgs e)
        {
            if ( e.Key == Key.Return )
            {
                // Each Return press flips the drop-down, so a closed list opens and an open one
                // closes.
                IsDropDownOpen = !IsDropDownOpen;
                return;
            }

            // ドロップダウンリストが非表示の場合に「↑」キーが押された時
            if (e.Key == Key.Up && IsDropDownOpen == false)
            {
                this.MoveFocus(FocusNavigationDirection.Down);
            }
        }
        private void MoveFocus(FocusNavigationDirection direction)
        {
            // the object which has the focus
            UIElement focusedElement = Keyboard.FocusedElement as UIElement;
            if (focusedElement == null) return;

            TraversalRequest tRequest = new TraversalRequest(direction);
            //移動先にフォーカスを当てる
            if (focusedElement != null)
            {
                DependencyObject nextElement = focusedElement.PredictFocus(direction);

                IInputElement elementWithFocus = nextElement as IInputElement;
                // Focus only moves when the predicted neighbour exists and is focusable; otherwise
                // focus stays where it is.
                if (elementWithFocus != null && (elementWithFocus.Focusable == true))
                {
                    focusedElement.MoveFocus(tRequest);
                }
            }
        }
        /// <summary>
        /// Button(Input)が押下された場合、レイアウトに合わせて連動するパーツにフォーカスを設置する。
        /// </summary>
        private void cb_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            IInputElement move = null;
            FocusNavigationDirection dir;
            // Keys other than the four arrows return without setting Handled, so the ComboBox
            // processes them normally.
            switch (e.Key)
            {
                case Key.Up:
                    move = North;
                    dir = FocusNavigationDirection.Up;
                    break;
                case Key.Down:
                    move = South;
                    dir = FocusNavigationDirection.Down;
                    break;
                case Key.Right:
                    move = East;
                    dir = FocusNavigationDirection.Right;
                    break;
                case Key.Left:
                    move = West;
                    dir = FocusNavigationDirection.Left;
                    break;
                default:
                    return;
            }
            // While the list is open, arrows are left unhandled so the ComboBox moves through its
            // items.
            if (!IsDropDownOpen)
            {   // 非表示状態の場合
                if (move != null)
                { // フォーカスすべき要素がセットされていた場合
                    move.Focus();
                }
                else
                {  // 押された方向にある次のコントロールにフォーカスを移動する。
                    // For example, Down with South null calls MoveFocus with Down, which focuses
                    // the control predicted below.
                    this.MoveFocus(dir);
                }
                // Marking the key handled keeps the ComboBox's own arrow handling from changing
                // the selected item.
                e.Handled = true;
            }
        }
    }
}
