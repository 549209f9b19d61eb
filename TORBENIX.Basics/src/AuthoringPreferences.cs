/*
 * Exposes the authoring settings as typed properties over a single preferences section. The
 * constructor registers a version-specific "Authoring" section, reads it, and only then lets the
 * properties use it. Most getters and setters pass straight through to that section's values.
 * Folder properties build paths by appending fixed subfolder names to the temporary or layout
 * directory, so several setters write the same stored value. SelectedLayout and
 * SimplePostVerification live in private fields and call WriteWhenChanged when set, UseHdOptimizer
 * is a plain auto-property, and changing either book type clears the authoring folder.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using TORBENIX.Basics.Xml;

namespace TORBENIX.Basics
{
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class AuthoringPreferences : Preferences
    {
        /// <summary>
        /// Assigned once in the constructor and dereferenced by nearly every property, so no
        /// property may be used before construction finishes.
        /// </summary>
        AuthoringSection Section;
        public AuthoringPreferences()
        {
            SetHeaderInfos("MCE TORBENIX Station", "MceTORBENIXStation");
            // The cast assumes AddSection returns an instance of the type passed as its last
            // argument; any other object would throw InvalidCastException here.
            Section = (AuthoringSection)Sections.AddSection("Authoring", "MCE TORBENIX Station ProjectStore Preferences", XmlType.AuthoringSection, PreferencesSection.SubType.VersionSpecific, typeof(AuthoringSection));
            ObjectSections.Add(Section);
            // Loads the stored values into the section so that later getters return persisted
            // settings instead of the section's initial values.
            Section.Read();
			// Uop.Init runs only when the current product target is Authoring; other products
			// construct the preferences without it.
			if (Types.Current.Target == ProductType.Authoring)
				Uop.Init();
        }

		#region public string OutputFolder

		public string OutputFolder
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Section.OutputDirectory.Value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Section.OutputDirectory.Value = value;
			}
		}
		#endregion

		#region public string TemporaryFolder

		public string TemporaryFolder
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Section.TemporaryDirectory.Value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Section.TemporaryDirectory.Value = value;
			}
		}

		#endregion

		#region public string OwnLayoutTemplatesFolder

		public string OwnLayoutTemplatesFolder
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The setter below writes the plain temporary folder, so setting "C:\T" and
				// reading back yields "C:\T\LayoutStyles\", not the value that was set.
				return TemporaryFolder + @"\LayoutStyles\";
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				TemporaryFolder = value;
			}
		}

		#endregion

		#region public string LayoutsFolder

		public string LayoutsFolder
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// With a layout directory of "D:\L" this returns "D:\L\AuthLayout\"; the trailing
				// backslash is what lets SelectedLayoutFolder append a layout name directly.
				return Section.LayoutDirectory.Value + @"\AuthLayout\";
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Stores the base layout directory, which GalleriesFolder and StylesFolder also
				// read and write, so setting any one of the three changes all of them.
				Section.LayoutDirectory.Value = value;
			}
		}

		#endregion

		#region public string GalleriesFolder

		public string GalleriesFolder
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Ends with a backslash because ButtonGalleryFolder and BackgroundGalleryFolder
				// append their subfolder names without a leading separator.
				return Section.LayoutDirectory.Value + @"\Galleries\";
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Section.LayoutDirectory.Value = value;
			}
		}

		#endregion

		#region public string ButtonGalleryFolder

		public string ButtonGalleryFolder
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// With a layout directory of "D:\L" this yields "D:\L\Galleries\ButtonGallery\".
				return GalleriesFolder + @"ButtonGallery\";
			}
		}

		#endregion

		#region public string BackgroundGalleryFolder

		public string BackgroundGalleryFolder
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GalleriesFolder + @"BackgroundGallery\";
			}
		}

		#endregion

		#region public string StylesFolder

		public string StylesFolder
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Uses the same "LayoutStyles" subfolder name as OwnLayoutTemplatesFolder, but
				// under the layout directory rather than the temporary one.
				return Section.LayoutDirectory.Value + @"\LayoutStyles\";
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Section.LayoutDirectory.Value = value;
			}
		}

		#endregion

		#region public string SelectedLayout

		public string SelectedLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _selectedLayout;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_selectedLayout = value;
				// WriteWhenChanged is called on every assignment, including one that repeats the
				// current value.
				WriteWhenChanged();
			}
		}

		#endregion

		#region public string SelectedLayoutFolder

		public string SelectedLayoutFolder
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// For layout "Blue" and directory "D:\L" this gives "D:\L\AuthLayout\Blue\"; a
				// null SelectedLayout concatenates as empty and yields "D:\L\AuthLayout\\".
				return LayoutsFolder + SelectedLayout + @"\";
			}
		}

		#endregion

		#region public string WriterDevice

		public string WriterDevice
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Section.BurnDevice.Value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Section.BurnDevice.Value = value;
			}
		}

		#endregion

		#region public bool ErrorWriterDevice

		public bool ErrorWriterDevice
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Section.ErrorWriterDevice.Value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Section.ErrorWriterDevice.Value = value;
			}
		}

		#endregion

		#region public int WriterInterface

		public int WriterInterface
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Section.BurnInterface.Value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Section.BurnInterface.Value = value;
			}
		}

		#endregion

		#region public bool ReduceWriteSpeed

		public bool ReduceWriteSpeed
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Section.ReduceBurnSpeed.Value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Section.ReduceBurnSpeed.Value = value;
			}
		}

		#endregion

		#region public bool NoLayerOptim

		public bool NoLayerOptim
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Section.NoLayerOptim.Value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Section.NoLayerOptim.Value = value;
			}
		}

		#endregion

		#region public int BookTypeSd

		public int BookTypeSd
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Section.BookTypeSd.Value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// The authoring folder is cleared only on a real change; assigning the current
				// value again leaves the folder and its contents alone.
				if (Section.BookTypeSd.Value != value)
				{
					Section.BookTypeSd.Value = value;
					// The section value is updated before clearing, so anything
					// ClearAuthoringFolder reads from these preferences already sees the new book
					// type.
					AuthoringController.Instance.ClearAuthoringFolder();
				}
			}
		}

		#endregion

		#region public int BookTypeHd

		public int BookTypeHd
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Section.BookTypeHd.Value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Same change-only rule as BookTypeSd: an unchanged value does not trigger
				// clearing the authoring folder.
				if (Section.BookTypeHd.Value != value)
				{
					Section.BookTypeHd.Value = value;
					AuthoringController.Instance.ClearAuthoringFolder();
				}
			}
		}

		#endregion

		#region public bool RemoveH264Filler

		public bool RemoveH264Filler
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Section.RemoveH264Filler.Value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Section.RemoveH264Filler.Value = value;
			}
		}

		#endregion

		#region public bool M2tsNewAudioPacketize

		public bool M2tsNewAudioPacketize
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Section.M2tsNewAudioPacketize.Value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Section.M2tsNewAudioPacketize.Value = value;
			}
		}

		#endregion

		#region public bool KeepSubtitle

		public bool KeepSubtitle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Section.KeepSubtitle.Value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Section.KeepSubtitle.Value = value;
			}
		}

		#endregion

		#region public bool ExportSubtitleSrt

		public bool ExportSubtitleSrt
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Section.ExportSubtitleSrt.Value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Section.ExportSubtitleSrt.Value = value;
			}
		}

		#endregion

		#region public bool ArchiveMetadata

		public bool ArchiveMetadata
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Section.ArchiveMetadata.Value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Section.ArchiveMetadata.Value = value;
			}
		}

		#endregion

		#region public bool WriteFingerprint

		public bool WriteFingerprint
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Section.WriteFingerprint.Value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Section.WriteFingerprint.Value = value;
			}
		}

		#endregion

		#region public bool ConsistentAr

		public bool ConsistentAr
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Section.ConsistentAr.Value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Section.ConsistentAr.Value = value;
			}
		}

		#endregion

		#region public bool PatchAc3

		public bool PatchAc3
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Section.PatchAc3.Value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Section.PatchAc3.Value = value;
			}
		}

		#endregion

		#region public int AutoChapterInterval

		public int AutoChapterInterval
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Section.AutoChapterInterval.Value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Section.AutoChapterInterval.Value = value;
			}
		}

		#endregion

		#region public int AutoChapterAmount

		public int AutoChapterAmount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Section.AutoChapterAmount.Value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Section.AutoChapterAmount.Value = value;
			}
		}

		#endregion

		#region public int BdAuthorModeIndex

		public int BdAuthorModeIndex
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Section.BdAuthorModeIndex.Value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Section.BdAuthorModeIndex.Value = value;
			}
		}

		#endregion

		#region public bool SimplePostVerification

		public bool SimplePostVerification
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _simplePostVerification;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_simplePostVerification = value;
				WriteWhenChanged();
			}
		}

		#endregion

		#region public bool UseDefectMngmt

		public bool UseDefectMngmt
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Section.BdExportDefectMngmt.Value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Section.BdExportDefectMngmt.Value = value;
			}
		}

		#endregion

		#region public bool UseBdConstraints

		public bool UseBdConstraints
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Section.BdExportFactoryConstraints.Value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Section.BdExportFactoryConstraints.Value = value;
			}
		}

		#endregion

		#region public bool UseBdUop

		public bool UseBdUop
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Section.BdExportUop.Value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Section.BdExportUop.Value = value;
			}
		}

		#endregion

        /// <summary>
        /// Not backed by the section, so this value is neither loaded by Section.Read nor stored
        /// through it; each new instance starts with false.
        /// </summary>
        public bool UseHdOptimizer { get; set; }

		#region public bool HightExportPrio

		public bool HightExportPrio
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Section.HightExportPrio.Value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Section.HightExportPrio.Value = value;
			}
		}

		#endregion

		#region public bool IgnoreEmptyWriter

		public bool IgnoreEmptyWriter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Section.IgnoreEmptyWriter.Value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Section.IgnoreEmptyWriter.Value = value;
			}
		}

		#endregion

		/// <summary>
		/// This field and the next start as null and false; Section.Read does not fill them, and
		/// their setters call WriteWhenChanged instead of writing a section value.
		/// </summary>
		string _selectedLayout;
		bool _simplePostVerification;
    }
}
