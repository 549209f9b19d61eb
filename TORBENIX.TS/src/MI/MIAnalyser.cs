/*
 * Holds an audio track list and a nested class counting video and audio tracks, settable only
 * within this assembly.
 */
using TORBENIX.Projects;

namespace TORBENIX.TS.MI
{
    public class MIAnalyser
    {
        private AudioTrackList mi_tmp_audioList;

        public class MI_Tracks
        {
            public int NumVideoTracks { get; internal set; }
            public int NumAudioTracks { get; internal set; }
        }
    }
}
