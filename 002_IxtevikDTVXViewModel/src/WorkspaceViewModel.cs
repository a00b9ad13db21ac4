/*
 * Base for view models that can ask to be closed: the CloseCommand calls OnRequestClose, which
 * raises RequestClose to any subscribers. A derived class may set m_dialogEventArgs beforehand so
 * subscribers receive those arguments instead of EventArgs.Empty. IsVisible and IsWindowActive are
 * bindable flags that call OnPropertyChanged only on an actual change.
 */
using System;
using System.Windows.Input;

namespace Ixtevik.DTV_X.ViewModel
{
    public abstract class WorkspaceViewModel : ViewModelBase
    {
        protected WorkspaceViewModel()
        {
        }
        private RelayCommand _closeCommand;
        public ICommand CloseCommand
        {
            get
            {
                // Built on first read and reused afterwards, so every binding gets the same
                // command instance.
                if (_closeCommand == null)
                {
                    _closeCommand = new RelayCommand(
                        param => this.OnRequestClose()
                        );
                }

                return _closeCommand;
            }
        }
        protected DialogEventArgs m_dialogEventArgs = null;
        public event EventHandler RequestClose;
        private void OnRequestClose()
        {
            EventHandler handler = this.RequestClose;
            if (handler != null)
            {
                if (m_dialogEventArgs != null)
                    handler(this, m_dialogEventArgs);
                else
                    handler(this, EventArgs.Empty);
            }
            // Cleared even when nobody is subscribed, so arguments from one close request never
            // leak into the next.
            m_dialogEventArgs = null;
        }

        private bool m_isVisible = false;
        public bool IsVisible
        {
            get { return m_isVisible; }
            set
            {
                if (m_isVisible != value)
                {
                    m_isVisible = value;
                    OnPropertyChanged("IsVisible");
                }
            }
        }
        private bool m_isActive = false;
        public bool IsWindowActive
        {
            get { return m_isActive; }
            set
            {
                if (m_isActive != value)
                {
                    m_isActive = value;
                    OnPropertyChanged("IsWindowActive");
                }
            }
        }
    }
}
