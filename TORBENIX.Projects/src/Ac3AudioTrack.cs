using System;
using System.Xml.Serialization;

namespace TORBENIX.Projects
{
  /// <summary>
  /// AC3 or E-AC3 track; the channel mode is read from the base Mode, and only the LFE flag and
  /// EAC3 are stored here.
  /// </summary>
  public class Ac3AudioTrack : AudioTrack
  {
    #region create AC3 Channel Guide

    /*
     to create AudioInfo, do this :

Channel Mode   Low Frequency Effect  Tag in "AudInfo"  Description
DD10                          Off                 DD10  One channel mono
DD20                          Off                 DD20  Two channel stereo
DD30                          Off                 DD30  Three channels LEFT CENTER RIGHT
DD21                          Off                 DD21  Left, Center, Right, Surround
DD31                          Off                 DD31  Left, Center, Right, LS, RS
DD22                          Off                 DD22  Left, Center, Right, L Surr, R Surr
DD32                          Off                 DD32  L, C, R, L Sr, R Sr, SW

DD11                           On                 DD11  left, right, LFE            
DD21                           On                 DD21  left, right, LFE, center
DD31                           On                 DD31  left, right, LFE, Surr
DD22                           On                 DD22  left, right, LFE, LSurr, RSurr
DD32                           On                 DD32  left, right, LFE, center, LSurr, RSurr


Channel Mode         Low Frequency Effect          Tag in "AudInfo" Description
DD11                  Off                          DD10             Multi channel dual mono, SPKO must be OFF, and PTR=1/0 default attenuation of one channel

DD11                  On                           DD11             Multi channel dual mono, SPKO must be OFF, and PTR=1/0 default attenuation of one channel


SPKO ignored for chanmode DD11, DD10 , DD20, DD30, DD21, DD31, DD22, DD32

Channel Mode      Low Frequency Effect  SPKO   Tag in "AudInfo"  Description
DD20                              Off    1    DD20              2/0L+2/0R = 4/0,  SPDIF output of 4 full-bandwidth PCM channels, but only of the front channels have speakers. Single dolby frame acts as two full bandwidth and two low bandwidth channels.

DD20                              Off    2    DD21              2/0L+3/0R = 5/0,  SPDIF output of 5 full-bandwidth PCM channels, but only of the front channels have speakers. LFE left unused, left, centre, right speakers

DD20                               On    1    DD21              2/0L+2/0R = 4/1,  SPDIF output of 4 full bandwidth PCM channels + 1 Lfe, but only of the front channels have speakers. Single dolby frame acts as two full bandwidth and two low bandwidth channels.

DD20                               On    2    DD22              2/0L+3/0R = 5/1,  SPDIF output of 5 full-bandwidth PCM channels + 1 Lfe, but only of the front channels have speakers. LFE left unused, left, centre, right speakers



DD30                              Off    1    DD20              3/0L+3/0R = 6/0,  SPDIF output of 6 full-bandwidth PCM channels, but only of the front channels have speakers. Single dolby frame acts as six low bandwidth channels.

DD30                              Off    2    DD30              SPDIF output of 3 full-bandwidth PCM channels, but only of the front channels have speakers. LFE left unused, left, centre, right speakers

DD30                               On    1    DD21              3/0L+3/0R = 6/0,  SPDIF output of 6 full-bandwidth PCM channels + 1 Lfe, but only of the front channels have speakers. Single dolby frame acts as six low bandwidth channels.

DD30                               On    2    DD31              SPDIF output of 3 full-bandwidth PCM channels + 1 Lfe, but only of the front channels have speakers. LFE left unused, left, centre, right speakers



DD21                              Off    1    DD20              3/1L+3/1R = 6/1,  SPDIF output of 6 full-bandwidth PCM channels, but only of the front channels have speakers. Single dolby frame acts as six low bandwidth channels, one serves as duplicate of Lsurr or Rsurr

DD21                               On    1    DD21              3/1L+3/1R = 6/1,  SPDIF output of 6 full-bandwidth PCM channels + 1 Lfe, but only of the front channels have speakers. Single dolby frame acts as six low bandwidth channels, one serves as duplicate of Lsurr or Rsurr

DD21                              Off    2    DD21              CL = L and CR = R, and spdif output of 5 full-bandwidth PCM channels, but only of the front channels have speakers. LFE left unused, left, centre, right1 speakers, duplicate of Lsurr or Rsurr

DD21                               On    2    DD22              CL = L and CR = R, and spdif output of 5 full bandwidth channels + 1 Lfe, but only of the front channels have speakers. LFE left unused, left, centre, right1 speakers, duplicate of Lsurr or Rsurr



DD31                              Off    1    DD31              3/1L+3/1R = 6/1,  spdif output of 6 full-bandwidth PCM channels, but only of the front channels have speakers. Single dolby frame acts as six low bandwidth channels, one serves as duplicate of the Surround channel

DD31                               On    1    DD31              3/1L+3/1R = 6/1,  IPC output of 6 full-bandwidth PCM channels + 1 Lfe, DS output of 3 full-bandwidth PCM channels  LFE left unused, one speaker or combination speaker surround 1+2/0 mixed to two.  Single dolby frame acts as six low bandwidth channels, one serves as duplicate of the Surround channel

DD31                              Off    2    DD31              spdif output of 6 full-bandwidth PCM channels. LFE left unused, left, centre, right1 speakers, and one decoded from the surround

DD31                               On    2    DD32              spdif output of 6 full-bandwidth PCM channels + 1 Lfe. LFE left unused, left, centre, right1 speakers, and one decoded from the surround



DD22                              Off    1    DD20              3/2L+3/2R = 6/2,  IPC and DS output of 6 full-bandwidth PCM channels. no speaker output (this config is not recommended for speaker output). Single dolby frame acts as six low bandwidth channels.

DD22                              Off    2    DD21              spdif output of 6 full-bandwidth PCM channels, but only of the front channels have speakers. LFE left unused, left, centre, right speakers, one decoded from either of the surround

DD22                               On    2    DD22              spdif output of 6 full-bandwidth PCM channels + 1 Lfe. LFE left unused, left, centre, right speakers, one decoded from either of the surround



DD32                              Off    1    DD31              3/2L+3/2R = 6/2,  spdif output of 6 full-bandwidth PCM channels, but only of the front channel+one surround have speakers. LFE left unused, left, centre, right1, one surround speakers. onedecoded from either of the surround sides

DD32                               On    1    DD31              3/2L+3/2R = 6/2,  IPC output of 6 full-bandwidth PCM channels + 1 Lfe, DS output of 3 full-bandwidth PCM channels,  LFE left unused, one speaker or combination speaker surround 1+2/0 mixed to two.  Single dolby frame acts as six low bandwidth channels, one serves as duplicate of one of the Surround channels


DD32                              Off    2    DD32              spdif output of 6 full-bandwidth PCM channels. LFE left unused, left, centre, right1 speakers, and one decoded from the surround

DD32                               On    2    DD32              spdif output of 6 full-bandwidth PCM channels + 1 Lfe. LFE left unused, left, centre, right1 speakers, 
         */

    #endregion

    public enum Ac3Mode
    {
      /// <summary>
      /// The numbers are the index into AudioFormatArea.channelModeMatrix: value n must match the
      /// string at position n, for example DD30 = 3 pairs with "DD30". Reordering one without the
      /// other breaks the mapping.
      /// </summary>
      [XmlEnum(Name = "DD11")]
      DD11 = 0,
      /// <summary>
      /// DD11 is 0 and DD10 is 1, so the numbering is not the sorted order of the names; keep each
      /// number as it is.
      /// </summary>
      [XmlEnum(Name = "DD10")]
      DD10 = 1,
      [XmlEnum(Name = "DD20")]
      DD20 = 2,
      [XmlEnum(Name = "DD30")]
      DD30 = 3,
      [XmlEnum(Name = "DD21")]
      DD21 = 4,
      [XmlEnum(Name = "DD31")]
      DD31 = 5,
      [XmlEnum(Name = "DD22")]
      DD22 = 6,
      [XmlEnum(Name = "DD32")]
      DD32 = 7,
    }

    /// <summary>
    /// XML stores SubOn and SubOff, not On and Off. Renaming the members leaves saved files
    /// readable only if the XmlEnum names stay as they are.
    /// </summary>
    public enum LfMode
    {
      /// <summary>
      /// Off is 0, so a new track and any XML without this element start with Ac3LfMode Off.
      /// </summary>
      [XmlEnum(Name = "SubOn")]
      On = 1,
      [XmlEnum(Name = "SubOff")]
      Off = 0
    }

    /// <summary>
    /// XmlSerializer writes only properties that have both a getter and a setter, so this get-only
    /// value is left out of the XML.
    /// </summary>
    [XmlElement]
    public Ac3Mode Ac3ChannelMode
    { get { return (Ac3Mode)Mode; } }

    /// <summary>
    /// Written as SubOn or SubOff; unlike Ac3ChannelMode, this one round-trips through XML.
    /// </summary>
    [XmlElement]
    public LfMode Ac3LfMode { get; set; }

    /// <summary>
    /// Marks an E-AC3 stream, not plain AC3.
    /// </summary>
    [XmlElement]
    public bool EAC3 { get; set; }

    public Ac3AudioTrack()
    {
      // Without this the track keeps the TrackType the base gives it.
      TrackType = Projects.TrackType.Ac3Audio;
    }

    public override object Clone()
    {
      // The cast needs base.Clone to create an object of the runtime type; otherwise it throws
      // InvalidCastException.
      Ac3AudioTrack result = (Ac3AudioTrack)base.Clone();
      // Copies only the members this class adds; Ac3ChannelMode needs no copy because it reads the
      // base Mode. A new member here must be copied here too.
      result.Ac3LfMode = Ac3LfMode;
      result.EAC3 = EAC3;
      return result;
    }

    /// <summary>
    /// Overrides CompareTo, as MpegAudioTrack does; obj must be an Ac3AudioTrack.
    /// </summary>
    public override int CompareTo(object obj)
    {
      // By language, then by PID.
      int result = string.Compare(LanguageCode, ((Ac3AudioTrack)obj).LanguageCode, StringComparison.Ordinal);
      // Ordinal, so "deu" and "DEU" differ and sort by character code, with no culture rules. A
      // null obj or another track type throws at the cast before this point. Equal codes leave the
      // order to the base comparison.
      return result != 0 ? result : base.CompareTo(obj);
    }

    public override string ToString()
    {
      // Example: EAC3, DD32, LFE on, Bitrate 448000, Samplingrate 48000 gives "E-AC3 DD32 LFE
      // 448000bps 48000Hz". With LFE off the empty slot leaves two spaces: "AC3 DD20  192000bps
      // 48000Hz". A Mode outside 0 to 7 prints as its number.
      return string.Format("{0} {1} {2} {3}bps {4}Hz", EAC3 ? "E-AC3" : "AC3", Ac3ChannelMode, Ac3LfMode == LfMode.On ? "LFE" : "", Bitrate, Samplingrate);
    }
  }

}
