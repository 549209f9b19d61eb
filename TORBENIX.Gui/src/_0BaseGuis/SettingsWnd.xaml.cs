/*
 * Edits the application's settings in a WPF dialog. Window_Loaded calls LoadSettings, which copies
 * stored values into the controls, fills the DirectShow decoder lists and snapshots the six path
 * boxes into private fields. Pressing OK runs CheckForValidFolders and then SaveSettings, which
 * writes every control back through Stuff and rebuilds the user-managed UPnP devices and
 * background scanner from the user device list. The folder buttons and the language, skin and
 * device add and remove handlers take effect at once, so Cancel only skips the remaining writes.
 * One shared _devicesTable backs both device list boxes, filtered either by manufacturer or by a
 * model search, and adding or removing a row also updates the HddVideoReader, HddVideoWriter and
 * VideoDeviceBase Udn slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using DVDRLabel;
using TORBENIX.AppLogic.Encoding;
using TORBENIX.AppLogic.GlobalSettings;
using TORBENIX.AppLogic.Helper;
using TORBENIX.AppLogic.Tools;
using TORBENIX.Conversion.CCExtract;
using TORBENIX.Function;
using TORBENIX.UPnP.GatewayDevice;
using TORBENIX.UPnP.MediaServerDevice;
using TORBENIX.UPnP.TvControlDevice;
using JetBrains.Annotations;
using Microsoft.Win32;
using global::Conversion.Utils;
using Projects;
using System.Runtime.CompilerServices;
using Function;
using TORBENIX.UPnP.Soap;
using TORBENIX.UPnP;

namespace TORBENIX.Gui._0BaseGuis
{
    /// <summary>
    ///     Settings dialog
    /// </summary>
    public partial class SettingsWnd
    {
        /// <summary>
        /// There are two start pages; the public startpage field below holds the chosen one and
        /// starts at Misc.
        /// </summary>
        public enum STARTPAGES
        {
            Misc,
            Path
        }

        public STARTPAGES startpage = STARTPAGES.Misc;

        #region variablen

        /// <summary>
        /// Both device list boxes are bound to views of this one table. The user list shows the
        /// whole table, and the device list shows a filtered view of it. Columns are added in the
        /// order UdnKey, LogoImage, ModelName, Palette, Manufacturer, and SaveSettings relies on
        /// that order when it reads row[0] as the Udn.
        /// </summary>
        private DataTable _devicesTable;
        /// <summary>
        /// Holds one row per distinct manufacturer string. Column 1, ManufacturerName, is the value
        /// that ReBuildDeviceList compares with the Manufacturer column of _devicesTable.
        /// </summary>
        private DataTable _manufacturerTable;
        /// <summary>
        /// Holds the last text passed to FilterData. BTN_AddUserDevice reapplies it after
        /// reordering rows, so the device list keeps the same search.
        /// </summary>
        private string _lastSearch;

        /// <summary>
        /// These are snapshots of the six path text boxes. LoadSettings fills them after reading
        /// the stored values, and RememberCurrPathes refreshes them before each folder dialog.
        /// SavePathes(true) copies them back into the boxes before writing.
        /// </summary>
        private string outputPath;
        private string projectPath;
        private string InterimPath;
        private string tempPath;
        private string authPath;
        private string tempAuthPath;

        #endregion variablen

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsWnd"/> class.
        /// </summary>
        public SettingsWnd()
        {
            InitializeComponent();
            // Controls are filled in Window_Loaded, not here, so constructing the window reads no
            // stored settings.
            Loaded += Window_Loaded;
            // Runs the UiStart plugin step with a new start object, once for each dialog instance.
            Tools.ExecHandler(Tools.PluginsToDo.UiStart, new start());
        }

        #endregion constructor

        #region Methods

        /// <summary>
        /// Rebuilds both tables from SsdpDevice.Devices and rebinds the list boxes. Each accepted
        /// SSDP device becomes one device row, tagged with the palette Router, Streaming or Tv
        /// according to its device type; devices of any other type are skipped. A manufacturer row
        /// is added only the first time a manufacturer name appears, so the combo box lists each
        /// manufacturer once.
        /// </summary>
        private void LoadDeviceList()
        {
            Logger.Get().Info("Write setting: Device type selection");

            _manufacturerTable = new DataTable();
            _manufacturerTable.Columns.Add("LogoImage", typeof(String));
            _manufacturerTable.Columns.Add("ManufacturerName", typeof(String));

            _devicesTable = new DataTable();
            _devicesTable.Columns.Add("UdnKey", typeof(String));
            _devicesTable.Columns.Add("LogoImage", typeof(String));
            _devicesTable.Columns.Add("ModelName", typeof(String));
            _devicesTable.Columns.Add("Palette", typeof(String));
            _devicesTable.Columns.Add("Manufacturer", typeof(String));

            // The search state is reset together with the tables, so an earlier filter is not
            // carried over to the new rows.
            _lastSearch = "";
            TB_search.Text = "";

            //upnpHack
            string upnpPath = @"pack://application:,,,/TORBENIX;component/Resources/";
            // HddVideoWriter.Upnp is only replaced when OutputModule.Ds and its HddDevice are both
            // set; otherwise it keeps what it held.
            if(OutputModule.Ds != null && OutputModule.Ds.HddDevice != null)
                HddVideoWriter.Upnp = new UpnpTorbenixPlay(upnpPath, OutputModule.Ds.HddDevice);


            //set device filter to avoid hdd recorder
            //this allows us to have different logos for one company
            foreach(SsdpDevice d in SsdpDevice.Devices)
            {
                // Only gateway devices go through the TR-064 check below. The media server and TV
                // control branches add rows unconditionally.
                if(d.DeviceType == GatewayDeviceV1.USN_GATEWAY_DEVICE)
                {
                    // A gateway that already has a TorbenixIdentifier is left out of both tables.
                    if (d.TorbenixIdentifier != null)
                        continue;

                    // FindTr064Devices is queried for this single device. Its result maps keys to
                    // URLs, and the query keeps the keys whose URL equals this device's
                    // LocationUrl.
                    Dictionary<string, string> fres = Tr64Utils.FindTr064Devices(new[] { d });
                    var searchResult = from r in fres
                                       where r.Value == d.LocationUrl
                                       select r.Key;
                    // With no matching entry the gateway is skipped, and no manufacturer row is
                    // added for it either.
                    if (searchResult.Count() == 0)
                        continue;

                    // Columns in order: UdnKey, LogoImage, ModelName, Palette and Manufacturer. The
                    // ModelName column receives the model number, and the logo path is the resource
                    // folder plus the model name.
                    _devicesTable.Rows.Add(d.UDN, upnpPath+d.ModelName, d.ModelNumber, "Router", d.Manufacturer);

                    // Looks up an existing manufacturer row by exact name. Escaping keeps a name
                    // containing an apostrophe inside the quoted literal, so it's becomes 'it''s'.
                    // A null Manufacturer becomes '' and matches only rows whose ManufacturerName
                    // is an empty string.
                    string s = _manufacturerTable.Select("ManufacturerName = '" + EscapeFilterValue(d.Manufacturer) + "'").Select(x=>x["LogoImage"].ToString()).FirstOrDefault();
                    // A null here means no row matched. A matching row always yields a string, so
                    // a manufacturer is added once no matter how many of its devices follow. The
                    // logo path uses d.ManufacturerName, while the lookup key and stored name use
                    // d.Manufacturer.
                    if (s == null)
                        _manufacturerTable.Rows.Add(upnpPath + d.ManufacturerName, d.Manufacturer);
                }
                else if(d.DeviceType == MediaServerDeviceV1.USN_MEDIA_SERVER_DEVICE)
                {
                    // Media servers get the Streaming palette, and the same first-time
                    // manufacturer check follows.
                    _devicesTable.Rows.Add(d.UDN, upnpPath+d.ModelName, d.ModelNumber, "Streaming", d.Manufacturer);

                    string s = _manufacturerTable.Select("ManufacturerName = '" + EscapeFilterValue(d.Manufacturer) + "'").Select(x => x["LogoImage"].ToString()).FirstOrDefault();
                    if (s == null)
                        _manufacturerTable.Rows.Add(upnpPath + d.ManufacturerName, d.Manufacturer);
                }
                else if(d.DeviceType == TvControlDeviceV1.USN_TV_CONTROL_DEVICE)
                {
                    // TV control devices get the Tv palette and the same manufacturer handling as
                    // the branches above.
                    _devicesTable.Rows.Add(d.UDN, upnpPath+d.ModelName, d.ModelNumber, "Tv", d.Manufacturer);

                    string s = _manufacturerTable.Select("ManufacturerName = '" + EscapeFilterValue(d.Manufacturer) + "'").Select(x => x["LogoImage"].ToString()).FirstOrDefault();
                    if (s == null)
                        _manufacturerTable.Rows.Add(upnpPath + d.ManufacturerName, d.Manufacturer);
                }
            }

            // The combo box lists the manufacturer rows. Selecting one raises
            // CB_deviceType_SelectionChanged, which filters the device list to that manufacturer.
            CB_deviceType.ItemsSource = new DataView(_manufacturerTable);

		    // Both lists are rebound to fresh views of the new table. The device list stays
		    // unfiltered here until a manufacturer is selected or search text is typed.
		    RefreshBindingUserDevices();
            RefreshBindingDevices();

            Logger.Get().Info("Write setting: Device list refresh");
        }

        /// <summary>
        /// Prepares a value for a single-quoted DataView filter literal by doubling each
        /// apostrophe. For example, it's becomes it''s. Null gives an empty string, so the caller
        /// compares against '' instead of failing on a null value.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Prepares a value for a LIKE pattern. The wildcards * and % and the brackets [ and ] are
        /// each wrapped in brackets so they match literally, and apostrophes are doubled for the
        /// literal. For example, 50%[x]'s becomes 50[%][[]x[]]''s, while plain letters and digits
        /// pass through unchanged.
        /// </summary>
        private static string EscapeLikeValue(string value)
        {
            if (value == null)
                return "";

            var sb = new StringBuilder();
            foreach (char c in value)
            {
                if (c == '*' || c == '%' || c == '[' || c == ']')
                    sb.Append('[').Append(c).Append(']');
                else if (c == '\'')
                    sb.Append("''");
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

	    /// <summary>
	    /// Binds the user list to the whole table in its current row order, with no filter or sort.
	    /// Index 0 in this list is therefore row 0 of the table, which BTN_AddUserDevice relies on
	    /// when it selects the moved row. Setting ItemsSource to null first makes the list drop its
	    /// old items before the new view is enumerated.
	    /// </summary>
	    private void RefreshBindingUserDevices()
	    {
            DataView dv = new DataView(_devicesTable);
	        LB_userDeviceList.ItemsSource = null;
            LB_userDeviceList.ItemsSource = dv.Cast<DataRowView>();
	    }

	    /// <summary>
	    /// Does the same for the device list, also without a filter. FilterData and
	    /// ReBuildDeviceList rebind this list with a filter instead.
	    /// </summary>
	    private void RefreshBindingDevices()
		{
            DataView dv = new DataView(_devicesTable);

            LB_deviceList.ItemsSource = null;
            LB_deviceList.ItemsSource = dv.Cast<DataRowView>();
        }

	    /// <summary>
	    /// A double-click with nothing selected does nothing. Otherwise it behaves like the remove
	    /// button for the selected entry.
	    /// </summary>
	    private void LB_userDeviceList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
	    {
	        if (LB_userDeviceList.SelectedIndex < 0)
	            return;

            BTN_RemoveUserDevice(sender, e);
	    }

	    /// <summary>
	    /// A double-click on a device behaves like the add button; with nothing selected it does
	    /// nothing.
	    /// </summary>
	    private void LB_deviceList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
            if (LB_deviceList.SelectedIndex < 0)
                return;

            BTN_AddUserDevice(sender, e);
		}

        /// <summary>
        /// Records the search first, so it is remembered even when the table does not exist yet.
        /// The device list is then rebound to rows whose ModelName column contains the text
        /// anywhere. That column is filled with the device's model number.
        /// </summary>
        private void FilterData(string search)
        {
            _lastSearch = search;

            if(_devicesTable == null)
                return;

            DataView ds = new DataView(_devicesTable);
            // A search of 7590 gives ModelName like '%7590%'. An empty search gives '%%', which
            // matches every row with a non-null ModelName. This filter replaces any manufacturer
            // filter that ReBuildDeviceList applied.
            String filter = "ModelName like '%" + EscapeLikeValue(search) + "%'";

            ds.RowFilter = filter;
            LB_deviceList.ItemsSource = null;
            LB_deviceList.ItemsSource = ds.Cast<DataRowView>();
        }

		/// <summary>
		/// Clears the focus visual style of both language buttons when the combo box receives
		/// keyboard focus.
		/// </summary>
		private void CB_langUsr_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			BTN_langGer.FocusVisualStyle = null;
			BTN_langEng.FocusVisualStyle = null;
		}

		/// <summary>
		/// Switches only when German is not already active, then sets the combo box to the matching
		/// index. The index is the numeric LangAbbr value, so the combo box items must follow the
		/// enum order. The resulting SelectionChanged sees that the language already matches and
		/// does nothing.
		/// </summary>
		private void BTN_langGer_Click(object sender, RoutedEventArgs e)
		{
			if (Lang.I().LangAbbr != LangAbbr.De)
				Lang.I().Switch(LangAbbr.De);
			CB_langUsr.SelectedIndex = (int)LangAbbr.De;
		}

		/// <summary>
		/// Same pattern as the German button, for English.
		/// </summary>
		private void BTN_langEng_Click(object sender, RoutedEventArgs e)
		{
			if (Lang.I().LangAbbr != LangAbbr.En)
				Lang.I().Switch(LangAbbr.En);
			CB_langUsr.SelectedIndex = (int)LangAbbr.En;
		}

		/// <summary>
		/// Casts the selected index straight to LangAbbr. Switch runs only when that differs from
		/// the current language, so the button handlers' index changes do not switch a second time.
		/// </summary>
		private void CB_langUsr_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (CB_langUsr.SelectedIndex != (int)Lang.I().LangAbbr)
				Lang.I().Switch((LangAbbr)CB_langUsr.SelectedIndex);
		}

		/// <summary>
		/// The two skin buttons are kept mutually exclusive, with the active skin's button
		/// disabled. Clicking the skin that is already active changes nothing.
		/// </summary>
		private void BTN_skinDark_Click(object sender, RoutedEventArgs e)
		{
			if (Skin.AcSkin != SkinType.Dark)
			{
				Skin.SwitchStyle(SkinType.Dark);
				BTN_skinDark.IsEnabled = false;
				BTN_skinLight.IsEnabled = true;
			}
		}

		/// <summary>
		/// Mirror of the dark skin handler: it switches to Light and swaps the two enabled states.
		/// </summary>
		private void BTN_skinLight_Click(object sender, RoutedEventArgs e)
		{
			if (Skin.AcSkin != SkinType.Light)
			{
				Skin.SwitchStyle(SkinType.Light);
				BTN_skinDark.IsEnabled = true;
				BTN_skinLight.IsEnabled = false;
			}
		}

        /// <summary>
        /// Copies stored values into every control, snapshots the path boxes and applies the
        /// manufacturer filter. Order matters for the decoder combo boxes:
        /// AddSystemDirectShowFilters adds their items before the later SetSelectedCbItem calls
        /// select stored names among them.
        /// </summary>
        private void LoadSettings()
		{
			// Shows the current language. If this changes the index, CB_langUsr_SelectionChanged
			// runs but does nothing, because the index already matches.
			CB_langUsr.SelectedIndex = (int)Lang.I().LangAbbr;

            Logger.Get().Info("Write setting: Highlight defines");

		    // An empty Highlighter is treated as the default definitions folder for this check
		    // only. If the folder in use does not exist, Highlighter is cleared instead of being
		    // set to the default.
		    string hP = string.IsNullOrEmpty(MeP.Highlighter) ? "../Data/TextEditorDefinitions/" : MeP.Highlighter;
		    if (!Directory.Exists(hP))
		        MeP.Highlighter = "";

			// Sets the skin buttons to match the active skin, as the click handlers do.
			if (Skin.AcSkin == SkinType.Dark)
			{
				BTN_skinDark.IsEnabled = false;
				BTN_skinLight.IsEnabled = true;
			}
			else
			{
				BTN_skinDark.IsEnabled = true;
				BTN_skinLight.IsEnabled = false;
			}

            Logger.Get().Info("Write setting: Renderer selection");
            Stuff.SetSelectedCbItem(VideoRendererType, Stuff.GetRegistryData(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryRenderer));

            CB_compSD.IsChecked = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryCompSd);
            CB_compHD.IsChecked = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryCompHd);

            // This must run before the CB_DSVD_ and CB_DSAD_ selections further down, because it
            // adds the items those selections pick from.
            AddSystemDirectShowFilters();

            CB_ReduceWriteSpeed.IsChecked       = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryWriteSpeedReduce);
            CB_IgnoreEmptyWriter.IsChecked      = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryIgnoreEmptyBurner);
            CB_ReOpenMainTrackAfterCutPreview.IsChecked = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryCuttingKey, VC.RegistryReOpenMainTrackAfterCutPreview);
            CB_IgnoreCorruptEncryptionFlags.IsChecked = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryCuttingKey, VC.RegistryIgnoreEncryptionFlagCorruption);
            Stuff.SetIndexOrDefault(CB_CompressTargetSizeOffset, Stuff.GetRegistryData(VC.CvKey, VC.RegistryCuttingKey, VC.RegistryCompressTargetSizeOffsetKey));
            CB_SkipTryToFindEndOfDeathAudioTracks.IsChecked = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryCuttingKey, VC.RegistryOmitTryToFindWherAudioTrackEnds);
            CB_UseBufferdReaderForErrScan.IsChecked = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryCuttingKey, VC.RegistryUseDirectDiskAccessForErrScan);
            CB_LargeGopForPreview.IsChecked = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryCuttingKey, VC.RegistryUseLargeGopForPreview);
            CB_extendedAnalysis.IsChecked = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryCuttingKey, VC.RegistryExtendedAnalysis);
            
            CB_ArciveMetadata.IsChecked         = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryArchiveXml);
            CB_DisableSendStats.IsChecked       = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryDefaultKey, "DisableSendStats");

            Stuff.SetSelectedCbItem(CB_HeaderSkip, Stuff.GetRegistryData(VC.CvKey, VC.RegistryDefaultKey, VC.RegistrySampleSkipHead));
            Stuff.SetSelectedCbItem(CB_FooterSkip, Stuff.GetRegistryData(VC.CvKey, VC.RegistryDefaultKey, VC.RegistrySampleSkipTail));

            // Passes 1 as the default argument for CB_FindRec; the writer interface combo box
            // below passes 2.
            Stuff.SetIndexOrDefault(CB_FindRec, Stuff.GetRegistryData(VC.CvKey, VC.RegistryRecKey, VC.RegistryRecSnap), 1);
            CB_AutoMergeRec.IsChecked           = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryRecKey, VC.RegistryRecMerge);
            CB_UseRecDate.IsChecked             = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryRecKey, VC.RegistryEpgPickDate);
            CB_UseFingerprint.IsChecked         = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryRecKey, VC.RegistryFingerprintOrderByFilename);
            CB_UseLongFilename.IsChecked        = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryRecKey, VC.RegistryFilenameUseLongDescription);
            int analysisIntensity;
            // A missing or non-numeric value leaves analysisIntensity at 0, which the clamp raises
            // to 50. The value is kept within 50..200, so 30 gives 50, 120 stays 120 and 500 gives
            // 200.
            int.TryParse(Stuff.GetRegistryData(VC.CvKey, VC.RegistryRecKey, VC.RegistryRecAnalyseIntensity), out analysisIntensity);
            SL_AnalysisIntensity.Value          = Math.Max(50, Math.Min(200, analysisIntensity));

            Stuff.SetIndexOrDefault(CB_ConvertAdToCut, Stuff.GetRegistryData(VC.CvKey, VC.RegistryCuttingKey, VC.RegistryConvertAdToCutKey));
            Stuff.SetIndexOrDefault(CB_ConvertErrToCut, Stuff.GetRegistryData(VC.CvKey, VC.RegistryCuttingKey, VC.RegistryConvertErrToCutKey));
            // These check boxes hold the DoNotKeep flags as stored, without inversion, and
            // SaveSettings writes them back the same way.
            CB_ConsistAr.IsChecked              = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryCuttingKey, VC.RegistryDoNotKeepConsistAR);
            CB_ConsistAudio.IsChecked           = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryCuttingKey, VC.RegistryDoNotKeepConsistAudio);
            CB_M2tsAudioRepack.IsChecked        = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryM2TsRepackAudioToAc3);
            CB_KeepSubtitle.IsChecked           = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryCuttingKey, VC.RegistrySubtitleMux);
            CB_CreateSrtSub.IsChecked           = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryCreateSrt);

            // The if/else has the same effect as assigning the returned bool to IsChecked
            // directly.
            if (Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryAuthoringKey, VC.RegistryLayerOpt))
                CB_LayerOpt.IsChecked = true;
            else
                CB_LayerOpt.IsChecked = false;
            CB_BdDefectMngmt.IsChecked = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryAuthoringKey, VC.RegistryBdMng);

            Stuff.SetSelectedCbItem(CoBo_SdBookType, Stuff.GetRegistryData(VC.CvKey, VC.RegistryAuthoringKey, VC.RegistryAuthoringSdCompat));
		    Stuff.SetSelectedCbItem(CoBo_HdBookType, Stuff.GetRegistryData(VC.CvKey, VC.RegistryAuthoringKey, VC.RegistryAuthoringHdCompat));
            Stuff.SetSelectedCbItem(CoBo_HdDiscMode, Stuff.GetRegistryData(VC.CvKey, VC.RegistryAuthoringKey, VC.RegistryAuthoringHdMode));

            CB_AddErrorLabel.IsChecked          = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryCuttingKey, VC.RegistryInsertErrorLabel);
            CB_AddEditedLabel.IsChecked         = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryCuttingKey, VC.RegistryShowCuttedMap);

			#region write

            Stuff.SetSelectedCbItem(CB_DSVD_H264, Stuff.GetRegistryData(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryFilterLavHd264));
            Stuff.SetSelectedCbItem(CB_DSVD_H265, Stuff.GetRegistryData(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryFilterLavHd265));
            Stuff.SetSelectedCbItem(CB_DSVD_PAL, Stuff.GetRegistryData(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryFilterLavSdPal));
            Stuff.SetSelectedCbItem(CB_DSAD_AC3, Stuff.GetRegistryData(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryFilterLavAudioAc3));
            Stuff.SetSelectedCbItem(CB_DSAD_AAC, Stuff.GetRegistryData(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryFilterLavAudioAac));
            Stuff.SetSelectedCbItem(CB_DSAD_MPEG, Stuff.GetRegistryData(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryFilterAudio));

		    // This option is read with Tools.GetAdfSetting rather than from the registry keys,
		    // with "false" as the default. Only the exact string "true" checks the box.
		    CB_useBitstreamForSpdif.IsChecked = Tools.GetAdfSetting("UseBitstreamForSpdif", "false") == "true";
		    Stuff.SetSelectedCbItem(CoBo_LogLevel, Stuff.GetRegistryData(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryLogLevel));
            // The stored bool is shown as index 1 for true and 0 for false. SaveSettings writes
            // back SelectedIndex != 0, so any index above 0 is stored as true.
            CB_ExpProcPrio.SelectedIndex        = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryCuttingKey, VC.RegistryCuttingHigherPriority) ? 1 : 0;
            // Inverted: the box is checked when the stored sync flag is false, and SaveSettings
            // stores the negation again.
            CB_DisableAudioVideoSync.IsChecked  = !Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryDefaultKey, VC.RegistrySyncAudioVideo);

            CB_HighExportPrio.IsChecked         = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryEncodingHigherPriority);
            CB_DisableMcHardwareAcceleration.IsChecked = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryPreviewMediaControlHardwareAcceleration);
		    // Also inverted: the box shows web contents as loaded when the stored disable flag is
		    // false.
		    CB_LoadWebContents.IsChecked		= !Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryCuttingKey, VC.RegistryDisableWebcontents);
			CB_upnpPagesLarge.IsChecked = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryDefaultKey, "UpnpPagesWithLogo");
            CB_SoftwareRenderer.IsChecked = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryDefaultKey, VC.RegistrySoftwareRenderer);
            // The check box is set from VC.TrueCoverAutostartup rather than from a registry read
            // in this method.
            CB_trueCoverAutoStartup.IsChecked   = VC.TrueCoverAutostartup;
            Stuff.SetSelectedCbItem(CoBoWriter, Stuff.GetRegistryData(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryDefaultBurner));
            // Passes 2 as the default argument for the writer interface. A change of index raises
            // CoBo_WriterInferface_SelectionChanged, which updates TXT_WriterInfo.
            Stuff.SetIndexOrDefault(CoBo_WriterInferface, Stuff.GetRegistryData(VC.CvKey, VC.RegistryAuthoringKey, VC.RegistryAuthoringWriterInterface), 2);
            #endregion write

            #region Projects

            Logger.Get().Info("Write setting: Projects");
            // Both project check boxes are enabled only when the project manager flag is stored as
            // on, matching what the CB_ProjectManager handlers do when it is toggled.
            CB_OpenLastProject.IsEnabled        = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryProjectKey, VC.RegistryProjectManagerEnabled);
            CB_OpenLastProject.IsChecked        = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryAutostartLastActiveProject);
            CB_AutoSave.IsEnabled               = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryProjectKey, VC.RegistryProjectManagerEnabled);
            CB_AutoSave.IsChecked               = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryDatabaseUpdateEnabled);

            // If this changes the box's state, the Checked or Unchecked handler runs. Unchecked
            // also clears CB_OpenLastProject and CB_AutoSave, so their loaded values do not
            // survive a disabled project manager.
            CB_ProjectManager.IsChecked = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryProjectKey, VC.RegistryProjectManagerEnabled);

            #endregion Projects

            #region Pathes

		    // When this ends up checked, CB_askForOutputPath_Checked disables the fixed output
		    // path panel.
		    CB_askForOutputPath.IsChecked = Stuff.GetRegistryDataBool(VC.CvKey, VC.RegistryPathKey, VC.RegistryAskOutpath);

            TB_outputPath.Text = Stuff.GetRegistryData(VC.CvKey, VC.RegistryPathKey, VC.RegistryOutPath);
			TB_InterimPath.Text = Stuff.GetRegistryData(VC.CvKey, VC.RegistryPathKey, VC.RegistryLogPath);
			TB_tempPath.Text = Stuff.GetRegistryData(VC.CvKey, VC.RegistryPathKey, VC.RegistrySystemTempPath);
			TB_projectPath.Text = Stuff.GetRegistryData(VC.CvKey, VC.RegistryPathKey, VC.RegistryProjectPath);
			TB_authPath.Text = Stuff.GetRegistryData(VC.CvKey, VC.RegistryPathKey, VC.RegistryAuthPath);
		    TB_tempAuthPath.Text = Stuff.GetRegistryData(VC.CvKey, VC.RegistryPathKey, VC.RegistryAuthTempPath);
			// Keeps the loaded paths in the fields so that SavePathes(true) can restore them
			// later.
			outputPath = TB_outputPath.Text;
			InterimPath = TB_InterimPath.Text;
			tempPath = TB_tempPath.Text;
			projectPath = TB_projectPath.Text;
			authPath = TB_authPath.Text;
		    tempAuthPath = TB_tempAuthPath.Text;
            Logger.Get().Info("Pathes loaded");
            #endregion Pathes

            // Applies the manufacturer filter. It returns at once when no manufacturer is selected
            // or the device table was never built.
            ReBuildDeviceList();

            Logger.Get().Info("Loaded: The settings");
        }

        /// <summary>
        /// Builds VC.FilterCollection and fills the three video and three audio decoder combo boxes
        /// with the names from its KeyT and KeyA lists. Optional entries are added only when the
        /// matching availability flag is set after RenderfileForLavPresence, so that call must come
        /// before the checks. Any exception is logged and ends the method, which can leave the
        /// combo boxes partly or wholly filled.
        /// </summary>
        private void AddSystemDirectShowFilters()
        {
            try
            {
                Logger.Get().Info("Write setting: FilterManagement");
                // Replaces the previous collection each time settings are loaded.
                VC.FilterCollection = FilterManagement.GetCollections();
                // Adds the software MPEG-2 decoder entry with an empty second argument and a fixed
                // GUID.
                VC.FilterCollection.Add(FilterManagement.UseSoftwareMpeg2DecoderText, "", new Guid("{7e09707a-a12d-4f9b-9866-0362a402b5c0}"));
                // A new GraphBuilder is assigned before RenderfileForLavPresence, which is called
                // with an empty path. The availability flags are read only after that call.
                Mpeg2DemultiplexerConfiguration.Graph = new GraphBuilder();
                Mpeg2DemultiplexerConfiguration.RenderfileForLavPresence(@"");
                Logger.Get().Info("Write setting: FilterManagement loaded");

                // Each flag adds its own set of parameters; a false flag adds nothing for that
                // format.
                if (Mpeg2DemultiplexerConfiguration.AdvancedHd264Available) 
                    VC.FilterCollection.AddRangeToFilterParameters(FilterManagement.Advanced264hd);
                if (Mpeg2DemultiplexerConfiguration.AdvancedHd265Available) 
                    VC.FilterCollection.AddRangeToFilterParameters(FilterManagement.Advanced265hd);
                if (Mpeg2DemultiplexerConfiguration.AdvancedSdPalAvailable)
                    VC.FilterCollection.AddRangeToFilterParameters(FilterManagement.AdvancedPalSd);
                if (Mpeg2DemultiplexerConfiguration.BufferedAc3Available) 
                    VC.FilterCollection.AddRangeToFilterParameters(FilterManagement.AdvancedAc3);
                if (Mpeg2DemultiplexerConfiguration.AdvancedAacAvailable)
                    VC.FilterCollection.AddRangeToFilterParameters(FilterManagement.AdvancedAac);

                // These two ranges are added whatever the flags are.
                VC.FilterCollection.AddRangeToFilterParameters(FilterManagement.Mpeg2Audio);
                VC.FilterCollection.AddRangeToFilterParameters(FilterManagement.Ac3Hd);

                ComboBox[] cbs1 = { CB_DSVD_H264, CB_DSVD_H265, CB_DSVD_PAL};
			    ComboBox[] cbs2 = { CB_DSAD_AC3, CB_DSAD_AAC, CB_DSAD_MPEG};
                // Every video combo box receives every KeyT name in collection order, and each
                // audio combo box likewise receives every KeyA name. The items are appended to
                // whatever the boxes already hold.
                foreach (ComboBox cb in cbs1)
                    foreach (DShowParameters key in VC.FilterCollection.KeyT)
                        cb.Items.Add(key.DShowName);

                foreach (ComboBox cb in cbs2)
                    foreach (DShowParameters key in VC.FilterCollection.KeyA)
                        cb.Items.Add(key.DShowName);
            }
            catch(Exception)
			{
				// The message text is fixed and does not include the exception.
				Logger.Get().Error(@"'Datenstrom->Allgemein' could not be configured");
			}
		}

		/// <summary>
		/// Gives the clicked image keyboard focus. The cast throws if the sender is not an Image.
		/// </summary>
		private void DeviceInfo_MouseDown(object sender, MouseButtonEventArgs e)
		{
			var img = (System.Windows.Controls.Image)sender;
			img.Focus();
		}

		/// <summary>
		/// Writes every control back to storage and then rebuilds the user-managed device list from
		/// the user list box. SavePathes(false) runs first, so paths and the folders derived from
		/// them are stored before any other setting.
		/// </summary>
		private void SaveSettings()
		{
			//save all, may override selected path
			SavePathes(false);

            // The language index is stored as its number and then applied. Switch runs here even
            // when the language is unchanged, unlike in the handlers above.
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryLang, CB_langUsr.SelectedIndex.ToString());
			Lang.I().Switch((LangAbbr)CB_langUsr.SelectedIndex);
			// On save, Highlighter is always set to the default definitions folder, whatever
			// LoadSettings left in it, and that value is stored under RegistryEditor.
			MeP.Highlighter = "../Data/TextEditorDefinitions/";
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryEditor, MeP.Highlighter);

            Stuff.SetRegistryData(VC.CvKey, VC.RegistryRecKey, VC.RegistryRecSnap, CB_FindRec.SelectedIndex.ToString());
            Stuff.SetRegistryDataBool(VC.CvKey, VC.RegistryRecKey, VC.RegistryRecMerge, CB_AutoMergeRec.IsChecked == true);
            Stuff.SetRegistryDataBool(VC.CvKey, VC.RegistryRecKey, VC.RegistryRecMerge, CB_AutoMergeRec.IsChecked == true);

            // The slider value is truncated to an int, so 123.7 is stored as 123. LoadSettings
            // clamps it back into 50..200.
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryRecKey, VC.RegistryRecAnalyseIntensity, ((int)SL_AnalysisIntensity.Value).ToString());

            // Combo box choices are stored as their SelectedIndex, so reordering items in the
            // markup changes what the stored values mean.
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryCuttingKey, VC.RegistryConvertAdToCutKey, CB_ConvertAdToCut.SelectedIndex);
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryCuttingKey, VC.RegistryConvertErrToCutKey, CB_ConvertErrToCut.SelectedIndex);
            Stuff.SetRegistryDataBool(VC.CvKey, VC.RegistryCuttingKey, VC.RegistryReOpenMainTrackAfterCutPreview, CB_ReOpenMainTrackAfterCutPreview.IsChecked == true);
            Stuff.SetRegistryDataBool(VC.CvKey, VC.RegistryCuttingKey, VC.RegistryIgnoreEncryptionFlagCorruption, CB_IgnoreCorruptEncryptionFlags.IsChecked == true);
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryCuttingKey, VC.RegistryCompressTargetSizeOffsetKey, CB_CompressTargetSizeOffset.SelectedIndex);
            Stuff.SetRegistryDataBool(VC.CvKey, VC.RegistryCuttingKey, VC.RegistryOmitTryToFindWherAudioTrackEnds, CB_SkipTryToFindEndOfDeathAudioTracks.IsChecked == true);
            Stuff.SetRegistryDataBool(VC.CvKey, VC.RegistryCuttingKey, VC.RegistryUseDirectDiskAccessForErrScan, CB_UseBufferdReaderForErrScan.IsChecked == true);
            Stuff.SetRegistryDataBool(VC.CvKey, VC.RegistryCuttingKey, VC.RegistryUseLargeGopForPreview, CB_LargeGopForPreview.IsChecked == true);
            Stuff.SetRegistryDataBool(VC.CvKey, VC.RegistryCuttingKey, VC.RegistryExtendedAnalysis, CB_extendedAnalysis.IsChecked == true);
            Stuff.SetRegistryDataBool(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryArchiveXml, CB_ArciveMetadata.IsChecked == true);
            Stuff.SetRegistryDataBool(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryCreateSrt, CB_CreateSrtSub.IsChecked == true);
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryDefaultKey, VC.RegistrySampleSkipHead, CB_HeaderSkip.SelectedIndex);
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryDefaultKey, VC.RegistrySampleSkipTail, CB_FooterSkip.SelectedIndex);
            Stuff.SetRegistryDataBool(VC.CvKey, VC.RegistryDefaultKey, "DisableSendStats", CB_DisableSendStats.IsChecked == true);

            // Subtitle muxing is written as 1 or 0, while the neighbouring flags are written as
            // bools.
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryCuttingKey, VC.RegistrySubtitleMux, CB_KeepSubtitle.IsChecked == true ? 1 : 0);
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryCuttingKey, VC.RegistryShowCuttedMap, CB_AddEditedLabel.IsChecked == true);
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryCuttingKey, VC.RegistryInsertErrorLabel, CB_AddErrorLabel.IsChecked == true);
            // Stored inverted, matching the inversion in LoadSettings.
            Stuff.SetRegistryDataBool(VC.CvKey, VC.RegistryCuttingKey, VC.RegistryDisableWebcontents, CB_LoadWebContents.IsChecked != true);
            Stuff.SetRegistryDataBool(VC.CvKey, VC.RegistryDefaultKey, "UpnpPagesWithLogo", CB_upnpPagesLarge.IsChecked == true);

            // These store the selected decoder name text, the DShowName that was added as the
            // item. With nothing selected, SelectedValue is null and the cast passes null on.
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryFilterLavHd264, (string)CB_DSVD_H264.SelectedValue);
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryFilterLavHd265, (string)CB_DSVD_H265.SelectedValue);
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryFilterLavSdPal, (string)CB_DSVD_PAL.SelectedValue);
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryFilterLavAudioAc3, (string)CB_DSAD_AC3.SelectedValue);
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryFilterLavAudioAac, (string)CB_DSAD_AAC.SelectedValue);
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryFilterAudio, (string)CB_DSAD_MPEG.SelectedValue);
            // Written back through the same ADF setting that LoadSettings reads, as "true" or
            // "false".
            Tools.SetAdfSetting("UseBitstreamForSpdif", CB_useBitstreamForSpdif.IsChecked == true ? "true" : "false");

            Stuff.SetRegistryData(VC.CvKey, VC.RegistryDefaultKey, VC.RegistrySoftwareRenderer, CB_SoftwareRenderer.IsChecked == true);
            // Stored under the literal key Autostart and also copied to VC.TrueCoverAutostartup,
            // so the in-memory value matches what was saved.
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryDefaultKey, "Autostart", CB_trueCoverAutoStartup.IsChecked == true);
            VC.TrueCoverAutostartup = CB_trueCoverAutoStartup.IsChecked == true;
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryDefaultBurner, (string)CoBoWriter.SelectedValue);
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryAuthoringKey, VC.RegistryAuthoringWriterInterface, CoBo_WriterInferface.SelectedIndex);

			// Reverses the load mapping: index 0 stores false, and any other index stores true.
			Stuff.SetRegistryData(VC.CvKey, VC.RegistryCuttingKey, VC.RegistryCuttingHigherPriority, CB_ExpProcPrio.SelectedIndex != 0);
			// Stores the negation of the box, matching LoadSettings.
			Stuff.SetRegistryData(VC.CvKey, VC.RegistryDefaultKey, VC.RegistrySyncAudioVideo, CB_DisableAudioVideoSync.IsChecked != true);
			Stuff.SetRegistryData(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryEncodingHigherPriority, CB_HighExportPrio.IsChecked == true);
			Stuff.SetRegistryData(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryLogLevel, (string)CoBo_LogLevel.SelectedValue);

            Stuff.SetRegistryDataBool(VC.CvKey, VC.RegistryAuthoringKey, VC.RegistryLayerOpt, CB_LayerOpt.IsChecked == true);
            Stuff.SetRegistryDataBool(VC.CvKey, VC.RegistryAuthoringKey, VC.RegistryBdMng, CB_BdDefectMngmt.IsChecked == true);
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryAuthoringKey, VC.RegistryAuthoringSdCompat, CoBo_SdBookType.SelectedIndex);
		    Stuff.SetRegistryData(VC.CvKey, VC.RegistryAuthoringKey, VC.RegistryAuthoringHdCompat, CoBo_HdBookType.SelectedIndex);
		    Stuff.SetRegistryData(VC.CvKey, VC.RegistryAuthoringKey, VC.RegistryAuthoringHdMode, CoBo_HdDiscMode.SelectedIndex);
            Stuff.SetRegistryDataBool(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryPreviewMediaControlHardwareAcceleration, CB_DisableMcHardwareAcceleration.IsChecked == true);
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryRecKey, VC.RegistryEpgPickDate, CB_UseRecDate.IsChecked == true);
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryRecKey, VC.RegistryFingerprintOrderByFilename, CB_UseFingerprint.IsChecked == true);
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryRecKey, VC.RegistryFilenameUseLongDescription, CB_UseLongFilename.IsChecked == true);
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryProjectKey, VC.RegistryProjectManagerEnabled, CB_ProjectManager.IsChecked == true);
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryAutostartLastActiveProject, CB_OpenLastProject.IsChecked == true);
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryDatabaseUpdateEnabled, CB_AutoSave.IsChecked == true);
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryRenderer, Stuff.GetSelectedCbItem(VideoRendererType));
            Stuff.SetRegistryDataBool(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryM2TsRepackAudioToAc3, CB_M2tsAudioRepack.IsChecked == true);
            Stuff.SetRegistryDataBool(VC.CvKey, VC.RegistryCuttingKey, VC.RegistryDoNotKeepConsistAR, CB_ConsistAr.IsChecked == true);
            Stuff.SetRegistryDataBool(VC.CvKey, VC.RegistryCuttingKey, VC.RegistryDoNotKeepConsistAudio, CB_ConsistAudio.IsChecked == true);
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryWriteSpeedReduce, CB_ReduceWriteSpeed.IsChecked == true);
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryIgnoreEmptyBurner, CB_IgnoreEmptyWriter.IsChecked == true);

            Stuff.SetRegistryDataBool(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryCompSd, CB_compSD.IsChecked == true);
            Stuff.SetRegistryDataBool(VC.CvKey, VC.RegistryDefaultKey, VC.RegistryCompHd, CB_compHD.IsChecked == true);

            // Stores true only when a manufacturer is selected and its second column reads exactly
            // Hdd-Recorder; with no selection it stores false.
            Stuff.SetRegistryDataBool(VC.CvKey, VC.RegistryAuthoringKey, "Autostart Liveview support",(CB_deviceType.SelectedItem != null && ((DataRowView)CB_deviceType.SelectedItem)[1].ToString() == "Hdd-Recorder"));

            try
            {
                // Only logs the acceleration state. An exception from TheDevice is caught here, so
                // saving continues with the device list.
                Logger.Get().Info("Write setting Acceleration: " + TheDevice.DefaultTestDrive + (TheDevice.DriveAccelForbidden(TheDevice.IsOpticalDriveSelectedByDefaultTestDrive()) ? "disabled" : "enabled"));
            }
            catch (Exception ex)
            {
                DebugHelper.Exception(ex);
            }
            #region deviceSaver
            // This comparer is used with List.BinarySearch below, which only gives correct results
            // when AutoDetectedDevices is sorted by the same comparer.
            IComparer<Device> searchComparer = new Device.SearchComparer();

            //clear user device array
            UpnpGlobal.UserManagedDevices.Clear();
            //add all known (auto detected) devices to new array
            UpnpGlobal.UserManagedDevices.AddRange(UpnpGlobal.AutoDetectedDevices);

            // For each autoadded scanner, the Udn slot for its device type is cleared, so the user
            // list loop below can fill it again. Scanners that are not autoadded leave the slots
            // alone.
            foreach(BackgroundDetector background in UpnpGlobal.BackgroundScanner)
            {
                if(!background.IsAutoadded)
                    continue;
                else if(background.Device.UpnpDeviceType == UpnpDeviceTypes.MediaServer)
                    HddVideoReader.Udn = "";
                else if(background.Device.UpnpDeviceType == UpnpDeviceTypes.Router)
                    HddVideoWriter.Udn = "";
                else if(background.Device.UpnpDeviceType == UpnpDeviceTypes.TvControl)
                    VideoDeviceBase.Udn = "";
            }
            // All scanners are removed. A new one is added below only when manually added devices
            // exist.
            UpnpGlobal.BackgroundScanner.Clear();

            List<string> directDetector = new List<string>();
            directDetector.Clear();


            //now loop through user managed devices
            foreach(DataRowView row in LB_userDeviceList.Items)
            {
                // Rows are matched by row[0], the UdnKey column, against UserManagedDevices, which
                // was just refilled from AutoDetectedDevices. A row with no matching Udn is
                // skipped.
                foreach(Device d in UpnpGlobal.UserManagedDevices)
                {
                    //found similar registered device somewhere out in the world
                    if(d.Udn == row[0].ToString())
                    {
                        // The device is marked manual when the BinarySearch result is -1. Manual
                        // devices get their own background detector below.
                        bool manual = false;
                        //check if its the same device already detected
                        if(UpnpGlobal.AutoDetectedDevices.BinarySearch(d, searchComparer) == -1)
                        {
                            //not found, so we open a new background worker, albeit the manually detected ip/port, to do some more things
                            Logger.Get().Info("Device is manually added (probably no similar discovery result), will add backgroud worker");
                            manual = true;
                        }

                        //build new background scanner
                        if(d.UpnpDeviceType == UpnpDeviceTypes.MediaServer)
                        {
                            //only one host
                            HddVideoReader.Udn = d.Udn;
                        }
                        else if(d.UpnpDeviceType == UpnpDeviceTypes.Router)
                        {
                            //only one host
                            HddVideoWriter.Udn = d.Udn;
                        }
                        else if(d.UpnpDeviceType == UpnpDeviceTypes.TvControl)
                        {
                            //only one host
                            VideoDeviceBase.Udn = d.Udn;
                        }

                        // Slots are assigned before this check, so a later row of the same type
                        // overwrites an earlier row's Udn. Only devices marked manual are queued
                        // for direct detection.
                        if(manual)
                            directDetector.Add(d.Udn);

                        // Stops at the first matching device, so each row assigns at most one
                        // device.
                        break;
                    }
                }
            }

            //background scan manually added devices if not found by someone else
            if(directDetector.Count > 0)
                UpnpGlobal.BackgroundScanner.Add(new BackgroundDetector(directDetector.ToArray()));

            // Persists the rebuilt UserManagedDevices list.
            UpnpGlobal.SaveUserDevices();
            #endregion deviceSaver
        }
        
		/// <summary>
		/// For each path box whose folder does not exist, puts the stored value back into the box.
		/// The stored value is not checked again, so it may also point to a missing folder.
		/// BTN_ok_Click runs this before SaveSettings, so a missing folder typed into a box is not
		/// saved.
		/// </summary>
		private void CheckForValidFolders()
		{
		    if (!Directory.Exists(TB_outputPath.Text))
		    {
			    TB_outputPath.Text = Stuff.GetRegistryData(VC.CvKey, VC.RegistryPathKey, VC.RegistryOutPath);
		    }
		    // The ask check box is disabled when even the restored output path does not exist.
		    CB_askForOutputPath.IsEnabled = Directory.Exists(TB_outputPath.Text);

			if (!Directory.Exists(TB_InterimPath.Text))
			{
			    TB_InterimPath.Text = Stuff.GetRegistryData(VC.CvKey, VC.RegistryPathKey, VC.RegistryLogPath);
			}

			if (!Directory.Exists(TB_tempPath.Text))
			{
			    TB_tempPath.Text = Stuff.GetRegistryData(VC.CvKey, VC.RegistryPathKey, VC.RegistrySystemTempPath);
			}

			if (!Directory.Exists(TB_projectPath.Text))
			{
			    TB_projectPath.Text = Stuff.GetRegistryData(VC.CvKey, VC.RegistryPathKey, VC.RegistryProjectPath);
			}

            if (!Directory.Exists(TB_tempAuthPath.Text))
            {
                TB_tempAuthPath.Text = Stuff.GetRegistryData(VC.CvKey, VC.RegistryPathKey, VC.RegistryAuthTempPath);
            }
            
            if (!Directory.Exists(TB_authPath.Text))
            {
                TB_authPath.Text = Stuff.GetRegistryData(VC.CvKey, VC.RegistryPathKey, VC.RegistryAuthPath);
            }
		}

		/// <summary>
		/// While the output path is asked for each time, the fixed output path panel is inactive;
		/// unchecking enables it again.
		/// </summary>
		private void CB_askForOutputPath_Checked(object sender, RoutedEventArgs e)
		{
			PNL_outputPath.IsEnabled = false;
		}

		private void CB_askForOutputPath_Unchecked(object sender, RoutedEventArgs e)
		{
			PNL_outputPath.IsEnabled = true;
		}

        /// <summary>
        /// The overlay is shown on focus and hidden on losing focus only when the box is empty, so
        /// typed text keeps it visible.
        /// </summary>
        private void TB_search_GotFocus(object sender, RoutedEventArgs e)
        {
            searchOverlay.Visibility = Visibility.Visible;
        }

        private void TB_search_LostFocus(object sender, RoutedEventArgs e)
        {
            if(TB_search.Text.Length < 1)
                searchOverlay.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Enter moves focus into the device list and first selects index 0 when nothing is
        /// selected.
        /// </summary>
        private void TB_search_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Enter)
            {
                if(LB_deviceList.SelectedIndex < 0)
                    LB_deviceList.SelectedIndex = 0;

                LB_deviceList.Focus();
            }
        }

        /// <summary>
        /// Every text change refilters the device list through FilterData, which also updates
        /// _lastSearch.
        /// </summary>
        private void TB_search_TextChanged(object sender, TextChangedEventArgs e)
        {
            FilterDeviceList();
        }

	    private void FilterDeviceList()
	    {
	        FilterData(TB_search.Text);
	    }

        /// <summary>
        /// Changing the manufacturer applies its filter, which replaces any search filter while
        /// TB_search keeps its text.
        /// </summary>
        private void CB_deviceType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ReBuildDeviceList();
        }

        /// <summary>
        /// Shows only devices whose Manufacturer equals the second column (ManufacturerName) of the
        /// selected manufacturer entry. Without a selection, or before the device table exists, the
        /// list is left as it was.
        /// </summary>
        private void ReBuildDeviceList()
        {
            if(CB_deviceType.SelectedItem == null || _devicesTable == null)
                return;

            DataView dv = new DataView(_devicesTable);
            // Column 1 of the manufacturer row is ManufacturerName, and the value is escaped for
            // the quoted literal.
            dv.RowFilter = "Manufacturer = '" + EscapeFilterValue(((DataRowView)CB_deviceType.SelectedItem)[1].ToString()) + "'";

            LB_deviceList.ItemsSource = null;
            LB_deviceList.ItemsSource = dv.Cast<DataRowView>();
        }

        #endregion Methods

        #region eventhandler

		/// <summary>
		/// Closes without saving the remaining settings. Changes made earlier by other handlers
		/// have already taken effect: language, skin, device slots, and folder buttons (which store
		/// all paths).
		/// </summary>
		private void BTN_cancel_Click(object sender, RoutedEventArgs e)
		{
		    DialogResult = false;
			Close();
		}

		/// <summary>
		/// Folders are checked first so that SaveSettings stores the corrected paths. The output
		/// filename model is refreshed after saving, before the dialog returns true.
		/// </summary>
		private void BTN_ok_Click(object sender, RoutedEventArgs e)
		{
			CheckForValidFolders();
			SaveSettings();
			TheFileFactory.RefreshOutputFilenameModel();
			DialogResult = true;
			Close();
		}

		/// <summary>
		/// Shows the free space for each path. All but the output path are measured at the parent
		/// of the entered folder, so D:\Work\Temp is measured at D:\Work.
		/// </summary>
		private void CalcFreeSpaceForFolders()
		{
			TB_projectPathFree.Text = TorbenixMsCutter.GetFreeSpaceForFolder(Directory.GetParent(TB_projectPath.Text).FullName);
			TB_InterimPathFree.Text = TorbenixMsCutter.GetFreeSpaceForFolder(Directory.GetParent(TB_InterimPath.Text).FullName);
            TB_outputPathFree.Text = TorbenixMsCutter.GetFreeSpaceForFolder(TB_outputPath.Text);
            TB_tempPathFree.Text = TorbenixMsCutter.GetFreeSpaceForFolder(Directory.GetParent(TB_tempPath.Text).FullName);
            TB_tempAuthPathFree.Text = TorbenixMsCutter.GetFreeSpaceForFolder(Directory.GetParent(TB_tempAuthPath.Text).FullName);
            TB_authPathFree.Text = TorbenixMsCutter.GetFreeSpaceForFolder(Directory.GetParent(TB_authPath.Text).FullName);

			// A result equal to the localized not-available text is drawn transparent, which hides
			// it. Any other result uses the default foreground.
			TB_projectPathFree.Foreground = TB_projectPathFree.Text != Lang.L().Path_InfoDirNotAvailable ? WB.ForegroundDefaultL : WB.Transparent;
			TB_InterimPathFree.Foreground = TB_InterimPathFree.Text != Lang.L().Path_InfoDirNotAvailable ? WB.ForegroundDefaultL : WB.Transparent;
			TB_outputPathFree.Foreground  = TB_outputPathFree.Text != Lang.L().Path_InfoDirNotAvailable ? WB.ForegroundDefaultL : WB.Transparent;
            TB_tempPathFree.Foreground    = TB_tempPathFree.Text != Lang.L().Path_InfoDirNotAvailable ? WB.ForegroundDefaultL : WB.Transparent;
            TB_tempAuthPathFree.Foreground = TB_tempAuthPathFree.Text != Lang.L().Path_InfoDirNotAvailable ? WB.ForegroundDefaultL : WB.Transparent;
            TB_authPathFree.Foreground    = TB_authPathFree.Text != Lang.L().Path_InfoDirNotAvailable ? WB.ForegroundDefaultL : WB.Transparent;

            //We check the availability of pathes we need
            TB_infoErr.Visibility         = CheckFolderTargets(false) ? Visibility.Collapsed : Visibility.Visible;

            //Then we get notice of it
            TB_infoErr.Text               = Lang.L().Path_InfoDirNotAvailable;
		}

        /// <summary>
        /// Snapshots the boxes before a folder dialog. Only the output path maps the not-available
        /// text to an empty string; the others are copied as shown.
        /// </summary>
        private void RememberCurrPathes()
        {
			outputPath = TB_outputPath.Text == Lang.L().Path_InfoDirNotAvailable ? "" : TB_outputPath.Text;
			InterimPath = TB_InterimPath.Text;
			tempPath = TB_tempPath.Text;
			projectPath = TB_projectPath.Text;
			authPath = TB_authPath.Text;
            tempAuthPath = TB_tempAuthPath.Text;
        }

        /// <summary>
        /// Writes the ask flag and all six paths, then sets the working, database, output, log,
        /// recording and author temp folders from the Stuff getters and resets the temp folder.
        /// With restorePrevPathes, the boxes first receive the snapshot fields, so the snapshot is
        /// what gets stored. Any exception is logged and skips the remaining steps, including the
        /// free space update.
        /// </summary>
        private void SavePathes(bool restorePrevPathes)
        {
            try
            {
                if (restorePrevPathes)
                {
                    TB_outputPath.Text = outputPath;
                    TB_InterimPath.Text = InterimPath;
                    TB_tempPath.Text = tempPath;
                    TB_projectPath.Text = projectPath;
                    TB_authPath.Text = authPath;
                    TB_tempAuthPath.Text = tempAuthPath;
                }

                Stuff.SetRegistryDataBool(VC.CvKey, VC.RegistryPathKey, VC.RegistryAskOutpath, CB_askForOutputPath.IsChecked == true);
                Stuff.SetRegistryData(VC.CvKey, VC.RegistryPathKey, VC.RegistryOutPath, TB_outputPath.Text);
                Stuff.SetRegistryData(VC.CvKey, VC.RegistryPathKey, VC.RegistryLogPath, TB_InterimPath.Text);
                Stuff.SetRegistryData(VC.CvKey, VC.RegistryPathKey, VC.RegistrySystemTempPath, TB_tempPath.Text);
                Stuff.SetRegistryData(VC.CvKey, VC.RegistryPathKey, VC.RegistryProjectPath, TB_projectPath.Text);
                Stuff.SetRegistryData(VC.CvKey, VC.RegistryPathKey, VC.RegistryAuthPath, TB_authPath.Text);
                Stuff.SetRegistryData(VC.CvKey, VC.RegistryPathKey, VC.RegistryAuthTempPath, TB_tempAuthPath.Text);

                // These assignments run after the writes above, and ResetTempFolder follows the
                // new WorkingDirectory assignment.
                Tmp.WorkingDirectory  = Stuff.GetTempPath();
                Tmp.DatabaseDirectory = Stuff.GetProjectPath()+@"\";
                Tmp.ResetTempFolder();
                // A trailing backslash is appended to each derived folder, so D:\Out becomes
                // D:\Out\.
                VC.OutputPath       = Stuff.GetOutPath()+@"\";
                VC.LogPath          = Stuff.GetLogPath()+@"\";
                VC.RecordingPath    = Stuff.GetRecordingPath() + @"\";
                VC.AuthorTempPath   = Stuff.GetAuthorTempPath() + @"\";

                Logger.Get().Warn("Pathes saved");

                // Free space is refreshed last, so an exception there is caught by the handler
                // below.
                CalcFreeSpaceForFolders();
            }
            catch (Exception ex)
            {
                Logger.Get().Error("Saving pathes error");
                DebugHelper.Exception(ex);
            }
        }

        /// <summary>
        /// Passes the four paths with their labels to Ut.CheckFolderTargetsInterface and counts an
        /// empty returned string as success. The authoring paths are not part of this check.
        /// </summary>
        private bool CheckFolderTargets(bool showMessage)
        {
            var folderDict = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(TB_outputPath.Text, "Output"),
                new KeyValuePair<string, string>(TB_InterimPath.Text, "Interim"),
                new KeyValuePair<string, string>(TB_tempPath.Text, "Temp"),
                new KeyValuePair<string, string>(TB_projectPath.Text, "Project"),
            };

            string nonProjectError = Ut.CheckFolderTargetsInterface(folderDict);

            // A non-empty result is inserted into the localized invalid-folders message, but only
            // when showMessage is true.
            if(showMessage && nonProjectError != string.Empty)
            {
                var msgBox = new MsgBox(Lang.L().Path_MessageError, string.Format(Lang.L().Path_MessageFoldersInvalid, nonProjectError));
                msgBox.ShowDialog();
            }
            return (nonProjectError == string.Empty);
        }

		/// <summary>
		/// Puts the entries of Stuff.registryPathDefaults into all six path boxes. These values are
		/// only shown; they are stored when SaveSettings runs or a folder button calls SavePathes.
		/// </summary>
		private void BTN_pathDefaults_Click(object sender, EventArgs e)
		{
		    string drive;
		    try {
		        // GetPathRoot throws ArgumentException for a path with invalid characters. In that
		        // case drive is empty.
		        drive = System.IO.Path.GetPathRoot(Environment.CurrentDirectory);
            } catch (ArgumentException) {
		        Logger.Get().Warn("SettingsWnd: Error at determining standard output path. Setting empty.");
		        drive = "";
		    }

		    TB_projectPath.Text = Stuff.registryPathDefaults [VC.RegistryProjectPath];
			TB_InterimPath.Text = Stuff.registryPathDefaults [VC.RegistryLogPath];
			TB_tempPath.Text = Stuff.registryPathDefaults [VC.RegistrySystemTempPath];
            TB_outputPath.Text = Stuff.registryPathDefaults[VC.RegistryOutPath];
            TB_authPath.Text = Stuff.registryPathDefaults [VC.RegistryAuthPath];
            TB_tempAuthPath.Text = Stuff.registryPathDefaults[VC.RegistryAuthTempPath];
            // This replaces the output default set above with the root of the current directory
            // plus a fixed folder name. For example, a current directory of D:\Tools gives
            // D:\TORBENIX_CutFiles. If the root cannot be found, the result is the relative name
            // TORBENIX_CutFiles.
            TB_outputPath.Text = drive +  "TORBENIX_CutFiles";

            // Setting false and then true makes IsChecked change even when it was already true, so
            // the Checked handler runs and disables the output path panel.
            CB_askForOutputPath.IsChecked = false;
            CB_askForOutputPath.IsChecked = true;

            // Recalculates free space for the default paths without storing them.
            CalcFreeSpaceForFolders();
		}

        /// <summary>
        /// Snapshots all paths, then opens the folder dialog starting from DefaultIfNotExisting of
        /// the stored project path, with c:\ as its fallback argument. A null result keeps the
        /// box's text, and any result is applied only if that folder exists. SavePathes(false) then
        /// stores every box, so all six paths are written even when the dialog is cancelled.
        /// </summary>
        private void BTN_ProjectFolder_Click(object sender, RoutedEventArgs e)
        {
            RememberCurrPathes();
            string that = Stuff.DefaultIfNotExisting(Stuff.GetRegistryData(VC.CvKey, VC.RegistryPathKey, VC.RegistryProjectPath), "c:\\");
            string origin = TB_projectPath.Text;
            string path = Ut.BrowseForFolder(Lang.L().Path_FolderBrowser, that);
            if (path == null)
            {
                Logger.Get().Info("Cannot find browsed device. Keeping configuration.");
                path = origin;
            }
            if (Directory.Exists(path))
                TB_projectPath.Text = path;
            SavePathes(false);
        }

        /// <summary>
        /// Same steps as BTN_ProjectFolder_Click, for the interim path and its stored key.
        /// </summary>
        private void BTN_InterimFolder_Click(object sender, RoutedEventArgs e)
        {
            RememberCurrPathes();
            string that = Stuff.DefaultIfNotExisting(Stuff.GetRegistryData(VC.CvKey, VC.RegistryPathKey, VC.RegistryLogPath), "c:\\");
            string origin = TB_InterimPath.Text;
            string path = Ut.BrowseForFolder(Lang.L().Path_FolderBrowser, that);
            if (path == null)
            {
                Logger.Get().Info("Cannot find browsed device. Keeping configuration.");
                path = origin;
            }
            if (Directory.Exists(path))
                TB_InterimPath.Text = path;
            SavePathes(false);
        }

        /// <summary>
        /// Same steps as BTN_ProjectFolder_Click, for the temp path.
        /// </summary>
        private void BTN_TempFolder_Click(object sender, RoutedEventArgs e)
        {
            RememberCurrPathes();
            string that = Stuff.DefaultIfNotExisting(Stuff.GetRegistryData(VC.CvKey, VC.RegistryPathKey, VC.RegistrySystemTempPath), "c:\\");
            string origin = TB_tempPath.Text;
            string path = Ut.BrowseForFolder(Lang.L().Path_FolderBrowser, that);
            if (path == null)
            {
                Logger.Get().Info("Cannot find browsed device. Keeping configuration.");
                path = origin;
            }
            if (Directory.Exists(path))
                TB_tempPath.Text = path;
            SavePathes(false);
        }

        /// <summary>
        /// Same steps as BTN_ProjectFolder_Click, for the output path. RememberCurrPathes stores an
        /// empty output snapshot when the box shows the not-available text.
        /// </summary>
        private void BTN_OutputFolder_Click(object sender, RoutedEventArgs e)
        {
            RememberCurrPathes();
            string that = Stuff.DefaultIfNotExisting(Stuff.GetRegistryData(VC.CvKey, VC.RegistryPathKey, VC.RegistryOutPath), "c:\\");
            string origin = TB_outputPath.Text;
            string path = Ut.BrowseForFolder(Lang.L().Path_FolderBrowser, that);
            if (path == null)
            {
                Logger.Get().Info("Cannot find browsed device. Keeping configuration.");
                path = origin;
            }
            if (Directory.Exists(path))
                TB_outputPath.Text = path;
            SavePathes(false);
        }
        
        /// <summary>
        /// Same steps as BTN_ProjectFolder_Click, for the authoring temp path.
        /// </summary>
        private void BTN_AuthTempFolder_Click(object sender, RoutedEventArgs e)
        {
            RememberCurrPathes();
            string that = Stuff.DefaultIfNotExisting(Stuff.GetRegistryData(VC.CvKey, VC.RegistryPathKey, VC.RegistryAuthTempPath), "c:\\");
            string origin = TB_tempAuthPath.Text;
            string path = Ut.BrowseForFolder(Lang.L().Path_FolderBrowser, that);
            if (path == null)
            {
                Logger.Get().Info("Cannot find browsed device. Keeping configuration.");
                path = origin;
            }
            if (Directory.Exists(path))
                TB_tempAuthPath.Text = path;
            SavePathes(false);
        }

        /// <summary>
        /// Same steps as BTN_ProjectFolder_Click, for the authoring output path.
        /// </summary>
        private void BTN_AuthOutputFolder_Click(object sender, RoutedEventArgs e)
        {
            RememberCurrPathes();
            string that = Stuff.DefaultIfNotExisting(Stuff.GetRegistryData(VC.CvKey, VC.RegistryPathKey, VC.RegistryAuthPath), "c:\\");
            string origin = TB_authPath.Text;
            string path = Ut.BrowseForFolder(Lang.L().Path_FolderBrowser, that);
            if (path == null)
            {
                Logger.Get().Info("Cannot find browsed device. Keeping configuration.");
                path = origin;
            }
            if (Directory.Exists(path))
                TB_authPath.Text = path;
            SavePathes(false);
        }

        /// <summary>
        /// Moves the chosen row to the top of the table. A copy of the row is inserted after the
        /// original is removed, because a removed row loses its data. The user list shows the whole
        /// table unsorted, so the moved row is always index 0 there, which is what the selection
        /// below relies on. The device's Udn goes into the first empty slot in the order reader,
        /// writer, device base. If all three are set, no slot changes.
        /// </summary>
        private void BTN_AddUserDevice(object sender, RoutedEventArgs e)
        {
            if(LB_deviceList.SelectedIndex < 0)
                return;

            DataRowView dr = LB_deviceList.SelectedItem as DataRowView;

            string udnKey = dr["UdnKey"].ToString();
            // NewRow gives a detached row with the table's columns, and ItemArray copies the
            // values before the original row is removed.
            DataRow movedRow = _devicesTable.NewRow();
            movedRow.ItemArray = dr.Row.ItemArray;
            _devicesTable.Rows.Remove(dr.Row);
            _devicesTable.Rows.InsertAt(movedRow,0);
            
            // Reapplies the last search to the device list, which drops any manufacturer filter
            // that ReBuildDeviceList set.
            FilterData(_lastSearch);
            RefreshBindingUserDevices();
            LB_userDeviceList.SelectedIndex = 0;
            LB_userDeviceList.Focus();

            if(string.IsNullOrEmpty(HddVideoReader.Udn))
                HddVideoReader.Udn = udnKey;
            else if(string.IsNullOrEmpty(HddVideoWriter.Udn))
                HddVideoWriter.Udn = udnKey;
            else if(string.IsNullOrEmpty(VideoDeviceBase.Udn))
                VideoDeviceBase.Udn = udnKey;

        }

        /// <summary>
        /// Clears at most one slot: the first of reader, writer and device base whose Udn equals
        /// the row's UdnKey. It then deletes the row from the shared table, so the row leaves both
        /// lists. The device list is refiltered with the current search text.
        /// </summary>
        private void BTN_RemoveUserDevice(object sender, RoutedEventArgs e)
        {
            if(LB_userDeviceList.SelectedIndex < 0)
                return;

            DataRowView dr = LB_userDeviceList.SelectedItem as DataRowView;

            if(dr["UdnKey"].ToString() == HddVideoReader.Udn)
                HddVideoReader.Udn = "";
            else if(dr["UdnKey"].ToString() == HddVideoWriter.Udn)
                HddVideoWriter.Udn = "";
            else if(dr["UdnKey"].ToString() == VideoDeviceBase.Udn)
                VideoDeviceBase.Udn = "";

            _devicesTable.Rows.Remove(dr.Row);
            RefreshBindingUserDevices();
            FilterDeviceList();
            
        }

		private void BTN_ShowLog_Click(object sender, RoutedEventArgs e)
		{
		    // Process.Start receives Tmp.LogPath when that folder exists, otherwise
		    // Tmp.WorkingDirectory.
		    Process.Start(Directory.Exists(Tmp.LogPath) ? Tmp.LogPath : Tmp.WorkingDirectory);
		}

        /// <summary>
        /// Resets the path boxes through BTN_pathDefaults_Click, writes the authoring defaults
        /// straight to storage, and shows a message built from four localized lines. The authoring
        /// controls keep their displayed states, and pressing OK stores those states under the same
        /// keys.
        /// </summary>
        private void LoadDefaultsBtn_Click(object sender, RoutedEventArgs e)
        {  
            // Load Path Defaults
            BTN_pathDefaults_Click(sender, e);

            // Load Authoring Defaults
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryAuthoringKey, VC.RegistryLayerOpt, true);
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryAuthoringKey, VC.RegistryBdMng, true);
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryAuthoringKey, VC.RegistryAuthoringSdCompat, 0);
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryAuthoringKey, VC.RegistryAuthoringHdCompat, 0);
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryAuthoringKey, VC.RegistryAuthoringHdMode, 0);
            // RegistryReencodeMode is reset here but is neither read by LoadSettings nor written
            // by SaveSettings.
            Stuff.SetRegistryData(VC.CvKey, VC.RegistryAuthoringKey, VC.RegistryReencodeMode, 0);
            StringBuilder success = new StringBuilder();
            success.Append(Lang.Yui("E_SettingsWnd_SetDefaults"));
            success.Append(Environment.NewLine);
            success.Append(Lang.Yui("N_E_SettingsWnd_SetDefaults_21"));
            success.Append(Environment.NewLine);
            success.Append(Lang.Yui("N_E_SettingsWnd_SetDefaults_23"));
            success.Append(Environment.NewLine);
            success.Append(Lang.Yui("N_E_SettingsWnd_SetDefaults_24"));
            success.Append(Environment.NewLine);
            // The message box is modal, so the handler returns only after it is closed.
            new MsgBox(this, null, success.ToString(), null, Lang.Yui("E_SettingsWnd_SetDefaults_Button"), true, MsgType.Information, false, Lang.Yui("N_E_SettingsWnd_SetDefaults_button_txt"), null).ShowDialog();
        }

		/// <summary>
		/// Focusing either chapter text box selects its own radio button.
		/// </summary>
		private void TXT_ChapterAmount_GotFocus(object sender, RoutedEventArgs e)
		{
			RB_ChapterAmount.IsChecked = true;
		}

		private void TXT_ChapterInterval_GotFocus(object sender, RoutedEventArgs e)
		{
			RB_ChapterInterval.IsChecked = true;
		}

		/// <summary>
		/// Turning the project manager on only enables the two dependent boxes. Turning it off also
		/// unchecks them, so neither can stay on while it is off.
		/// </summary>
		private void CB_ProjectManager_Checked(object sender, RoutedEventArgs e)
		{
			CB_OpenLastProject.IsEnabled = true;
			CB_AutoSave.IsEnabled = true;
		}

		/// <summary>
		/// The boxes are unchecked before being disabled, so SaveSettings stores false for both.
		/// </summary>
		private void CB_ProjectManager_Unchecked(object sender, RoutedEventArgs e)
		{
			CB_OpenLastProject.IsChecked = false;
			CB_AutoSave.IsChecked = false;
			CB_OpenLastProject.IsEnabled = false;
			CB_AutoSave.IsEnabled = false;
		}

        #region Init

        /// <summary>
        /// Loads the settings into the controls, then refreshes the output filename model, the same
        /// refresh that BTN_ok_Click performs after saving.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadSettings();
            TheFileFactory.RefreshOutputFilenameModel();
        }

		/// <summary>
		/// The folder dialog starts at MeP.Highlighter, and its result is discarded, so no setting
		/// changes.
		/// </summary>
		private void TB_textEditor_MouseDown(object sender, MouseButtonEventArgs e)
		{
		    Ut.BrowseForFolder(Lang.L().Misc_FolderBrowserForText, MeP.Highlighter, false);
		}

		/// <summary>
		/// Shows the info text for indexes 0 to 2. Any other index, including -1, leaves the
		/// previous text in place.
		/// </summary>
		private void CoBo_WriterInferface_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			switch (CoBo_WriterInferface.SelectedIndex)
			{
				case 0:
					TXT_WriterInfo.Text = Lang.Yui("Settings_writer_IW_info");
					break;
				case 1:
					TXT_WriterInfo.Text = Lang.Yui("Settings_writer_WB_info");
					break;
				case 2:
					TXT_WriterInfo.Text = Lang.Yui("Settings_writer_IM_info");
					break;
			}
		}

		/// <summary>
		/// The tooltip shows the truncated value, which is the same integer that SaveSettings
		/// stores.
		/// </summary>
		private void SL_AnalysisIntensity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			SL_AnalysisIntensity.ToolTip = ((int)SL_AnalysisIntensity.Value).ToString();
		}

        /// <summary>
        /// Moves keyboard focus away from the clicked text box onto Tv.
        /// </summary>
        private void ReleaseTextBox(object sender, MouseButtonEventArgs e)
        {
            Tv.Focus();
        }

        #region pathBox focus on click

        /// <summary>
        /// Clicking next to a path box focuses that box; each of the six handlers below targets one
        /// box.
        /// </summary>
        private void OpenPathProject(object sender, MouseButtonEventArgs e)
        {
            TB_projectPath.Focus();
        }

        private void OpenPathInterim(object sender, MouseButtonEventArgs e)
        {
            TB_InterimPath.Focus();
        }

        private void OpenPathTemp(object sender, MouseButtonEventArgs e)
        {
            TB_tempPath.Focus();
        }

        private void OpenPathTempAuth(object sender, MouseButtonEventArgs e)
        {
            TB_tempAuthPath.Focus();
        }

        private void OpenPathOutput(object sender, MouseButtonEventArgs e)
        {
            TB_outputPath.Focus();
        }

        private void OpenPathAuth(object sender, MouseButtonEventArgs e)
        {
            TB_authPath.Focus();
        }
        #endregion pathBox focus

        #endregion Init
        
        /// <summary> Open the webcontent. </summary>
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Navigation event information. </param>
        [UsedImplicitly]
        private void OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Sets Handled so that WPF does not also carry out the hyperlink's own navigation.
            Tv.Handle(Tv.Task.UrlExecute, e.Uri.AbsoluteUri);
            e.Handled = true;
        }

        /// <summary>
        /// Key releases are received here but not acted on.
        /// </summary>
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
        }
        #endregion eventhandler
    }
}
