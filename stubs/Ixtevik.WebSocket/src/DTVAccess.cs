// Stands in for the remote-UI WebSocket library's registry of the TV program's controls (not in this
// tree). The TV program sets DtvControl; from then on the events of it and of its four controls are
// notifications that every running WebSocketServer sends to its clients, until DtvControl is set again.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

namespace Ixtevik.WebSocket
{
    public static class DTVAccess
    {
        private static readonly object s_lock = new object();
        private static IDtvControl s_dtvControl;
        private static readonly List<Action> s_unhooks = new List<Action>();

        /// <summary>A notification of a registered control: the control's interface name, the event's name, its arguments.</summary>
        internal static event Action<string, string, ReadOnlyCollection<object>> Notification;

        /// <summary>The controls of the TV program, called for the clients; null when none is registered.</summary>
        public static IDtvControl DtvControl
        {
            get { return s_dtvControl; }
            set
            {
                lock (s_lock)
                {
                    s_unhooks.ForEach(unhook => unhook());
                    s_unhooks.Clear();
                    s_dtvControl = value;
                    if (value != null)
                    {
                        Hook(typeof(IDtvControl), value);
                        Hook(typeof(IWindowControl), value.IWindowControl);
                        Hook(typeof(IProgramControl), value.IProgramControl);
                        Hook(typeof(IReservationControl), value.IReservationControl);
                        Hook(typeof(IContentManageControl), value.IContentManageControl);
                    }
                }
            }
        }

        /// <summary>The registered control that implements the interface of this name, or null.</summary>
        internal static object GetControl(string interfaceName, out Type interfaceType)
        {
            IDtvControl control = s_dtvControl;
            interfaceType = null;
            if (control == null)
            {
                return null;
            }
            switch (interfaceName)
            {
                case nameof(IDtvControl):
                    interfaceType = typeof(IDtvControl);
                    return control;
                case nameof(IWindowControl):
                    interfaceType = typeof(IWindowControl);
                    return control.IWindowControl;
                case nameof(IProgramControl):
                    interfaceType = typeof(IProgramControl);
                    return control.IProgramControl;
                case nameof(IReservationControl):
                    interfaceType = typeof(IReservationControl);
                    return control.IReservationControl;
                case nameof(IContentManageControl):
                    interfaceType = typeof(IContentManageControl);
                    return control.IContentManageControl;
                default:
                    return null;
            }
        }

        private static void Hook(Type interfaceType, object control)
        {
            if (control == null)
            {
                return;
            }
            foreach (EventInfo eventInfo in interfaceType.GetEvents())
            {
                string eventName = eventInfo.Name;
                DtvEventHandler handler = (sender, args) => Notification?.Invoke(interfaceType.Name, eventName, args);
                eventInfo.AddEventHandler(control, handler);
                s_unhooks.Add(() => eventInfo.RemoveEventHandler(control, handler));
            }
        }
    }
}
