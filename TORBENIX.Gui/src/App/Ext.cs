using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TORBENIX.Basics;
using TORBENIX.Function;
using TORBENIX.Gui;
using TORBENIX.Gui._2Recordings;
using TORBENIX.Projects;

namespace App
{
    /// <summary>
    /// What the recording dialogs reach outside themselves: the player/recording callbacks, the
    /// recording settings and the customization settings. The program's start fills it.
    /// </summary>
    public static class Ext
    {
        public static VideoController VideoController;

        /// <summary>Recording settings (folders); may be null.</summary>
        public static RecordingSettings Settings;

        public static SettingFileStore SettingFile = new SettingFileStore();

        /// <summary>Name (without extension) of the file the player played last.</summary>
        public static string LastPlayedFileNameNoExt;

        public enum SettingCat
        {
            Customization
        }
    }

    /// <summary>
    /// The recording settings the dialogs read, by SettingsCmdRec.
    /// </summary>
    public class RecordingSettings
    {
        private readonly Dictionary<SettingsCmdRec, object> _values = new Dictionary<SettingsCmdRec, object>();

        public object Search(SettingsCmdRec key)
        {
            object value;
            return _values.TryGetValue(key, out value) ? value : null;
        }

        public void Set(SettingsCmdRec key, object value)
        {
            _values[key] = value;
        }
    }

    /// <summary>
    /// Customization values by name and category; sizeFontSize (Int32) defaults to 12.
    /// </summary>
    public class SettingFileStore
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>
        {
            { Ext.SettingCat.Customization + "/sizeFontSize", 12 }
        };

        public object Search(string name, Ext.SettingCat cat)
        {
            object value;
            return _values.TryGetValue(cat + "/" + name, out value) ? value : null;
        }

        public void Set(string name, Ext.SettingCat cat, object value)
        {
            _values[cat + "/" + name] = value;
        }
    }

    /// <summary>
    /// The recording side of the player: auto chapters for the open recording and UPnP downloads
    /// into the project.
    /// </summary>
    public class VideoController
    {
        /// <summary>Ids of the running download jobs (Scheduler).</summary>
        public readonly List<int> DownloadJobs = new List<int>();

        /// <summary>
        /// Sets chapters on the open project's recording: every spacing minutes, or amount chapters
        /// spread evenly; (0, 0) leaves them.
        /// </summary>
        public void CallbackAutoChapters(double spacing, int amount)
        {
            VideoTrack track = ProjectManager.Current != null ? ProjectManager.Current.Recording : null;
            if (track == null)
                return;
            List<double> seconds = AutoChapterTimes(track.Duration, spacing, amount);
            if (seconds == null)
                return;
            track.AutoChapterInterval = (int)spacing;
            track.AutoChapterAmount = amount;
            track.ChapterList.Clear();
            foreach (double s in seconds)
            {
                // Chapter start as a 90 kHz PTS offset from the recording's start.
                track.ChapterList.Add(new Chapter((long)(s * 90000), new Timestamp((long)(s * 1000))));
            }
            track.Save();
        }

        /// <summary>
        /// Chapter times in seconds for a recording of the given length; null when neither spacing
        /// (minutes) nor amount is set.
        /// </summary>
        private static List<double> AutoChapterTimes(double durationSeconds, double spacingMinutes, int amount)
        {
            var times = new List<double>();
            if (spacingMinutes > 0)
            {
                for (double s = 0; s < durationSeconds || s == 0; s += spacingMinutes * 60)
                    times.Add(s);
            }
            else if (amount > 0)
            {
                for (int i = 0; i < amount; i++)
                    times.Add(durationSeconds * i / amount);
            }
            else
            {
                return null;
            }
            return times;
        }

        /// <summary>
        /// Starts one FunctionUpnpDownload job per entry; a finished download joins the project as
        /// a recording that remembers its UPnP source.
        /// </summary>
        public void CallbackDownloadUpnpVideo(List<UpnpRecInfo> recList)
        {
            foreach (UpnpRecInfo info in recList)
            {
                UpnpRecInfo rec = info;
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(rec.DestFilename)));
                int id = Scheduler.Start("FunctionUpnpDownload", null, job => DownloadFinished(rec, (ITorbenixProcess)job),
                    rec.Url, rec.DestFilename, rec.TargetSize);
                DownloadJobs.Add(id);
            }
        }

        private void DownloadFinished(UpnpRecInfo rec, ITorbenixProcess job)
        {
            if (job.Status() != TorbenixProcessStatus.Done || !File.Exists(rec.DestFilename))
            {
                TORBENIX.Gui.Log.Error("UPnP download failed: " + rec.Url + " " + job.StatusMsg(), null);
                return;
            }
            foreach (VideoTrack track in ProjectManager.AddVideoTracks(rec.DestFilename))
            {
                track.UpnpUrl = rec.Url;
                track.UpnpName = rec.Name;
                track.UpnpDestFilename = rec.DestFilename;
                track.UpnpSize = rec.TargetSize;
            }
            if (Session.Instance.GetMainWindow() != null)
                Session.Instance.GetMainWindow().UcRecordings.ReInitGui();
        }
    }
}
