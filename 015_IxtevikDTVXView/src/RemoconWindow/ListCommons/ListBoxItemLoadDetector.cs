/*
 * Watches a list reload and raises the AllListBoxItemsLoaded routed event on the given element
 * once every expected item has loaded. DataChanged moves Idle to DataChanged, the first ItemLoaded
 * moves on to Loading, and the ItemLoaded call that brings the counter to zero moves to Idle,
 * which raises the event and resets. SetItemLoadCount must follow DataChanged for its count to be
 * kept as the maximum.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixtevik.DTV_X.View.RemoconWindow.ListCommons
{
    public class ListBoxItemLoadDetector
    {
        public enum State
        {
            Idle,
            DataChanged,
            Loading
        }

        /// <summary>
        /// The event's new value carries the count recorded after DataChanged, and its old value is
        /// always 0.
        /// </summary>
        public static readonly RoutedEvent AllListBoxItemLoaded =
            EventManager.RegisterRoutedEvent("AllListBoxItemsLoaded",
                                             RoutingStrategy.Bubble,
                                             typeof(RoutedPropertyChangedEventHandler<int>),
                                             typeof(UserControl));

        public bool MaxCountDetermined
        {
            get { return false == (m_maxCount == -1); }
        }

        private UIElement m_element;
        private State m_state;
        private int m_itemCount;
        /// <summary>
        /// -1 means no count has been recorded since the last Reset.
        /// </summary>
        private int m_maxCount = -1;

        public ListBoxItemLoadDetector(UIElement elem)
        {
            this.m_element = elem;
        }

        public void DataChanged()
        {
            Transition(State.DataChanged);
        }

        /// <summary>
        /// Example: DataChanged, then SetItemLoadCount(3) stores 3; ItemLoaded calls bring the
        /// counter to 2, 1 and 0, and the third one raises the event with 3.
        /// </summary>
        public void SetItemLoadCount(int count)
        {
            if (State.DataChanged == this.m_state)
            {
                m_maxCount = count;
                // A zero count could never be reached by decrements, so the state goes straight
                // back to Idle and no event is raised.
                if (m_maxCount == 0)
                {
                    // 念のため
                    Reset();
                }
            }
            this.m_itemCount = count;
        }

        public void ItemLoaded()
        {
            this.m_itemCount--;
            // Transition to Loading comes first so a state still at DataChanged passes through
            // Loading, because Idle is only accepted from Loading.
            if (this.m_itemCount == 0)
            {
                Transition(State.Loading);
                Transition(State.Idle);
            }
            else
            {
                Transition(State.Loading);
            }
        }

        public void Reset()
        {
            m_state = State.Idle;
            m_maxCount = -1;
        }

        /// <summary>
        /// A move the table does not allow returns false and leaves the state as it was; Loading to
        /// Idle is the only move that raises the event.
        /// </summary>
        private bool Transition(State nextState)
        {
            var result = true;
            if (State.Idle == m_state)
            {
                if (State.DataChanged == nextState)
                {
                    m_state = nextState;
                }
                else
                {
                    result = false;
                }
            }
            else if (State.DataChanged == m_state)
            {
                if (State.Loading == nextState)
                {
                    m_state = nextState;
                }
                else
                {
                    result = false;
                }
            }
            else if (State.Idle == nextState)
            {
                Notify();
                Reset();
            }
            else
            {
                result = false;
            }
            return result;
        }

        private void Notify()
        {
            var args = new RoutedPropertyChangedEventArgs<int>(0, m_maxCount, AllListBoxItemLoaded);
            m_element.RaiseEvent(args);
        }
    }
}
