/*
 * Holds one project: its name and type, its live tracks (VideoTracks, with Recording as the main
 * one), its root menu and its list of disk menus. The live objects are excluded from XML; what is
 * stored are the name lists VideoTrackFiles and MenuFiles, which UpdateForSave rebuilds before a
 * save and ProjectManager.Load turns back into objects. Each reference has its own lock, which
 * covers only swapping that reference, not changes to the lists it points to. The move methods
 * reorder tracks while keeping UI indices and the menu in step, and the clone methods copy the
 * project at different depths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml.Serialization;
using TORBENIX.Basics;
using TORBENIX.Projects.DiskMenus;
using Newtonsoft.Json;
namespace TORBENIX.Projects
{
	[XmlRoot]
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public partial class Project : ICloneable
	{
		private object lockRecording = new object();
		private VideoTrack _recording;
		private object lockVideoTracks = new object();
		private VideoTrackList _videoTracks;
		private object lockName = new object();
		private object lockVideoTrackFiles = new object();
		private object lockMenu = new object();
		private DiskMenu _menu;
		private MenuList _diskMenus;
		private object lockDiskMenus = new object();
		private object lockMenuFiles = new object();
		private string _version;
		private string[] _trackFiles;
		private string _name;
		private string[] _menuFiles;
		private Project.ProjectType _type;

		public Project()
		{
		}

		/// <summary>
		/// Fixed label texts for display; XmlIgnore keeps them out of XML output.
		/// </summary>
		[XmlIgnore]
		public string GuiName
		{
			get
			{
				return "Project name:";
			}
		}

		[XmlIgnore]
		public string GuiSizeMb
		{
			get
			{
				return "Project amount size:";
			}
		}

		[XmlIgnore]
		public string GuiAmountRecordings
		{
			get
			{
				return "Amount recordings:";
			}
		}

		[XmlIgnore]
		public string GuiAmountScreenshots
		{
			get
			{
				return "Amount screenshots:";
			}
		}

		[XmlIgnore]
		public string GuiAmountMenus
		{
			get
			{
				return "Amount menus:";
			}
		}

		[XmlIgnore]
		public string GuiLastSavedAt
		{
			get
			{
				return "Last saved:";
			}
		}

		/// <summary>
		/// TS counts only the main recording, 0 when there is none; DVD and BD ask the disk menu
		/// list, which must be set, as New and Load do.
		/// </summary>
		public long ProjectTargetSize(Project.TargetType target)
		{
			long result = 0L;
			switch (target)
			{
			case Project.TargetType.TS:
				if (this.Recording != null)
				{
					result = this.Recording.RealFileSize();
				}
				break;
			case Project.TargetType.DVD:
				result = this.DiskMenus.DVDSize();
				break;
			case Project.TargetType.BD:
				result = this.DiskMenus.BDSize();
				break;
			}
			return result;
		}

		[XmlIgnore]
		public long ProjectFileSize
		{
			get
			{
				// The sum starts from a fixed 200000, then adds each track file, its metadata file
				// and both disk sizes; every track needs a non-null RecordingMetadata here.
				long result = 200000L;
				if (this._recording != null)
				{
					result += this._recording.RealFileSize();
				}
				foreach (VideoTrack current in this._videoTracks)
				{
					result += current.RealFileSize();
					result += current.RecordingMetadata.RealFileSize();
				}
				result += this.DiskMenus.DVDSize();
				result += this.DiskMenus.BDSize();
				return result;
			}
		}

		[XmlIgnore]
		public string[] ScreenshotFiles
		{
			get
			{
				// Lists .png and .jpg files in BIN_PROJECT whose lowercased base name equals the
				// project name or starts with it plus an underscore: for project Trip,
				// trip_001.png and TRIP.jpg match, trips.png does not. The folder is listed anew
				// on each read.
				return (from f in new DirectoryInfo(ProjectManager.BIN_PROJECT).GetFiles()
				where (f.Extension.ToLower() == ".png" || f.Extension.ToLower() == ".jpg") && (
				Path.GetFileNameWithoutExtension(f.Name.ToLower()).StartsWith(this.Name.ToLower() + "_") ||
				Path.GetFileNameWithoutExtension(f.Name.ToLower()).ToLower().Equals(this.Name.ToLower())) 
				select f.FullName).ToArray<string>();
			}
		}

		[XmlIgnore]
		public VideoTrack Recording
		{
			get
			{
				object syncRoot = this.lockRecording;
				VideoTrack recording;
				lock (syncRoot)
				{
					recording = this._recording;
				}
				return recording;
			}
			set
			{
				object syncRoot = this.lockRecording;
				lock (syncRoot)
				{
					this._recording = value;
				}
			}
		}

		[XmlIgnore]
		public VideoTrackList VideoTracks
		{
			get
			{
				object syncRoot = this.lockVideoTracks;
				VideoTrackList videoTracks;
				lock (syncRoot)
				{
					videoTracks = this._videoTracks;
				}
				return videoTracks;
			}
			internal set
			{
				object syncRoot = this.lockVideoTracks;
				lock (syncRoot)
				{
					this._videoTracks = value;
				}
				// Renumbering only happens when a track is still marked -1, so a list whose
				// indices are all assigned keeps its values.
				if (this._videoTracks != null && this._videoTracks.Any((VideoTrack v) => v.UiVideoIndex == -1))
				{
					this._videoTracks.SetNewVideoIndices();
				}
			}
		}

		public void MoveVideoTrackInVideoTrackList(int fromIndex, Project.MoveDirection direction)
		{
			switch (direction)
			{
			case Project.MoveDirection.UP:
				// Range checks come first, so an out-of-range index never touches the menu. The
				// menu read is ProjectManager.Current's, not this project's, and
				// TryRemoveActionForVideoTrack removes the action as a side effect; when it fails
				// the tracks stay where they are.
				if (fromIndex > 0 && fromIndex < this.VideoTracks.Count &&
					(ProjectManager.Current.Menu.Actions.Count<MenuAction>() == 0u || ProjectManager.Current.Menu.Actions.TryRemoveActionForVideoTrack(fromIndex)))
				{
					VideoTrack item = this.VideoTracks.MoveUp(fromIndex);
					// After the move, the entry now at fromIndex gets UiAudioIndex fromIndex and
					// the returned item fromIndex - 1; for fromIndex 3 that is 3 and 2.
					// SetNewVideoIndices then renumbers the video indices.
					this.VideoTracks[fromIndex].UiAudioIndex = fromIndex;
					item.UiAudioIndex = fromIndex - 1;
					this.VideoTracks.SetNewVideoIndices();
					return;
				}
				break;
			case Project.MoveDirection.DOWN:
				if (fromIndex >= 0 && fromIndex + 1 < this.VideoTracks.Count && 
					(ProjectManager.Current.Menu.Actions.Count<MenuAction>() == 0u || ProjectManager.Current.Menu.Actions.TryRemoveActionForVideoTrack(fromIndex)))
				{
					VideoTrack item2 = this.VideoTracks.MoveDown(fromIndex);
					// Mirror of UP: for fromIndex 1 the entry now at 2 gets 2 and the returned
					// item gets 1.
					this.VideoTracks[fromIndex + 1].UiAudioIndex = fromIndex + 1;
					item2.UiAudioIndex = fromIndex;
					this.VideoTracks.SetNewVideoIndices();
				}
				break;
			default:
				return;
			}
		}

		public void MoveAudioTrack(int fromIndex, Project.MoveDirection direction)
		{
			switch (direction)
			{
			case Project.MoveDirection.UP:
				if (fromIndex > 0 && fromIndex < this.VideoTracks.Count)
				{
					// Swap by remove and insert: for fromIndex 2, the track at 1 gets UiAudioIndex
					// 2, the moved item gets 1 and is inserted at 1, pushing the other to 2. Video
					// indices are not renumbered here.
					VideoTrack item = this.VideoTracks[fromIndex];
					this.VideoTracks.RemoveAt(fromIndex);
					this.VideoTracks[fromIndex - 1].UiAudioIndex = fromIndex;
					item.UiAudioIndex = fromIndex - 1;
					this.VideoTracks.Insert(fromIndex - 1, item);
				}
				break;
			case Project.MoveDirection.DOWN:
				if (fromIndex >= 0 && fromIndex + 1 < this.VideoTracks.Count)
				{
					VideoTrack item2 = this.VideoTracks[fromIndex];
					this.VideoTracks.RemoveAt(fromIndex);
					this.VideoTracks[fromIndex].UiAudioIndex = fromIndex;
					item2.UiAudioIndex = fromIndex + 1;
					this.VideoTracks.Insert(fromIndex + 1, item2);
				}
				break;
			}
			// Runs for any index, also when the range check skipped the list change.
			this.Menu.MoveObjectFile(fromIndex, direction);
		}

		public void MoveOtherTrack(int fromIndex, Project.MoveDirection direction)
		{
			switch (direction)
			{
			case Project.MoveDirection.UP:
				if (fromIndex > 0 && fromIndex < this.VideoTracks.Count)
				{
					VideoTrack item = this.VideoTracks[fromIndex];
					this.VideoTracks.RemoveAt(fromIndex);
					// Only the moved track is marked AnotherTrack; UiAudioIndex values are left as
					// they are.
					item.AnotherTrack = true;
					this.VideoTracks.Insert(fromIndex - 1, item);
				}
				break;
			case Project.MoveDirection.DOWN:
				if (fromIndex >= 0 && fromIndex + 1 < this.VideoTracks.Count)
				{
					VideoTrack item2 = this.VideoTracks[fromIndex];
					this.VideoTracks.RemoveAt(fromIndex);
					item2.AnotherTrack = true;
					this.VideoTracks.Insert(fromIndex + 1, item2);
				}
				break;
			}
			this.Menu.MoveObjectFile(fromIndex, direction);
		}

		[XmlElement]
		public string Name
		{
			get
			{
				object syncRoot = this.lockName;
				string name;
				lock (syncRoot)
				{
					name = this._name;
				}
				return name;
			}
			set
			{
				object syncRoot = this.lockName;
				lock (syncRoot)
				{
					this._name = value;
				}
			}
		}

		[XmlElement]
		public string RealName
		{
			get
			{
				// TempDiskName wins while it is set; SaveAs sets it back to null after a
				// successful save.
				if (this.TempDiskName != null)
				{
					return this.TempDiskName;
				}
				return this.Name;
			}
		}

		[XmlIgnore]
		public string TempDiskName { get; set; }

		[XmlElement]
		public Project.ProjectType Type
		{
			get
			{
				return this._type;
			}
			set
			{
				this._type = value;
			}
		}

		[XmlElement]
		public string Version
		{
			get
			{
				return this._version;
			}
			set
			{
				this._version = value;
			}
		}

		/// <summary>
		/// Set by UpdateForSave; GetProjectList sorts projects by it, oldest first.
		/// </summary>
		[XmlElement]
		public long TimestampSaved { get; set; }

		/// <summary>
		/// Stored track names (GuiRecordingName) that Load matches against file base names, first
		/// in the project folder, then in MEDIA.
		/// </summary>
		[XmlArray(ElementName = "VideoTracks")]
		public string[] VideoTrackFiles
		{
			get
			{
				object syncRoot = this.lockVideoTrackFiles;
				string[] trackFiles;
				lock (syncRoot)
				{
					trackFiles = this._trackFiles;
				}
				return trackFiles;
			}
			set
			{
				object syncRoot = this.lockVideoTrackFiles;
				lock (syncRoot)
				{
					this._trackFiles = value;
				}
			}
		}

		[XmlIgnore]
		public DiskMenu Menu
		{
			get
			{
				object syncRoot = this.lockMenu;
				DiskMenu menu;
				lock (syncRoot)
				{
					menu = this._menu;
				}
				return menu;
			}
			set
			{
				object syncRoot = this.lockMenu;
				lock (syncRoot)
				{
					this._menu = value;
				}
			}
		}

		[XmlIgnore]
		public MenuList DiskMenus
		{
			get
			{
				object syncRoot = this.lockDiskMenus;
				MenuList diskMenus;
				lock (syncRoot)
				{
					diskMenus = this._diskMenus;
				}
				return diskMenus;
			}
			internal set
			{
				object syncRoot = this.lockDiskMenus;
				lock (syncRoot)
				{
					this._diskMenus = value;
				}
			}
		}

		/// <summary>
		/// Stored menu names that Load matches against .json file base names in the project folder.
		/// </summary>
		[XmlArray(ElementName = "DiskMenus")]
		public string[] MenuFiles
		{
			get
			{
				object syncRoot = this.lockMenuFiles;
				string[] menuFiles;
				lock (syncRoot)
				{
					menuFiles = this._menuFiles;
				}
				return menuFiles;
			}
			set
			{
				object syncRoot = this.lockMenuFiles;
				lock (syncRoot)
				{
					this._menuFiles = value;
				}
			}
		}

		public void UpdateForSave()
		{
			// Drops deletable actions bound to a track index past the end: with 3 tracks, an
			// action with TrackIndex 3 goes, one with -1 or 2 stays.
			List<MenuAction> list = this.Menu.Actions.Where((MenuAction a) => a.IsDeletable && a.TrackIndex != -1 && a.TrackIndex >= this.VideoTracks.Count).ToList<MenuAction>();
			while (list.Count > 0)
			{
				this.Menu.Actions.Remove(list[0]);
				list.Remove(list[0]);
			}
			// Fresh arrays on each save, in list order; VideoTracks, DiskMenus and Menu must all
			// be set.
			this.VideoTrackFiles = new string[this.VideoTracks.Count];
			for (int i = 0; i < this.VideoTracks.Count; i++)
			{
				this.VideoTrackFiles[i] = this.VideoTracks[i].GuiRecordingName;
			}
			this.MenuFiles = new string[this.DiskMenus.Count];
			for (int j = 0; j < this.DiskMenus.Count; j++)
			{
				this.MenuFiles[j] = this.DiskMenus[j].MenuName;
			}
			// The main recording's save time wins; otherwise the newest track time is taken; with
			// neither, the previous value stays.
			if (this.Recording != null)
			{
				this.TimestampSaved = this.Recording.TimestampSaved;
				return;
			}
			if (this.VideoTracks != null && this.VideoTracks.Count > 0)
			{
				this.TimestampSaved = (from t in this.VideoTracks
				select t.TimestampSaved).Max();
			}
		}

		public object Clone()
		{
			Project project = null;
			try
			{
				// The shallow copy shares every list with this project until its track list is
				// replaced below.
				project = (Project)this.MemberwiseClone();
				if (project.VideoTracks != null)
				{
					VideoTrackList videoTrackList = new VideoTrackList();
					try
					{
						foreach (VideoTrack current in project.VideoTracks)
						{
							// Times are read for tracks that have none yet, skipping audio tracks
							// and 3D recordings. A null Recording counts as not 3D.
							if (current.RecTimeStart == TimeSpan.MinValue && current.RecTimeEnd == TimeSpan.MinValue && (this.Recording == null || !this.Recording.Is3DRecording) && !current.UseAsAudioTrack)
							{
								// The list is still shared at this point, so the times read here
								// are stored on this project's own tracks too.
								current.GetTrackRecTimes();
							}
							// If a track throws, the catch logs the error, keeps the tracks cloned
							// so far and drops the rest.
							videoTrackList.Add((VideoTrack)current.Clone2());
						}
					}
					catch (Exception e)
					{
						Logger.ErrorLog(e);
					}
					project.VideoTracks = videoTrackList.Copy<VideoTrack>();
					project.VideoTracks.SetNewVideoIndices();
				}
				// The JSON round trip rebuilds the project so it shares no references with this
				// one; members JsonConvert cannot set come back as the constructor leaves them.
				// Any exception is logged and the last assigned value is returned: null, or the
				// shallow copy when the failure came later.
				string json = JsonConvert.SerializeObject(project);
				project = JsonConvert.DeserializeObject<Project>(json);
			}
			catch (Exception e)
			{
				Logger.ErrorLog(e);
			}
			return project;
		}

		public object Clone2()
		{
			// A shallow copy refreshed from the saved project file; it keeps sharing this
			// project's lists unless the file supplies new ones.
			Project project = (Project)this.MemberwiseClone();
			project.InitProjectListBaseInfos();
			return project;
		}

		public void InitProjectListBaseInfos()
		{
			try
			{
				// The path is lowercased: project Trip reads PROJECTS\trip\trip.json.
				string projectFile = Path.Combine(ProjectManager.PROJECTS, this.Name.ToLower() + "\\" + this.Name.ToLower() + ".json");
				if (File.Exists(projectFile))
				{
					string text = File.ReadAllText(projectFile);
					// A file passes when it starts with { or ends with }; other broken content
					// then fails in DeserializeObject and is logged by the catch, leaving this
					// project unchanged.
					if (string.IsNullOrWhiteSpace(text) || (!text.StartsWith("{") && !text.EndsWith("}")))
					{
						Logger.Log(string.Concat(new object[]
						{
							"InitProjectListBaseInfos: ",
							projectFile,
							" does not contain JSON. Last byte is ",
							(int)text[text.Length - 1],
							"\n",
							text
						}));
					}
					else
					{
						Project project = JsonConvert.DeserializeObject<Project>(text);
						this.VideoTrackFiles = project.VideoTrackFiles;
						this.MenuFiles = project.MenuFiles;
						this.TempDiskName = project.TempDiskName;
						this.Type = project.Type;
						this.TimestampSaved = project.TimestampSaved;
						// The project file names its tracks (VideoTrackFiles); the tracks and menus
						// themselves are stored apart and only Load reads them.
						if (project.VideoTracks != null)
						{
							this.VideoTracks = project.VideoTracks;
							// First throws on an empty track list; the catch logs it after the
							// fields above are already copied.
							this.Recording = this.VideoTracks.First<VideoTrack>();
							this.Menu = project.Menu;
							this.DiskMenus = project.DiskMenus;
						}
					}
				}
			}
			catch (Exception e)
			{
				Logger.ErrorLog(e);
			}
		}

		/// <summary>
		/// DiscSimple shares the value 2 with Disc, so the two compare equal as enum values.
		/// </summary>
		public enum ProjectType
		{
			[XmlEnum("All")]
			All,
			[XmlEnum("File")]
			File,
			[XmlEnum("Disc")]
			Disc,
			[XmlEnum("DiscSimple")]
			DiscSimple = 2
		}

		public enum TargetType
		{
			TS,
			DVD,
			BD
		}

		/// <summary>
		/// Direction for the move methods; UP moves a track toward index 0.
		/// </summary>
		public enum MoveDirection
		{
			UP,
			DOWN
		}
	}
}
