/*
 * Pairs a channel's info with an optional logo stream, taken either from a dictionary of logos
 * keyed by the channel's logo id or passed in directly. Both constructors reject a null channel
 * info with an ArgumentException.
 */
namespace Ixtevik.DTV_X.ViewModel {
    using System;
    using System.Collections.Generic;
    using Ixtevik.Common;
    using Ixtevik.DigitalTV;
    using Ixtevik.Tracer;
    using System.IO;
    using Model;
    using Ixtevik;

    public class ChannelInfoAndLogo {

        public ChannelInfoAndLogo(Ixtevik.DigitalTV.ChannelInfo chanInfo, Dictionary<uint, Stream> logo) {
            if (chanInfo == null) {
                throw new ArgumentException("can't construct ChannelInfoAndLog with null argument");
            }
            
            this.Info = chanInfo;
            if (logo != null) {
                try {
                    // A missing id throws KeyNotFoundException, which is caught and only traced as
                    // a warning, so LogoStream stays null; a null dictionary also leaves it null.
                    this.LogoStream = logo[chanInfo.ChannelServiceLogoId];
                } catch (KeyNotFoundException knfe) {
                    AppTrace.Warn(knfe.Message + "\nLogo of ChannelServiceLogoId=" + chanInfo.ChannelServiceLogoId.ToString() + " does not exist.", "ProgramListViewModel");
                }
            }
        }
        /// <summary>
        /// The stream is stored as given, and a null logoStream is accepted.
        /// </summary>
        public ChannelInfoAndLogo(Ixtevik.DigitalTV.ChannelInfo chanInfo, Stream logoStream) {
            if (chanInfo == null) {
                throw new ArgumentException("can't construct ChannelInfoAndLog with null argument");
            }
            this.Info = chanInfo;
            this.LogoStream = logoStream;
        }
        public Ixtevik.DigitalTV.ChannelInfo Info { get; private set; }
        public Stream LogoStream { get; private set; }

    }
}
