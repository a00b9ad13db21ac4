/*
 * Keeps the list of device names, refreshed from the facade each time device detection completes.
 * It exposes the list only as a read-only observable view. Changes to the list are re-raised
 * through this model's own CollectionChanged event while holding the same lock used for the
 * refresh. CognitiveWrapperModel reads DeviceCollection when it builds event data.
 */
using Ixtevik.MvvmToolkit.EventListeners;
using Ixtevik.STVXCognitive.Model.Adapters;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Ixtevik.STVXCognitive.Model
{
    public class DeviceModel : FunctionModel, INotifyCollectionChanged
    {
        #region EventHandlers
        public virtual event NotifyCollectionChangedEventHandler CollectionChanged;

        #endregion

        #region Fields
        /// <summary>
        /// Wraps _deviceNames, so consumers see every change to it but cannot modify it.
        /// </summary>
        private ReadOnlyObservableCollection<string> _readOnlyDeviceNamesCollection;

        private ObservableCollection<string> _deviceNames = new ObservableCollection<string>();

        private object _collectionLocker = new object();

        #endregion

        #region Constructors
        public DeviceModel(ModelRoot modelRoot) : base(modelRoot)
        {
            // The read-only wrapper and the change listener are both attached to the single
            // _deviceNames instance, which is never replaced.
            _readOnlyDeviceNamesCollection = new ReadOnlyObservableCollection<string>(_deviceNames);
            CompositeDisposable.Add(new CollectionChangedEventListener(_deviceNames, DeviceCollection_CollectionChanged));
            CompositeDisposable.Add(new EventListener<EventHandler<EventArgs>>(arg => Facade.EventDispatcher.DeviceDetectionComplete += arg,
                                                                    arg => Facade.EventDispatcher.DeviceDetectionComplete -= arg,
                                                                    EventDispatcher_DeviceDetectionComplete));
        }

        #endregion

        #region Properties
        public ReadOnlyObservableCollection<string> DeviceCollection { get { return _readOnlyDeviceNamesCollection; } }

        #endregion

        #region Methods
        private void DeviceCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null)
            {
                // C# locks are re-entrant, so taking _collectionLocker here again on the thread
                // that already holds it in UpdateDeviceCollection does not block.
                lock (_collectionLocker)
                    CollectionChanged(sender, e);
            }
        }
        private void EventDispatcher_DeviceDetectionComplete(object sender, EventArgs e)
        {
            UpdateDeviceCollection();
        }

        private void UpdateDeviceCollection()
        {
            // The facade is queried outside the lock; only the replacement of the list happens
            // under it.
            var devices = Facade.Current.GetDeviceNamesList();

            lock (_collectionLocker)
            {
                // A refresh clears the list and adds each name again in the facade's order, so
                // subscribers see one Reset followed by one Add per name, duplicates included.
                _deviceNames.Clear();
                foreach (var name in devices)
                {
                    _deviceNames.Add(name);
                }
            }
        }
        #endregion
    }
}
