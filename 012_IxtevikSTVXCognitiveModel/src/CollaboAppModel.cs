/*
 * Keeps the name and version of the collaborating application and a cognitive-enable flag, updated
 * from three dispatcher events and exposed as change-notifying properties. When message reception
 * starts, it asks the facade for the application info. When reception stops, it resets both
 * strings to "N/A" and clears the flag. A separate enable event copies its boolean straight into
 * the flag. CognitiveWrapperModel reads ApplicationName and ApplicationVersion from this model
 * when it builds event data.
 */
using Ixtevik.DigitalTV.Type;
using Ixtevik.MvvmToolkit.EventListeners;
using Ixtevik.STVXCognitive.Model.Adapters;
using System;

namespace Ixtevik.STVXCognitive.Model
{

    public class CollaboAppModel : FunctionModel
    {
        #region Fields

        /// <summary>
        /// "N/A" is both the starting value and the value restored when message reception stops.
        /// </summary>
        private string _applicationName = "N/A";
        private string _applicationVersion = "N/A";

        /// <summary>
        /// Starts true and becomes false when message reception stops, until a
        /// CognitiveEnableChanged event sets it again.
        /// </summary>
        private bool _cognitiveEnable = true;
        #endregion

        #region Constructors
        public CollaboAppModel(ModelRoot modelRoot) : base(modelRoot)
        {
            CompositeDisposable.Add(new EventListener<EventHandler<EventArgs>>(arg => Facade.EventDispatcher.ReceiveApplicationMessageStarted += arg,
                                                                    arg => Facade.EventDispatcher.ReceiveApplicationMessageStarted -= arg,
                                                                    Facade_ReceiveApplicationMessageStarted));
            CompositeDisposable.Add(new EventListener<EventHandler<EventArgs>>(arg => Facade.EventDispatcher.ReceiveApplicationMessageStopped += arg,
                                                                    arg => Facade.EventDispatcher.ReceiveApplicationMessageStopped -= arg,
                                                                    Facade_ReceiveApplicationMessageStopped));
            CompositeDisposable.Add(new EventListener<EventHandler<BooleanEventArgs>>(arg => Facade.EventDispatcher.CognitiveEnableChanged += arg,
                                                                                        arg => Facade.EventDispatcher.CognitiveEnableChanged -= arg,
                                                                                        Facade_CognitiveEnableChanged));

        }

        #endregion

        #region Properties
        public string ApplicationName
        {
            get { return _applicationName; }
            set { SetProperty(ref _applicationName, value); }
        }
        public string ApplicationVersion
        {
            get { return _applicationVersion; }
            set { SetProperty(ref _applicationVersion, value); }
        }
        public bool CognitiveEnable
        {
            get { return _cognitiveEnable; }
            set { SetProperty(ref _cognitiveEnable, value); }
        }

        #endregion

        #region Methods

        private void Facade_ReceiveApplicationMessageStarted(object sender, EventArgs e)
        {
            PrintLog($"Receive application message started.");

            string name = string.Empty;
            string version = string.Empty;
            // The name and version are applied only when the facade reports success; otherwise the
            // previous values stay.
            if (Facade.Current.GetApplicationInfo(out name, out version))
            {
                ApplicationName = name;
                ApplicationVersion = version;
            }
        }

        private void Facade_ReceiveApplicationMessageStopped(object sender, EventArgs e)
        {
            PrintLog($"Receive application message stopped.");

            ApplicationName = "N/A";
            ApplicationVersion = "N/A";
            // Stopping also turns the flag off, so it must be re-enabled by a later
            // CognitiveEnableChanged event.
            CognitiveEnable = false;
        }

        private void Facade_CognitiveEnableChanged(object sender, BooleanEventArgs e)
        {
            CognitiveEnable = e.Param;
        }

        #endregion
    }
}
