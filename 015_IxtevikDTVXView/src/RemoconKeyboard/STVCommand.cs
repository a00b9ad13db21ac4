/*
 * Defines the routed events that stand for remote-control and keyboard commands. Each is a static,
 * read-only identifier registered with WPF once, when the class is first used. Every field comes
 * from the same private helper, so all events share one routing strategy, one handler signature
 * and one owner type. Other code raises an event by passing its identifier to RaiseEvent on an
 * element, and listens by passing the same identifier to AddHandler on that element or any
 * ancestor. Most commands exist only as a press event, and a subset also gets a separate key-up
 * event further down.
 */
using System.Windows;

namespace Ixtevik.DTV_X.View.RemoconKeyboard
{
    /// <summary>
    /// The class holds only static members and carries no per-instance state. Because it is
    /// internal, these identifiers can be reached only from inside this assembly.
    /// </summary>
    internal class STVCommand
    {
        /// <summary>
        /// Registers one event under the given name, with bubbling routing, the plain
        /// RoutedEventHandler signature (sender plus RoutedEventArgs) and this class as owner. WPF
        /// keys registrations on name plus owner type, so a name already used by another field
        /// makes registration throw. Since that happens inside a static initializer, it surfaces as
        /// a TypeInitializationException the first time any member is touched.
        /// </summary>
        private static RoutedEvent RegisterRoutedEvent(string name)
        {
            // Bubbling means an event raised on a button inside a panel inside a window reaches
            // handlers on the button first, then the panel, then the window. A handler that sets
            // Handled to true stops the climb for ordinary handlers, but listeners added with
            // handledEventsToo still run.
            return EventManager.RegisterRoutedEvent(name, 
                                                    RoutingStrategy.Bubble, 
                                                    typeof(RoutedEventHandler), 
                                                    typeof(STVCommand));
        }

        /// <summary>
        /// Static field initializers run in the order written, the first time the class is
        /// accessed, so every identifier below exists before any caller can read one. Each
        /// registered string is kept equal to its field name and must stay unique.
        /// </summary>
        public static readonly RoutedEvent RecordCommandInput = RegisterRoutedEvent("RecordCommandInput");

        public static readonly RoutedEvent FastForwardCommandInput = RegisterRoutedEvent("FastForwardCommandInput");

        public static readonly RoutedEvent RewindCommandInput = RegisterRoutedEvent("RewindCommandInput");

        public static readonly RoutedEvent SkipBackwardCommandInput = RegisterRoutedEvent("SkipBackwardCommandInput");

        public static readonly RoutedEvent SkipForwardCommandInput = RegisterRoutedEvent("SkipForwardCommandInput");

        public static readonly RoutedEvent PauseCommandInput = RegisterRoutedEvent("PauseCommandInput");

        public static readonly RoutedEvent PlayCommandInput = RegisterRoutedEvent("PlayCommandInput");

        /// <summary>
        /// The collabo pause and play events are registered apart from the plain Pause and Play
        /// events above, so a handler attached to one pair never receives the other.
        /// </summary>
        public static readonly RoutedEvent CollaboPauseCommandInput = RegisterRoutedEvent("CollaboPauseCommandInput");

        public static readonly RoutedEvent CollaboPlayCommandInput = RegisterRoutedEvent("CollaboPlayCommandInput");

        public static readonly RoutedEvent StopCommandInput = RegisterRoutedEvent("StopCommandInput");

        public static readonly RoutedEvent NetworkSelectionCommandInput = RegisterRoutedEvent("NetworkSelectionCommandInput");

        public static readonly RoutedEvent BackCommandInput = RegisterRoutedEvent("BackCommandInput");

        public static readonly RoutedEvent MoreCommandInput = RegisterRoutedEvent("MoreCommandInput");

        public static readonly RoutedEvent dCommandInput = RegisterRoutedEvent("dCommandInput");

        public static readonly RoutedEvent UpCommandInput = RegisterRoutedEvent("UpCommandInput");

        public static readonly RoutedEvent DownCommandInput = RegisterRoutedEvent("DownCommandInput");

        public static readonly RoutedEvent LeftCommandInput = RegisterRoutedEvent("LeftCommandInput");

        public static readonly RoutedEvent RightCommandInput = RegisterRoutedEvent("RightCommandInput");

        public static readonly RoutedEvent VolumeUpCommandInput = RegisterRoutedEvent("VolumeUpCommandInput");

        public static readonly RoutedEvent VolumeDownCommandInput = RegisterRoutedEvent("VolumeDownCommandInput");

        public static readonly RoutedEvent MuteCommandInput = RegisterRoutedEvent("MuteCommandInput");

        public static readonly RoutedEvent ChannelUpCommandInput = RegisterRoutedEvent("ChannelUpCommandInput");

        public static readonly RoutedEvent ChannelDownCommandInput = RegisterRoutedEvent("ChannelDownCommandInput");

        /// <summary>
        /// Number keys run from one to twelve, with zero declared after Asterisk, and each is a
        /// separate event. A listener that needs every digit must attach one handler per field,
        /// though all of them may point to the same method.
        /// </summary>
        public static readonly RoutedEvent Num1CommandInput = RegisterRoutedEvent("Num1CommandInput");

        public static readonly RoutedEvent Num2CommandInput = RegisterRoutedEvent("Num2CommandInput");

        public static readonly RoutedEvent Num3CommandInput = RegisterRoutedEvent("Num3CommandInput");

        public static readonly RoutedEvent Num4CommandInput = RegisterRoutedEvent("Num4CommandInput");

        public static readonly RoutedEvent Num5CommandInput = RegisterRoutedEvent("Num5CommandInput");

        public static readonly RoutedEvent Num6CommandInput = RegisterRoutedEvent("Num6CommandInput");

        public static readonly RoutedEvent Num7CommandInput = RegisterRoutedEvent("Num7CommandInput");

        public static readonly RoutedEvent Num8CommandInput = RegisterRoutedEvent("Num8CommandInput");

        public static readonly RoutedEvent Num9CommandInput = RegisterRoutedEvent("Num9CommandInput");

        public static readonly RoutedEvent Num10CommandInput = RegisterRoutedEvent("Num10CommandInput");

        public static readonly RoutedEvent Num11CommandInput = RegisterRoutedEvent("Num11CommandInput");

        public static readonly RoutedEvent Num12CommandInput = RegisterRoutedEvent("Num12CommandInput");

        /// <summary>
        /// Asterisk, zero and sharp are declared together; of the three, only zero has a key-up
        /// counterpart below.
        /// </summary>
        public static readonly RoutedEvent AsteriskCommandInput = RegisterRoutedEvent("AsteriskCommandInput");

        public static readonly RoutedEvent Num0CommandInput = RegisterRoutedEvent("Num0CommandInput");

        public static readonly RoutedEvent SharpCommandInput = RegisterRoutedEvent("SharpCommandInput");

        public static readonly RoutedEvent ClearCommandInput = RegisterRoutedEvent("ClearCommandInput");

        public static readonly RoutedEvent ThreeDigitsCommandInput = RegisterRoutedEvent("ThreeDigitsCommandInput");

        public static readonly RoutedEvent ChannelInfoCommandInput = RegisterRoutedEvent("ChannelInfoCommandInput");
        
        /// <summary>
        /// Each name with the Kbd prefix is a separate registration beside its unprefixed twin. So
        /// handlers for channel info, recorded list, reservation list, program schedule or menu
        /// must be attached to whichever of the two the raising code uses, or to both.
        /// </summary>
        public static readonly RoutedEvent KbdChannelInfoCommandInput = RegisterRoutedEvent("KbdChannelInfoCommandInput");

        public static readonly RoutedEvent BlueCommandInput = RegisterRoutedEvent("BlueCommandInput");

        public static readonly RoutedEvent RedCommandInput = RegisterRoutedEvent("RedCommandInput");

        public static readonly RoutedEvent GreenCommandInput = RegisterRoutedEvent("GreenCommandInput");

        public static readonly RoutedEvent YellowCommandInput = RegisterRoutedEvent("YellowCommandInput");

        public static readonly RoutedEvent EXT_2CommandInput = RegisterRoutedEvent("EXT_2CommandInput");

        public static readonly RoutedEvent RunCommandInput = RegisterRoutedEvent("RunCommandInput");

        public static readonly RoutedEvent TerminateCommandInput = RegisterRoutedEvent("TerminateCommandInput");

        public static readonly RoutedEvent SubAudioCommandInput = RegisterRoutedEvent("SubAudioCommandInput");

        public static readonly RoutedEvent DisplayCommandInput = RegisterRoutedEvent("DisplayCommandInput");

        public static readonly RoutedEvent ClosedCaptioningCommandInput = RegisterRoutedEvent("ClosedCaptioningCommandInput");

        public static readonly RoutedEvent RecordedListCommandInput = RegisterRoutedEvent("RecordedListCommandInput");

        public static readonly RoutedEvent KbdRecordedListCommandInput = RegisterRoutedEvent("KbdRecordedListCommandInput");

        public static readonly RoutedEvent ReservationListCommandInput = RegisterRoutedEvent("ReservationListCommandInput");

        public static readonly RoutedEvent KbdReservationListCommandInput = RegisterRoutedEvent("KbdReservationListCommandInput");

        public static readonly RoutedEvent ProgramScheduleCommandInput = RegisterRoutedEvent("ProgramScheduleCommandInput");

        public static readonly RoutedEvent KbdProgramScheduleCommandInput = RegisterRoutedEvent("KbdProgramScheduleCommandInput");

        public static readonly RoutedEvent MenuCommandInput = RegisterRoutedEvent("MenuCommandInput");

        public static readonly RoutedEvent KbdMenuCommandInput = RegisterRoutedEvent("KbdMenuCommandInput");

        public static readonly RoutedEvent ZoomCommandInput = RegisterRoutedEvent("ZoomCommandInput");

        public static readonly RoutedEvent ViewerMenuCommandInput = RegisterRoutedEvent("ViewerMenuCommandInput");

        /// <summary>
        /// The three broadcast selections are separate events rather than one event with a
        /// parameter. The shared helper fixes the handler to RoutedEventHandler, whose
        /// RoutedEventArgs carry only source and routing state, so the event identity itself is the
        /// only payload.
        /// </summary>
        public static readonly RoutedEvent TerrestrialBroadcastingCommandInput = RegisterRoutedEvent("TerrestrialBroadcastingCommandInput");

        public static readonly RoutedEvent BroadcastingSatelliteCommandInput = RegisterRoutedEvent("BroadcastingSatelliteCommandInput");

        public static readonly RoutedEvent CommunicationSatelliteCommandInput = RegisterRoutedEvent("CommunicationSatelliteCommandInput");

        public static readonly RoutedEvent EnterCommandInput = RegisterRoutedEvent("EnterCommandInput");

        public static readonly RoutedEvent SwitchViewerCommandInput = RegisterRoutedEvent("SwitchViewerCommandInput");

        public static readonly RoutedEvent SwitchMRmodeCommandInput = RegisterRoutedEvent("SwitchMRmodeCommandInput");

        public static readonly RoutedEvent HeadCommandInput = RegisterRoutedEvent("HeadCommandInput");

        public static readonly RoutedEvent TailCommandInput = RegisterRoutedEvent("TailCommandInput");

        /// <summary>
        /// These fixed skip events are distinct from the SkipBackward and SkipForward pair declared
        /// earlier, so a handler for one kind never fires for the other.
        /// </summary>
        public static readonly RoutedEvent SkipBackwardFixedCommandInput = RegisterRoutedEvent("SkipBackwardFixedCommandInput");

        public static readonly RoutedEvent SkipForwardFixedCommandInput = RegisterRoutedEvent("SkipForwardFixedCommandInput");

        public static readonly RoutedEvent BackChapterCommandInput = RegisterRoutedEvent("BackChapterCommandInput");

        public static readonly RoutedEvent NextChapterCommandInput = RegisterRoutedEvent("NextChapterCommandInput");

        public static readonly RoutedEvent ServiceSelectionCommandInput = RegisterRoutedEvent("ServiceSelectionCommandInput");

        /// <summary>
        /// The key-up events start here. They mirror only a subset of the press events: the four
        /// direction keys, this one, digits zero through twelve, Enter, Back and the four colour
        /// keys. Volume, channel, playback, asterisk, sharp and the rest have no key-up form in
        /// this class.
        /// </summary>
        public static readonly RoutedEvent dKeyupCommandInput = RegisterRoutedEvent("dKeyupCommandInput");

        public static readonly RoutedEvent UpKeyupCommandInput = RegisterRoutedEvent("UpKeyupCommandInput");

        public static readonly RoutedEvent DownKeyupCommandInput = RegisterRoutedEvent("DownKeyupCommandInput");

        public static readonly RoutedEvent LeftKeyupCommandInput = RegisterRoutedEvent("LeftKeyupCommandInput");

        public static readonly RoutedEvent RightKeyupCommandInput = RegisterRoutedEvent("RightKeyupCommandInput");

        /// <summary>
        /// Zero comes first among the key-up digits, although it follows Asterisk among the press
        /// events. Declaration order affects only the order of initialization, not routing, so
        /// reordering fields is harmless as long as every name stays unique.
        /// </summary>
        public static readonly RoutedEvent Num0KeyupCommandInput = RegisterRoutedEvent("Num0KeyupCommandInput");

        public static readonly RoutedEvent Num1KeyupCommandInput = RegisterRoutedEvent("Num1KeyupCommandInput");

        public static readonly RoutedEvent Num2KeyupCommandInput = RegisterRoutedEvent("Num2KeyupCommandInput");

        public static readonly RoutedEvent Num3KeyupCommandInput = RegisterRoutedEvent("Num3KeyupCommandInput");

        public static readonly RoutedEvent Num4KeyupCommandInput = RegisterRoutedEvent("Num4KeyupCommandInput");

        public static readonly RoutedEvent Num5KeyupCommandInput = RegisterRoutedEvent("Num5KeyupCommandInput");

        public static readonly RoutedEvent Num6KeyupCommandInput = RegisterRoutedEvent("Num6KeyupCommandInput");

        public static readonly RoutedEvent Num7KeyupCommandInput = RegisterRoutedEvent("Num7KeyupCommandInput");

        public static readonly RoutedEvent Num8KeyupCommandInput = RegisterRoutedEvent("Num8KeyupCommandInput");

        public static readonly RoutedEvent Num9KeyupCommandInput = RegisterRoutedEvent("Num9KeyupCommandInput");

        public static readonly RoutedEvent Num10KeyupCommandInput = RegisterRoutedEvent("Num10KeyupCommandInput");

        public static readonly RoutedEvent Num11KeyupCommandInput = RegisterRoutedEvent("Num11KeyupCommandInput");

        public static readonly RoutedEvent Num12KeyupCommandInput = RegisterRoutedEvent("Num12KeyupCommandInput");

        /// <summary>
        /// Enter and Back each have both a press and a key-up event. A listener that reacts to both
        /// must expect two raises per keystroke if the raising code sends both.
        /// </summary>
        public static readonly RoutedEvent EnterKeyupCommandInput = RegisterRoutedEvent("EnterKeyupCommandInput");

        public static readonly RoutedEvent BackKeyupCommandInput = RegisterRoutedEvent("BackKeyupCommandInput");

        public static readonly RoutedEvent BlueKeyupCommandInput = RegisterRoutedEvent("BlueKeyupCommandInput");

        public static readonly RoutedEvent RedKeyupCommandInput = RegisterRoutedEvent("RedKeyupCommandInput");

        public static readonly RoutedEvent GreenKeyupCommandInput = RegisterRoutedEvent("GreenKeyupCommandInput");

        /// <summary>
        /// Adding a command takes one line like this with a fresh name; the helper and static
        /// initialization handle registration. Raising and handling code must then reference the
        /// new field, because nothing links an event to its handlers by name alone.
        /// </summary>
        public static readonly RoutedEvent YellowKeyupCommandInput = RegisterRoutedEvent("YellowKeyupCommandInput");
    }
}
