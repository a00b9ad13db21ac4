/*
 * Forwards playback, preview, program and reservation events from the facade's event dispatcher to
 * a singleton cognitive interface. Each handler builds a fresh CommonEventData from the sub-models
 * of ModelRoot.Instance and converts DigitalTV program, broadcast and reservation types into
 * cognitive-model types. It then calls LivePlay, LiveStop, FilePlay, FileStop or one of the
 * reservation calls. Two pieces of state link the handlers: PreviewDeviceId and _programInfoDic.
 * PreviewDeviceId is set on detection complete and preview start and cleared on preview stop,
 * while _programInfoDic holds the latest program per device, and together they decide when a
 * program change becomes a LivePlay. Enable only gates the outgoing calls, so this state is still
 * tracked while it is false.
 */
using Ixtevik.CognitiveModel;
using Ixtevik.MvvmToolkit.EventListeners;
using Ixtevik.STVXCognitive.Model.Adapters;
using System;
using System.Collections.Generic;

namespace Ixtevik.STVXCognitive.Model
{

    /// <summary>
    /// Receives the dispatcher events through the FunctionModel base (Facade, CompositeDisposable,
    /// PrintLog) and turns them into calls on _cognitive.
    /// </summary>
    public class CognitiveWrapperModel : FunctionModel
    {
        #region Constants
        /// <summary>
        /// Written to PreviewDeviceId when preview stops. ProgramUpdated compares device ids
        /// against PreviewDeviceId, so after a stop only an event for device id 0 would match.
        /// </summary>
        private const uint UNDEFINED_ID = 0;

        #endregion

        #region Fields
        /// <summary>
        /// Obtained once in the constructor from PixCognitiveRoot.Instance; every outgoing
        /// notification in this class goes through it.
        /// </summary>
        Ixtevik.CognitiveModel.Interface.IPixCognitive _cognitive;

        /// <summary>
        /// While false, handlers skip the calls on _cognitive, but ViewModeChanged and
        /// ProgramUpdated still update PreviewDeviceId and _programInfoDic so they are current when
        /// it turns true again.
        /// </summary>
        private bool _enable = true;

        /// <summary>
        /// Used only by ReservationUpdated, so reservation events are processed one at a time; the
        /// other handlers do not take it.
        /// </summary>
        private object _lockObject = new object();

        /// <summary>
        /// Latest ProgramInfo per device id, written by ProgramUpdated and read by the
        /// ViewModeChanged Start case; entries are replaced but never removed.
        /// </summary>
        private Dictionary<uint, Ixtevik.DigitalTV.ProgramInfo> _programInfoDic = new Dictionary<uint, Ixtevik.DigitalTV.ProgramInfo>();

        #endregion

        #region Constructors
        public CognitiveWrapperModel(ModelRoot modelRoot) : base(modelRoot)
        {
            // Each listener gets the add and remove actions for one dispatcher event and is kept
            // in CompositeDisposable, which ties the subscription's lifetime to that collection.
            CompositeDisposable.Add(new EventListener<EventHandler<ProgramUpdateEventArgs>>(arg => Facade.EventDispatcher.ProgramUpdated += arg,
                                                                                            arg => Facade.EventDispatcher.ProgramUpdated -= arg,
                                                                                            EventDispatcher_ProgramUpdated));
            CompositeDisposable.Add(new EventListener<EventHandler<ReservationEventArgs>>(arg => Facade.EventDispatcher.ReservationUpdated += arg,
                                                                                            arg => Facade.EventDispatcher.ReservationUpdated -= arg,
                                                                                            EventDispatcher_ReservationUpdated));
            CompositeDisposable.Add(new EventListener<EventHandler<ViewModeChangedEventArgs>>(arg => Facade.EventDispatcher.ViewModeChanged += arg,
                                                                                            arg => Facade.EventDispatcher.ViewModeChanged -= arg,
                                                                                            EventDispatcher_ViewModeChanged));
            CompositeDisposable.Add(new EventListener<EventHandler<FilePlayChangedEventArgs>>(arg => Facade.EventDispatcher.FilePlayChanged += arg,
                                                                                            arg => Facade.EventDispatcher.FilePlayChanged -= arg,
                                                                                            EventDispatcher_FilePlayChanged));
            CompositeDisposable.Add(new EventListener<EventHandler<EventArgs>>(arg => Facade.EventDispatcher.DeviceDetectionComplete += arg,
                                                                                            arg => Facade.EventDispatcher.DeviceDetectionComplete -= arg,
                                                                                            EventDispatcher_DeviceDetectionComplete));


            // The logger is assigned before Initialize so it is already in place when
            // initialization runs.
            _cognitive = Ixtevik.CognitiveModel.PixCognitiveRoot.Instance.IPixCognitive;
            _cognitive.LoggerHandle = modelRoot.Logger;
            _cognitive.Initialize(string.Empty, string.Empty);
        }

        #endregion

        #region Properties

        /// <summary>
        /// プレビュー中のデバイスID
        /// </summary>
        private uint PreviewDeviceId { get; set; }


        /// <summary>
        /// SetProperty raises change notification only through the base class; the handlers read
        /// this value on each event, so a change takes effect from the next event.
        /// </summary>
        public bool Enable
        {
            get { return _enable; }
            set { SetProperty(ref _enable, value); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Picks up a preview that was already running when detection finished; if nothing is
        /// previewing, PreviewDeviceId keeps its previous value.
        /// </summary>
        private void EventDispatcher_DeviceDetectionComplete(object sender, EventArgs e)
        {
            uint deviceId;
            if(Facade.Current.IsPreviewing(out deviceId))
                PreviewDeviceId = deviceId;
        }

        /// <summary>
        /// Logs every event, but sends nothing while Enable is false.
        /// </summary>
        private void EventDispatcher_FilePlayChanged(object sender, FilePlayChangedEventArgs e)
        {
            PrintLog($"Type:{e.Type}, ContentID:{e.ContentId}");

            if (!Enable)
                return;

            var eventData = CreateCommonEventData();

            switch(e.Type)
            {
                case FilePlayChangedType.Start:
                    // If the content lookup returns null, no FilePlay is sent.
                    var content = Facade.Current.GetContentInfo(e.ContentId);
                    if (content != null)
                    {
                        // Playback position comes from the event's StreamTime, and speed is always
                        // reported as normal (1.0).
                        var status = new Ixtevik.CognitiveModel.Stream()
                        {
                            Time = e.StreamTime,
                            Speed = 1.0,
                        };
                        // The numeric content id is sent as a string; service and program come
                        // from the content's ProgramInfo.
                        var streamData = new ContentData()
                        {
                            ContentId = content.ContentId.ToString(),
                            Service = new Service((uint)content.ProgramInfo.ServiceId, Convert(content.ProgramInfo.BroadcastTypes)),
                            Program = Convert(content.ProgramInfo)
                        };

                        _cognitive.FilePlay(eventData, status, streamData);
                    }
                    break;

                // Stop sends FileStop without any lookup; any other FilePlayChangedType is
                // ignored.
                case FilePlayChangedType.Stop:
                    _cognitive.FileStop(eventData);
                    break;
            }
        }

        /// <summary>
        /// Unlike FilePlayChanged, this handler has no early return on Enable, so PreviewDeviceId
        /// is updated even while disabled.
        /// </summary>
        private void EventDispatcher_ViewModeChanged(object sender, ViewModeChangedEventArgs e)
        {
            PrintLog($"Type:{e.Type}, DevID:{e.DeviceId}, EID:0x{e.EventId:X}");

            var eventData = CreateCommonEventData();

            switch (e.Type)
            {
                case ViewModeChangedType.Start:

                    // プレビュー中のデバイスIDをセットする。
                    PreviewDeviceId = e.DeviceId;

                    // 番組切替（同デバイス.同EID）
                    if (Enable && _programInfoDic.ContainsKey(e.DeviceId))
                    {
                        var info = _programInfoDic[e.DeviceId];
                        // LivePlay is sent only when the cached program for this device has the
                        // same event id as the preview. For example, cached 0x1234 and event
                        // 0x1234 gives LivePlay; a different id sends nothing here and relies on a
                        // later ProgramUpdated for that device.
                        if (info.EventId == e.EventId)
                        {
                            var content = new ContentData()
                            {
                                Service = new Service((uint)info.ServiceId, Convert(info.BroadcastTypes)),
                                Program = Convert(info)
                            };
                            _cognitive.LivePlay(eventData, CreateDefaultStatus(), content);
                        }
                    }
                    break;
                // Clears the preview device before LiveStop so that later ProgramUpdated events
                // stop producing LivePlay.
                case ViewModeChangedType.Stop:

                    // プレビュー中のデバイスIDをクリアする。
                    PreviewDeviceId = UNDEFINED_ID;

                    if (Enable)
                        _cognitive.LiveStop(eventData);
                    break;
            }
        }
        /// <summary>
        /// Caches the new program for the device in every case, then sends LivePlay only when
        /// enabled and the device is the one being previewed.
        /// </summary>
        private void EventDispatcher_ProgramUpdated(object sender, ProgramUpdateEventArgs e)
        {
            PrintLog($"DevID:{e.DeviceId}, PID:0x{e.ProgramId:X}, Name:{e.EventName}, Descriptor:{e.EventDescription}");

            // A null lookup leaves the cache unchanged and sends nothing.
            var info = Facade.Current.GetProgramInfo(e.ProgramId);
            if (info != null)
            {
                // 現在視聴中の番組情報の更新
                if (_programInfoDic.ContainsKey(e.DeviceId))
                    _programInfoDic[e.DeviceId] = info;
                else
                    _programInfoDic.Add(e.DeviceId, info);

                // 番組切替（EPG切り替えによるものを含む。同デバイス,異EID）
                if (Enable && PreviewDeviceId == e.DeviceId)
                {
                    // Live content has no ContentId, unlike the file-play case; only the service
                    // and program are sent.
                    var content = new ContentData()
                    {
                        Service = new Service((uint)info.ServiceId, Convert(info.BroadcastTypes)),
                        Program = Convert(info)
                    };
                    _cognitive.LivePlay(CreateCommonEventData(), CreateDefaultStatus(), content);
                }
            }
        }
        /// <summary>
        /// The whole body runs under _lockObject; the early return on Enable happens before the
        /// lock is taken.
        /// </summary>
        private void EventDispatcher_ReservationUpdated(object sender, ReservationEventArgs e)
        {
            if (!Enable)
                return;

            lock (_lockObject)
            {
            var eventData = CreateCommonEventData();

            // These stay null for Delete and for lookups that fail, and the Add/Update branch
            // below picks its call from which one is non-null.
            Ixtevik.DigitalTV.ReservationInfo info = null;
            Ixtevik.DigitalTV.ChannelInfo service = null;
            Ixtevik.DigitalTV.ProgramInfo program = null;
            
            // 予約情報詳細情報の取得（削除でない場合）
            if (e.Type != ReservationEventType.Delete)
            {
                // A null reservation or missing RecordParameter leaves all three locals null, so
                // Add or Update then sends nothing.
                info = Facade.Current.GetReservationInfo(e.ReservationId);
                if (info != null && info.RecordParameter != null)
                {
                    switch (info.RecordParameter.RecordType)
                    {
                        // Program reservations resolve TargetId as a program id, and service
                        // reservations resolve it as a service id.
                        case Ixtevik.DigitalTV.Type.RecordType.RECORD_P:
                            program = Facade.Current.GetProgramInfo(info.RecordParameter.TargetId);
                            break;
                        case Ixtevik.DigitalTV.Type.RecordType.RECORD_S:
                            service = Facade.Current.GetServiceInfo(info.RecordParameter.TargetId);
                            break;
                        case Ixtevik.DigitalTV.Type.RecordType.RECORD_E:
                            // For this record type the handler returns without sending any
                            // notification; leaving the lock block releases the lock.
                            return;
                        // Any other record type sets neither program nor service, so Add or Update
                        // sends nothing.
                        default:
                            break;
                    }
                }
            }
            switch (e.Type)
            {
                case ReservationEventType.Add:
                case ReservationEventType.Update:
                    // A program reservation is sent with the converted program, and the program's
                    // own service supplies the service.
                    if (program != null)
                    {
                        var info1 = new Ixtevik.CognitiveModel.Reservation()
                        {
                            ReservationId = e.ReservationId,
                            Service = new Service((uint)program.ServiceId, Convert(program.BroadcastTypes)),
                            Program = Convert(program)
                        };
                        _cognitive.ReservationEvent(Convert(e.Type), eventData, info1);
                    }
                    else if (service != null)
                    {
                        // info is non-null here because service is only set after the null check
                        // on info, and start time and duration come from the reservation itself.
                        var info2 = new Ixtevik.CognitiveModel.Reservation()
                        {
                            ReservationId = e.ReservationId,
                            StartTime = info.StartTime,
                            Duration = info.Duration,
                            Service = new Service((uint)service.ServiceId, Convert(service.BroadcastTypes))
                        };
                        _cognitive.ReservationCustom(Convert(e.Type), eventData, info2);
                    }
                    break;
                // Delete sends only the reservation id, since no details were looked up above.
                case ReservationEventType.Delete:
                    _cognitive.ReservationDeleted(eventData, new Ixtevik.CognitiveModel.Reservation() { ReservationId = e.ReservationId });
                    break;
            }
            }
        }
        /// <summary>
        /// Rebuilt on every call, so the device list, application, platform and user values are
        /// those current when the event is handled. It reads ModelRoot.Instance rather than the
        /// modelRoot passed to the constructor.
        /// </summary>
        private CommonEventData CreateCommonEventData()
        {
            var model = Ixtevik.STVXCognitive.Model.ModelRoot.Instance;
            var deviceNames = new List<DeviceName>();
            foreach (var name in model.DeviceModel.DeviceCollection)
            {
                deviceNames.Add(new DeviceName(name));
            }
            var platform = new Platform(model.PlatformModel.PlatformName, model.PlatformModel.PlatformVersion, model.PlatformModel.PlatformArchitecture);
            var app = new Application(model.CollaboAppModel.ApplicationName, model.CollaboAppModel.ApplicationVersion, platform);
            var user = new User(model.UserInfoModel.UserId, model.UserInfoModel.AreaCode);
            var eventData = new CommonEventData(app, deviceNames, user);

            return eventData;
        }

        private Status CreateDefaultStatus()
        {
            // Live play always reports this fixed window, video and audio status, whatever the
            // device's actual state.
            var window = new Window(1920, 1080, WindowState.ExtraSmall);
            var video = new Video(window);
            var audio = new Audio(100);

           return new Status(video, audio);           
        }

        /// <summary>
        /// Only Add and Update are passed in by ReservationUpdated, so OTHER is not produced on the
        /// shown paths.
        /// </summary>
        private Ixtevik.CognitiveModel.Type.UpdateType Convert(ReservationEventType type)
        {
            switch (type)
            {
                case ReservationEventType.Add:
                    return Ixtevik.CognitiveModel.Type.UpdateType.RESERVATION_ADD;
                case ReservationEventType.Update:
                    return Ixtevik.CognitiveModel.Type.UpdateType.RESERVATION_UPDATE;
                default:
                    return Ixtevik.CognitiveModel.Type.UpdateType.OTHER;
            }
        }
        /// <summary>
        /// Maps three broadcast types one to one, and every other value becomes Other.
        /// </summary>
        private Ixtevik.CognitiveModel.Broadcasting Convert(Ixtevik.DigitalTV.Type.BroadcastTypes type)
        {
            switch (type)
            {
                case Ixtevik.DigitalTV.Type.BroadcastTypes.ANALOG:
                    return Ixtevik.CognitiveModel.Broadcasting.Analog;
                case Ixtevik.DigitalTV.Type.BroadcastTypes.TERRESTRIAL:
                    return Ixtevik.CognitiveModel.Broadcasting.Terrestrial;
                case Ixtevik.DigitalTV.Type.BroadcastTypes.BSCS:
                    return Ixtevik.CognitiveModel.Broadcasting.Satelite;
                default:
                    return Ixtevik.CognitiveModel.Broadcasting.Other;
            }
        }

        /// <summary>
        /// Pairs each NibbleLevel1 entry with the NibbleLevel2 and UserNibble entries at the same
        /// index.
        /// </summary>
        private Ixtevik.CognitiveModel.Program Convert(Ixtevik.DigitalTV.ProgramInfo info)
        {
            var list = new List<Content>();
            var index = 0;
            if(info.EventContent != null && info.EventContent.NibbleLevel1 != null)
            {
                foreach (var item in info.EventContent.NibbleLevel1)
                {
                    // 0xFF is used where the parallel list is null or shorter. For example, three
                    // level-1 entries and one level-2 entry give nibble2 values [L2[0], 0xFF,
                    // 0xFF].
                    byte nibble2 = 0xFF;
                    byte userNibble = 0xFF;
                    if (info.EventContent.NibbleLevel2 != null && info.EventContent.NibbleLevel2.Count > index)
                        nibble2 = info.EventContent.NibbleLevel2[index];
                    if (info.EventContent.UserNibble != null && info.EventContent.UserNibble.Count > index)
                        userNibble = info.EventContent.UserNibble[index];

                    list.Add(new Content(item, nibble2, userNibble));
                    index++;
                }
            }
            // Extended items are copied in order as name/text pairs; a null ExtendItems gives an
            // empty list.
            var ext = new List<ExtendedEvent>();
            if(info.ExtendItems != null)
            {
                foreach( var item in info.ExtendItems)
                {
                    ext.Add(new ExtendedEvent(item.ItemName, item.ExtendText));
                }
            }
            // EventId and ParentalRate are cast to uint; null content or extended lists come
            // through as empty lists, never null.
            var program = new Ixtevik.CognitiveModel.Program()
            {
                EventId = (uint)info.EventId,
                StartTime = info.StartTime,
                Duration = info.Duration,
                FreeCaMode = info.FreeCAMode,
                ParentalRateing = (uint)info.ParentalRate,
                Name = info.EventName,
                Text = info.EventDescription,
                ContentsList = list,                
                ExtendedEventList = ext                
            };
            return program;
        }
        #endregion
    }
}
