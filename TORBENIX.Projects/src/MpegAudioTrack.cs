/*
 * MPEG audio track with format, layer, MPEG ID and CRC fields serialized to XML and the Mp2 track
 * type set at construction. Tracks compare by language code alone, and ToString builds a
 * multi-line summary of channel mode, layer, bitrate mode, sample rate, CRC, language and bitrate.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;
using TORBENIX.Basics;

namespace TORBENIX.Projects
{
  public class MpegAudioTrack : AudioTrack
  {
    #region Serialization props/fields

    [XmlElement]
    public Mp2Format Format { get; set; }

    [XmlElement]
    public int Layer { get; set; }

    [XmlElement]
    public int MpegID { get; set; }

    [XmlElement]
    public bool CRC { get; set; }

    public enum Mp2Format
    {
      [XmlEnum("Mono")]
      Mono,
      [XmlEnum("SingleChannel")]
      SingleChannel,
      [XmlEnum("JointStereo")]
      JointStereo,
      [XmlEnum("DualChannel")]
      DualChannel,
      [XmlEnum("Stereo")]
      Stereo,
    }
    #endregion

    #region Constructor
    
    public MpegAudioTrack()
    {
      TrackType = Projects.TrackType.Mp2;
    }
    #endregion 

		#region ICloneable
    
    public override object Clone()
		{
			return (MpegAudioTrack)base.Clone();
		}

		#endregion

		#region IComparable

		/// <summary>
		/// The cast means comparing with any other type throws InvalidCastException.
		/// </summary>
		public override int CompareTo(object obj)
		{
			return LanguageCode.CompareTo(((MpegAudioTrack)obj).LanguageCode);
		}

		#endregion IComparable

    /// <summary>
    /// Entries follow the Mp2Format order, so an enum value cast to int indexes its name.
    /// </summary>
    private static readonly string[] channelModeMatrix = new string[5]
      { "Mono", "SingleChannel", "JointStereo", "DualChannel", "Stereo", };

		#region ToString

    public override string ToString()
    {

      string chMode;
      // A Format outside the five names makes the lookup throw; chMode then falls back to "???"
      // after a debug trace.
      try
      {
        chMode = channelModeMatrix[(int)Format];
      }
      catch (Exception ex)
      {
        Debug.WriteLine(ex.Message);
        chMode = "???";
      }

      // Lines are split with \r; bitrate is the first chunk's bitrate for constant-rate tracks and
      // 0 otherwise, and sample rate shows in kHz with one decimal, so 48000 prints as 48.0.
      return string.Format
      (
        CultureInfo.InvariantCulture,
        "{0} ({1}) [Layer={2}]\r{3}/{4:0.0}KHz/CRC={5}\r{6} @{7}bps",
        channelModeMatrix[(int)Format],
        chMode,
        Layer,
        ConstantBitrate ? "Constant" : "Variable",
        (float)(SampleRate / 1000.0),
        CRC,
        Language.Length > 0 ? Language : "??? ",
        !ConstantBitrate ? 0 : ChunkList.GetChunkAtOffset(0).Bitrate
      );
    }

    #endregion
  }
}
