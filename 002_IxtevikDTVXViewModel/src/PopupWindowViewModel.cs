/*
 * Drives a popup browser window whose page depends on two inputs: the popup type and an argument
 * string. When either one changes, LoadUrl is rebuilt as the type's resource URL followed by the
 * raw argument, so the URL always reflects both current values whatever order they are set in.
 * Document width and height are separate bindable values that raise their own change
 * notifications. The two subclasses only pass the port through.
 */
using Ixtevik.Tracer;

namespace Ixtevik.DTV_X.ViewModel
{
    /// <summary>
    /// PopupWindowのViewModel。
    /// </summary>
    public class PopupWindowViewModel : BrowserWindowViewModelBase
    {
        private PopupWindowType type_;
        private string argument_;

        public PopupWindowViewModel(int port) : base(port)
        {
            WindowTitle = string.Empty;
            // The type starts unset, so this loads the content search condition page.
            PopupType = PopupWindowType.ContentSearchCondition;
        }

        internal PopupWindowType PopupType
        {
            get
            {
                return type_;
            }
            set
            {
                if (type_ == value) return;
                type_ = value;
                PopupTypeChanged();
            }
        }

        internal string Argument
        {
            private get
            {
                return "&" + argument_;
            }
            set
            {
                // An equal argument is ignored. Otherwise the URL is rebuilt with the current
                // type; for example, type ProgramReservation with argument "x" gives
                // PopupProgramReservationUrl followed by "x".
                if (argument_ == value) return;
                argument_ = value;
                PopupTypeChanged();
            }
        }

        /// <summary>
        /// Default document size is 1000 by 800 until the view assigns another.
        /// </summary>
        private double width_ = 1000;
        private double height_ = 800;

        public double DocumentWidth
        {
            get
            {
                return width_;
            }
            set
            {
                if (width_ == value) return;
                width_ = value;
                OnPropertyChanged("DocumentWidth");
            }
        }

        public double DocumentHeight
        {
            get
            {
                return height_;
            }
            set
            {
                if (height_ == value) return;
                height_ = value;
                OnPropertyChanged("DocumentHeight");
            }
        }

        /// <summary>
        /// Appends argument_ directly, so a null argument adds nothing to the URL. An unrecognised
        /// type leaves LoadUrl as it was.
        /// </summary>
        private void PopupTypeChanged()
        {
            switch (type_)
            {
                case PopupWindowType.ContentSearchCondition:
                    LoadUrl = Properties.Resources.PopupContentSearchConditionUrl + argument_;
                    break;

                case PopupWindowType.ProgramSearchCondition:
                    LoadUrl = Properties.Resources.PopupProgramSearchConditionUrl + argument_;
                    break;

                case PopupWindowType.ProgramReservation:
                    LoadUrl = Properties.Resources.PopupProgramReservationUrl + argument_;
                    break;

                case PopupWindowType.TimerReservation:
                    LoadUrl = Properties.Resources.PopupTimerReservationUrl + argument_;
                    break;

                case PopupWindowType.AutoRecordReservaion:
                    LoadUrl = Properties.Resources.PopupAutoRecordReservaionUrl + argument_;
                    break;

                default:
                    return;
            }
        }
    }

    public class EpgPopupWindowViewModel : PopupWindowViewModel
    {
        public EpgPopupWindowViewModel(int port) : base(port)
        {
        }
    }

    public class ManagePopupWindowViewModel : PopupWindowViewModel
    {
        public ManagePopupWindowViewModel(int port) : base(port)
        {
        }
    }
}
