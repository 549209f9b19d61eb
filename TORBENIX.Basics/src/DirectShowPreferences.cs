#pragma warning disable

namespace TORBENIX.Basics
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;


    /// <summary>
    /// Preferences for direct show.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class DirectShowPreferences : Preferences
    {
        #region Private Attributes

        /// <summary>
        /// Hold all the settings.
        /// </summary>
        private DirectShowSection Section;
        /// <summary>
        /// These backing fields cache values read from Section so they can be edited before Save
        /// writes them back.
        /// </summary>
        bool _disableMcHardwareAcceleration;
        int stopDirectShow;
        string _videoH264Decoder;
        string _videoMpegDecoder;
        string _audioAc3Decoder;
        string _audioAacDecoder;
        string _audioMpegDecoder;
        /// <summary>
        /// Initialized to an empty list, so the field starts non-null before any values are loaded.
        /// </summary>
        List<String> _filterBlackList = new List<String>();
        #endregion

        /// <summary>
        /// Initializes a new instance of the DirectShowPreferences class.
        /// </summary>
        public DirectShowPreferences()
        {
            throw new ApplicationException();
        }

        /// <summary>
        /// Gets or sets a value indicating whether dont use b video hardware acceleration.</summary>
        public bool DisableMcHardwareAcceleration
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether preview will be canceled on forced track.
        /// This option should be used with care as it may crash sony player.
        /// </summary>
        public bool ReOpenMainTrackAfterCutPreview { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether AC3 will be rendered using S/PDIF.
        /// This is required to use heavy mastering sound system.
        /// </summary>
        public bool UseBitstreamForSpdif
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether video renderer used to present image.
        /// </summary>
        public int VideoRendererType
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether directshow play, at end of the playlist, will be canceled .
        /// </summary>
        public int StopDirectShow
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets name of the decoder used for H265 passthru
        /// </summary>
        public string VideoH265DecoderSet
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets name of the decoder used for H264 passthru
        /// </summary>
        public string VideoH264DecoderSet
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets name of the decoder used for H264 passthru
        /// </summary>
        public string VideoH264Decoder
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets name of the decoder used for MPEG passthru
        /// </summary>
        public string VideoMpegDecoderSet
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets name of the decoder used for MPEG passthru
        /// </summary>
        public string VideoMpegDecoder
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets name of the decoder used for AC3 passthru
        /// </summary>
        public string AudioAc3DecoderSet
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets name of the decoder used for AC3 passthru
        /// </summary>
        public string AudioAc3Decoder
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets name of the decoder used for AAC passthru
        /// </summary>
        public string AudioAacDecoderSet
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets name of the decoder used for AAC passthru
        /// </summary>
        public string AudioAacDecoder
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets name of the decoder used for MPEG passthru
        /// </summary>
        public string AudioMpegDecoderSet
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets name of the decoder used for MPEG passthru
        /// </summary>
        public string AudioMpegDecoder
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether if dont use dolby (ac3) decoder.
        /// This forbid to use (english) dolby decoder for directshow. All other decoder could be used.
        /// There is several solutions to this problem: Europa Ac3 Decoder could be registered
        /// instead of dolby dll and so the use of correct Dolby dll could be performed;
        /// PowerDvd mst be uninstalled to use a lighter player.
        /// This problem occur only with Australian or european iso file,
        /// American one do not have this problem.
        /// </summary>
        public bool DontUseAc3Decoder
        {
            // An auto-property with no backing in Section, so this value lives only on this
            // object.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether init direct show player started by another application.
        /// </summary>
        public bool InitDirectShowPlayerStarted
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets the list of the filters which is not allowed for use.
        /// The list of the filters which is used to exclude filter which could cause some problem.
        /// </summary>
        public List<String> FilterBlackList
        {
            // The section stores the blacklist as a single string, while this exposes it as a
            // list. The two forms are converted between each other on load and on save.
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Save preferences.
        /// </summary>
        [Obfuscation(Exclude = false, ApplyToMembers = false, Feature = "-stringencryption")]
        public void Save()
        {
            // Writes the edited values back through Section so they persist.
            throw new ApplicationException();
        }
    }
}
