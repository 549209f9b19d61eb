/*
 * Declares a configuration section with DirectShow playback settings: one decoder name for each
 * video and audio format, a filter blacklist, a renderer type and two flags. Each property is
 * bound by its ConfigurationProperty attribute to a named key, and those strings are the names
 * that appear in the configuration file, so renaming one stops existing files from supplying that
 * value. DirectShowPreferences holds an instance of this section in its Section field.
 */
using System.Configuration;
#pragma warning disable

namespace TORBENIX.Basics
{
    using System;
    using System.Reflection;


    using System.Configuration;

    /// <summary>
    /// Read only section.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class DirectShowSection : ConfigurationSection
    {
        /// <summary>
        /// All six decoder keys share the same default name string, so a file that omits any of
        /// them yields that name rather than null or an empty string.
        /// </summary>
        [ConfigurationProperty("VideoH265Decoder",
                     DefaultValue = "MainConcept Decoder (default)")]
        public string VideoH265Decoder
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        [ConfigurationProperty("VideoH264Decoder",
                     DefaultValue = "MainConcept Decoder (default)")]
        public string VideoH264Decoder
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        [ConfigurationProperty("VideoMpegDecoder",
                     DefaultValue = "MainConcept Decoder (default)")]
        public string VideoMpegDecoder
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        [ConfigurationProperty("AudioAc3Decoder",
                     DefaultValue = "MainConcept Decoder (default)")]
        public string AudioAc3Decoder
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        [ConfigurationProperty("AudioAacDecoder",
                     DefaultValue = "MainConcept Decoder (default)")]
        public string AudioAacDecoder
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        [ConfigurationProperty("AudioMpegDecoder",
                     DefaultValue = "MainConcept Decoder (default)")]
        public string AudioMpegDecoder
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// This key holds a single string with no default, while DirectShowPreferences exposes
        /// FilterBlackList as a list of strings.
        /// </summary>
        [ConfigurationProperty("FilterBlackList")]
        public string FilterBlackList
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// When the key is absent the value is 1, not the int default of 0.
        /// </summary>
        [ConfigurationProperty("VideoRendererType", DefaultValue = 1)]
        public int VideoRendererType
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// An absent key reads as false; DirectShowPreferences exposes a property of the same name.
        /// </summary>
        [ConfigurationProperty("UseBitstreamForSpdif", DefaultValue = false)]
        public bool UseBitstreamForSpdif
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether directshow player should be initialized if audio module started. 
        /// </summary>
        [ConfigurationProperty("InitDirectShowPlayerStarted", DefaultValue = false)]
        public bool InitDirectShowPlayerStarted
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        /// <summary>
        /// Initializes a new instance of the DirectShowSection class.
        /// </summary>
        public DirectShowSection()
        {
            throw new ApplicationException();
        }
    }
}
