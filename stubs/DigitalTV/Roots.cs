// Stand-in for the SDK's entry points: SdkRoot starts the simulated receiver (Receiver) and hands
// out its controls; EditorRoot starts 009's editor bridge over the native editor stand-in
// (NativeMethods). One of each may exist in a process at a time.
using System;
using Ixtevik.DigitalTV.Stub;

namespace Ixtevik.DigitalTV
{
    public sealed class SdkRoot : IDisposable
    {
        private static readonly object sync = new object();
        private static SdkRoot instance;
        private static WifiRouterSetting wifiRouterSetting;

        private Receiver receiver;

        private SdkRoot(Receiver receiver)
        {
            this.receiver = receiver;
        }

        /// <summary>
        /// Starts the receiver; DEVICE_DETECTION_COMPLETE follows on the handler
        /// </summary>
        /// <param name="eventHandler">receives the receiver events</param>
        /// <param name="isSlave">sub process: settings and the tuners stay with the master</param>
        /// <exception cref="ArgumentNullException">eventHandler or parameter is null</exception>
        /// <exception cref="InvalidOperationException">"Only one object can be instantiated.", "Initialization Failed."</exception>
        public static SdkRoot Initialize(EventHandler<DtvEventArgs> eventHandler, bool isSlave, InitParameter parameter)
        {
            if (eventHandler == null)
            {
                throw new ArgumentNullException("eventHandler");
            }
            if (parameter == null)
            {
                throw new ArgumentNullException("parameter");
            }
            lock (sync)
            {
                if (instance != null)
                {
                    throw new InvalidOperationException("Only one object can be instantiated.");
                }
                ReceiverData data = ReceiverData.Load(ReceiverData.FilePath);
                instance = new SdkRoot(new Receiver(eventHandler, isSlave, parameter, data));
                if (parameter.WifiRouterSetting != null)
                {
                    wifiRouterSetting = parameter.WifiRouterSetting;
                }
                return instance;
            }
        }

        /// <summary>
        /// The router setting last given to Initialize (null: none)
        /// </summary>
        public static WifiRouterSetting GetWifiRouterSetting()
        {
            lock (sync)
            {
                return wifiRouterSetting;
            }
        }

        public IConfig GetIConfig()
        {
            return Receiver.Config;
        }

        public IDeviceControl GetIDeviceControl()
        {
            return Receiver.DeviceControl;
        }

        public IProgramControl GetIProgramControl()
        {
            return Receiver.ProgramControl;
        }

        public IReservationControl GetIReservationControl()
        {
            return Receiver.ReservationControl;
        }

        public IContentControl GetIContentControl()
        {
            return Receiver.ContentControl;
        }

        /// <exception cref="InvalidOperationException">"Not supported by slave mode."</exception>
        public ISystemControl GetISystemControl()
        {
            Receiver.RefuseInSlaveMode();
            return Receiver.SystemControl;
        }

        /// <exception cref="InvalidOperationException">"Not supported by slave mode."</exception>
        public IMailControl GetIMailControl()
        {
            Receiver.RefuseInSlaveMode();
            return Receiver.MailControl;
        }

        /// <summary>
        /// Given in slave mode too (the model asks for it whenever remote reservation is offered); its syncs refuse there
        /// </summary>
        public ICommandControl GetICommandControl()
        {
            return Receiver.CommandControl;
        }

        private Receiver Receiver
        {
            get
            {
                Receiver r = receiver;
                if (r == null)
                {
                    throw new ObjectDisposedException("SdkRoot");
                }
                return r;
            }
        }

        public void Dispose()
        {
            lock (sync)
            {
                if (receiver == null)
                {
                    return;
                }
                receiver.Dispose();
                receiver = null;
                if (instance == this)
                {
                    instance = null;
                }
            }
        }
    }

    public sealed class EditorRoot : IDisposable
    {
        private static readonly object sync = new object();
        private static EditorRoot instance;

        private EventManager eventManager;
        private ExtractControlImpl extractControl;
        private DetectControlImpl detectControl;
        private ThumbnailCreatorImpl thumbnailCreator;

        private EditorRoot()
        {
        }

        /// <summary>
        /// Starts the editor; its events go to the handler
        /// </summary>
        /// <exception cref="ArgumentNullException">eventHandler is null</exception>
        /// <exception cref="InvalidOperationException">"Only one object can be instantiated.", "Initialization Failed."</exception>
        public static unsafe EditorRoot Initialize(EventHandler<EditorEventArgs> eventHandler)
        {
            if (eventHandler == null)
            {
                throw new ArgumentNullException("eventHandler");
            }
            lock (sync)
            {
                if (instance != null)
                {
                    throw new InvalidOperationException(StatusMessages.OnlyOneObjectInstantiated);
                }
                EditorRoot root = new EditorRoot();
                root.eventManager = new EventManager(eventHandler);
                if (root.eventManager.NativeManager == null)
                {
                    root.eventManager.Dispose();
                    throw new InvalidOperationException(StatusMessages.InitializationFailed);
                }
                root.extractControl = new ExtractControlImpl(NativeMethods.CreateControl(root.eventManager.NativeManager));
                root.detectControl = new DetectControlImpl(NativeMethods.CreateControl(root.eventManager.NativeManager));
                root.thumbnailCreator = new ThumbnailCreatorImpl(NativeMethods.CreateControl(root.eventManager.NativeManager));
                instance = root;
                return root;
            }
        }

        public IExtractControl GetIExtractControl()
        {
            return extractControl;
        }

        public IDetectControl GetIDetectControl()
        {
            return detectControl;
        }

        public IThumbnailCreator GetIThumbnailCreator()
        {
            return thumbnailCreator;
        }

        /// <summary>
        /// The controls go first, then the event manager their events went through
        /// </summary>
        public void Dispose()
        {
            lock (sync)
            {
                if (eventManager == null)
                {
                    return;
                }
                extractControl.Dispose();
                detectControl.Dispose();
                thumbnailCreator.Dispose();
                eventManager.Dispose();
                eventManager = null;
                if (instance == this)
                {
                    instance = null;
                }
            }
        }
    }
}
