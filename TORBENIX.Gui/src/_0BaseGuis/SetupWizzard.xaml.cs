/*
 * Runs a step-by-step setup window in which one of twelve content panels is visible at a time. The
 * panel shown is chosen by curContentIdx, which NextSetupContent and PrevSetupContent change
 * before hiding every panel and showing the matching one. Choices such as language, skin and the
 * five folder paths are written straight into Settings.UserData as the user clicks. For the
 * folders, a snapshot of the paths is kept so that a failed CheckFolderTargets can write the old
 * values back. The device step builds DataTables from an XML device file, binds a sorted and
 * filtered DataView to the device list and narrows it with a search box, while M_devicesInLine
 * holds the ordered device names the user picked.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TORBENIX.AppLogic;
using TORBENIX.Basics;
using TORBENIX.Conversion;
using TORBENIX.Function;
using TORBENIX.Gui._0ExtendedProperties;
using TORBENIX.Gui._4DInfo;
using TORBENIX.Gui._4DInfo._Infos;
using TORBENIX.Gui.WPFToolkitExtended;
using TORBENIX.Gui.WPFToolkitExtended.Auxiliary;
using TORBENIX.Gui.WPFToolkitExtended.Controls.Extended;
using TORBENIX.Projects;
using TORBENIX.Service.Gui;

namespace TORBENIX.Gui._0BaseGuis
{
	public partial class SetupWizzard
	{
		/// <summary>
		/// Index of the visible content panel; both step methods map 0..11 to one panel each, and
		/// any other value leaves every panel hidden.
		/// </summary>
		private int curContentIdx;

		/// <summary>
		/// Replaced on every ReBuildDeviceList or LoadDeviceList call, with a different column set
		/// in each, so Capture lookups see whichever ran last.
		/// </summary>
		private DataTable _devicesTable;
		/// <summary>
		/// Maps device Class values to Manufacturer names; FilterData adds one Class match per
		/// manufacturer whose name contains the search text.
		/// </summary>
		private DataTable _manufacturerTable;
		/// <summary>
		/// Search text that FilterData last applied; setting it to null forces the next FilterData
		/// call to run even for the same text.
		/// </summary>
		private string _lastSearch;
		/// <summary>
		/// Snapshot taken by RememberCurrPathes, written back by SavePathes(true) when a folder
		/// check fails.
		/// </summary>
		private string outputPath, projectPath, tempPath, authPath, tempAuthPath;


		/// <summary>
		/// InitializeComponent must run before Init, because Init reads Width and Height and fills
		/// the XAML text boxes.
		/// </summary>
		public SetupWizzard()
		{
			InitializeComponent();
			Init();
		}

		private void Init()
		{
			// Centers on the main window's size only, e.g. a main window 1200 wide and a wizard
			// 600 wide give Left = 600 - 300 = 300.
			Left = Service.Gui.MainWindow.SingleInstance.Width / 2 - Width / 2;
			Top = Service.Gui.MainWindow.SingleInstance.Height / 2 - Height / 2;

			// The two temp boxes share Settings.DefaultTempPath as their fallback, and the two
			// output boxes share Settings.DefaultOutPath.
			TB_outputPath.Text = Settings.UserData.Get<string>("conv", "defaultOutputFolder", Settings.DefaultOutPath);
			TB_projectPath.Text = Settings.UserData.Get<string>("projectHandling", "pathOfFolder", Settings.DefaultAppData + "\\Projects");
			TB_tempPath.Text = Settings.UserData.Get<string>("conv", "tempPath", Settings.DefaultTempPath);
			TB_authPath.Text = Settings.UserData.Get<string>("auth", "defaultOutputFolderForDVD", Settings.DefaultOutPath);
			TB_tempAuthPath.Text = Settings.UserData.Get<string>("auth", "tempFolder", Settings.DefaultTempPath);
			// Taking the snapshot and then writing the boxes back makes the settings and the
			// restore point both equal what the boxes show, so a later SavePathes(true) returns to
			// these starting values.
			RememberCurrPathes();
			SavePathes(false);
		}


		/// <summary>
		/// save all initial settings that might be changed during the setup
		/// </summary>
		private void SaveSettings()
		{
			//devices
			CB_deviceType.SelectedIndex = Settings.UserData.Get<int?>("capture", "lastDeviceType") ?? 0;
			// Reads stored capture choices into the controls: the device type index (0 when none
			// is stored), one list item per stored user device, and each stored in-line device
			// that passes IsUsable(false), appended to M_devicesInLine in stored order.
			Capture userDevice;
			foreach (string device in Settings.UserData.Get("capture", "userDevices", new string[] {}))
			{ //transfer user devices
				// The Capture is built from the current _devicesTable; an empty Name skips the
				// device, so the result depends on the table being filled first.
				if (new Capture(_devicesTable, device).Name != "")
				{
					LB_userDeviceList.Items.Add(new SetWnd_ListBoxCaptureItem(device));
				}
			}
			foreach (var device in Settings.UserData.Get("capture", "userDevicesInLine", new string[] {}))
			{
				userDevice = new Capture(_devicesTable, device);
				if (userDevice.IsUsable(false))
				{ //transfer user devices in line
					M_devicesInLine.Add(device);
				}
			}
			// With no usable in-line device the device list is emptied; otherwise it is only
			// seeded with the first name when empty, and the first row is selected.
			if (M_devicesInLine.Count == 0)
			{
				LB_deviceList.Items.Clear();
			}
			else
			{
				if (LB_deviceList.Items.Count == 0)
				{
					LB_deviceList.Items.Add(new SetWnd_ListBoxCaptureItem(M_devicesInLine[0]));
				}
				LB_deviceList.SelectedIndex = 0;
			}
		}
		
		
		/// <summary>
		/// shows only the FIRST steps ContentContainer and displays the settingsWizzard-Window
		/// </summary>
		private void FirstSetupContent()
		{
			curContentIdx = 0;
			ContentLang.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// advances the setup one step further, namely making the next ContentContainer visible
		/// </summary>
		private void NextSetupContent()
		{
			// Increments before hiding all twelve panels, so the visible panel always matches the
			// new index; past 11 nothing is shown.
			curContentIdx++;

			ContentLang.Visibility = Visibility.Hidden;
			ContentSkin.Visibility = Visibility.Hidden;
			ContentInfo.Visibility = Visibility.Hidden;
			ContentDevices.Visibility = Visibility.Hidden;
			ContentProject.Visibility = Visibility.Hidden;
			ContentRecording1.Visibility = Visibility.Hidden;
			ContentRecording2.Visibility = Visibility.Hidden;
			ContentRecording3.Visibility = Visibility.Hidden;
			ContentCutMode.Visibility = Visibility.Hidden;
			ContentWriter.Visibility = Visibility.Hidden;
			ContentFolder.Visibility = Visibility.Hidden;
			ContentFirstUse.Visibility = Visibility.Hidden;

			if (curContentIdx == 0)
			{
				ContentLang.Visibility = Visibility.Visible;
			}
			else if (curContentIdx == 1)
			{
				// Entering step 1 undoes the capslock image that CB_langUsr_GotKeyboardFocus may
				// have set on the language step.
				IMG_langUsr.Source = GuiConst.Cache.BMIMG_Logo; //effectively reset the language bitmap
				ContentSkin.Visibility = Visibility.Visible;
			}
			else if (curContentIdx == 2)
			{
				ContentInfo.Visibility = Visibility.Visible;
			}
			else if (curContentIdx == 3)
			{
				ContentDevices.Visibility = Visibility.Visible;
			}
			else if (curContentIdx == 4)
			{
				ContentProject.Visibility = Visibility.Visible;
			}
			else if (curContentIdx == 5)
			{
				ContentRecording1.Visibility = Visibility.Visible;
			}
			else if (curContentIdx == 6)
			{
				ContentRecording2.Visibility = Visibility.Visible;
			}
			else if (curContentIdx == 7)
			{
				ContentRecording3.Visibility = Visibility.Visible;
			}
			else if (curContentIdx == 8)
			{
				ContentCutMode.Visibility = Visibility.Visible;
			}
			else if (curContentIdx == 9)
			{
				ContentWriter.Visibility = Visibility.Visible;
			}
			else if (curContentIdx == 10)
			{
				ContentFolder.Visibility = Visibility.Visible;
			}
			else if (curContentIdx == 11)
			{
				ContentFirstUse.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// decreases the setup one step, namely makes the previous ContentContainer visible
		/// </summary>
		private void PrevSetupContent()
		{
			// No lower bound here, so each caller decides whether stepping back is allowed; e.g.
			// from 5 the index becomes 4, Progress is set to 42 and ContentProject is shown.
			curContentIdx--;

			ContentLang.Visibility = Visibility.Hidden;
			ContentSkin.Visibility = Visibility.Hidden;
			ContentInfo.Visibility = Visibility.Hidden;
			ContentDevices.Visibility = Visibility.Hidden;
			ContentProject.Visibility = Visibility.Hidden;
			ContentRecording1.Visibility = Visibility.Hidden;
			ContentRecording2.Visibility = Visibility.Hidden;
			ContentRecording3.Visibility = Visibility.Hidden;
			ContentCutMode.Visibility = Visibility.Hidden;
			ContentWriter.Visibility = Visibility.Hidden;
			ContentFolder.Visibility = Visibility.Hidden;
			ContentFirstUse.Visibility = Visibility.Hidden;

			if (curContentIdx == 0)
			{
				ContentLang.Visibility = Visibility.Visible;
			}
			else if (curContentIdx == 1)
			{
				// Progress is set only on the way back and only for some steps; steps 0, 2 and 7
				// leave it at its current value.
				Progress.Value = 25;
				ContentSkin.Visibility = Visibility.Visible;
			}
			else if (curContentIdx == 2)
			{
				ContentInfo.Visibility = Visibility.Visible;
			}
			else if (curContentIdx == 3)
			{
				Progress.Value = 34;
				ContentDevices.Visibility = Visibility.Visible;
			}
			else if (curContentIdx == 4)
			{
				Progress.Value = 42;
				ContentProject.Visibility = Visibility.Visible;
			}
			else if (curContentIdx == 5)
			{
				Progress.Value = 50;
				ContentRecording1.Visibility = Visibility.Visible;
			}
			else if (curContentIdx == 6)
			{
				Progress.Value = 59;
				ContentRecording2.Visibility = Visibility.Visible;
			}
			else if (curContentIdx == 7)
			{
				ContentRecording3.Visibility = Visibility.Visible;
			}
			else if (curContentIdx == 8)
			{
				Progress.Value = 67;
				ContentCutMode.Visibility = Visibility.Visible;
			}
			else if (curContentIdx == 9)
			{
				Progress.Value = 75;
				ContentWriter.Visibility = Visibility.Visible;
			}
			else if (curContentIdx == 10)
			{
				Progress.Value = 84;
				ContentFolder.Visibility = Visibility.Visible;
			}
			else if (curContentIdx == 11)
			{
				Progress.Value = 100;
				ContentFirstUse.Visibility = Visibility.Visible;
			}
		}


		#region window

		private void Back_MouseDown(object sender, RoutedEventArgs e)
		{
			// Keeps the index from going below 0, where no panel would be visible.
			if (curContentIdx > 0)
			{
				PrevSetupContent();
			}
		}

		private void BTN_cancel_Click(object sender, RoutedEventArgs e)
		{
			// Closing raises Window_Closed, which runs the same restore steps as finishing the
			// wizard.
			Close();
		}

		private void Window_Closed(object sender, EventArgs e)
		{
			//restore some settings
			RestorePreferences();

			//if this window wasnt opened for the first time, restore hotkeys
			if (Settings.UserData.Get<int?>("general", "lastStartedVersion") != null)
			{
				// Hotkeys are turned back on only when a last-started version is stored; with no
				// value they stay as they were.
				Settings.EnableHotkeys();
			}
		}

		#endregion


		#region content 0: language chooser

		private void CB_langUsr_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// Caps Lock toggled or either Shift key held when the combo box gets focus swaps in
			// the capslock image; stepping forward or clicking the text editor resets it.
			if (Keyboard.IsKeyToggled(Key.CapsLock) || Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
			{
				IMG_langUsr.Source = GuiConst.Cache.GetIMG("capslock.png");
			}
		}

		private void UpdateLangInGui()
		{
			// Each call reads the stored language again, so the editor and highlights always
			// follow settings; a value other than "ger" or "eng" hides the editor and clears both
			// highlights.
			TB_textEditor.Visibility = (Settings.UserData.Get<string >("general", "language") == "ger" ? Visibility.Visible : Visibility.Hidden);
			BTN_langGer.Background = (Settings.UserData.Get<string >("general", "language") == "ger" ? GuiConst.Cache.BRH_activeElement : null);
			BTN_langEng.Background = (Settings.UserData.Get<string >("general", "language") == "eng" ? GuiConst.Cache.BRH_activeElement : null);
		}

		private void BTN_langGer_Click(object sender, RoutedEventArgs e)
		{
			// Stored at once, before the user leaves the step.
			Settings.UserData.Set("general", "language", "ger");

			UpdateLangInGui();
		}

		private void BTN_langEng_Click(object sender, RoutedEventArgs e)
		{
			Settings.UserData.Set("general", "language", "eng");

			UpdateLangInGui();
		}

		private void CB_langUsr_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
		}

		private void TB_textEditor_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Compares image references and only reassigns when another image is showing.
			if (IMG_langUsr.Source != GuiConst.Cache.BMIMG_Logo)
			{
				IMG_langUsr.Source = GuiConst.Cache.BMIMG_Logo; //effectively reset the language bitmap
			}
		}

		#endregion


		#region content 1: skin chooser

		private void BTN_skinDark_Click(object sender, RoutedEventArgs e)
		{
			// Stored at once; the two button highlights are set as a pair so exactly one is
			// marked.
			Settings.UserData.Set("general", "skin", "dark");
			BTN_skinDark.Background = GuiConst.Cache.BRH_activeElement;
			BTN_skinLight.Background = null;
		}

		private void BTN_skinLight_Click(object sender, RoutedEventArgs e)
		{
			Settings.UserData.Set("general", "skin", "light");
			BTN_skinDark.Background = null;
			BTN_skinLight.Background = GuiConst.Cache.BRH_activeElement;
		}

		#endregion

		
		#region content 2: stop using the siWwizzard

		private void BTN_ContentInfoYes_Click(object sender, RoutedEventArgs e)
		{
			// The info step has no settings of its own and only advances.
			NextSetupContent();
		}

		#endregion


		#region content 3: devices

		private void BTN_ContentDeviceYes_Click(object sender, RoutedEventArgs e)
		{
			// Advances first, then reloads the device tables and rebinds the device list.
			NextSetupContent();
			ReBuildDeviceList();
		}

		private void TB_search_GotFocus(object sender, RoutedEventArgs e)
		{
			// The search box doubles as its own placeholder: the placeholder text is cleared on
			// focus and restored at half opacity when the box is left empty.
			if (TB_search.Text == GuiConst.Cache.P_search)
			{
				TB_search.Text = "";
				TB_search.Opacity = 1;
			}
		}

		private void TB_search_LostFocus(object sender, RoutedEventArgs e)
		{
			if (TB_search.Text == "")
			{
				TB_search.Text = GuiConst.Cache.P_search;
				TB_search.Opacity = 0.5;
			}
		}

		private void TB_search_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter hands focus to the device list with its first row selected.
			if (e.Key == Key.Enter)
			{
				LB_deviceList.Focus();
				LB_deviceList.SelectedIndex = 0;
			}
		}

		private void CB_deviceType_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// A type change reloads the whole table from disk rather than refiltering the current
			// view.
			ReBuildDeviceList();
		}

		private void TB_search_TextChanged(object sender, TextChangedEventArgs e)
		{
			FilterDeviceList();
		}

		private void FilterDeviceList()
		{
			// Maps the placeholder to an empty search, so the placeholder text never becomes a
			// filter term.
			FilterData(TB_search.Text == GuiConst.Cache.P_search ? "" : TB_search.Text);
		}

		private void ReBuildDeviceList()
		{
			// The overlay is shown while the tables are loaded and hidden again at the end of this
			// method.
			searchOverlay.Visibility = Visibility.Visible;

			//read xml from manufacturer.xml
			_devicesTable = new DataTable();
			_devicesTable.Columns.Add("DeviceIndex", typeof (int));
			_devicesTable.Columns.Add("Type", typeof (string));
			_devicesTable.Columns.Add("Alias", typeof (string));
			_devicesTable.Columns.Add("DeviceName", typeof (string));
			_manufacturerTable = new DataTable();
			_manufacturerTable.Columns.Add("Attribute", typeof (string));
			_manufacturerTable.Columns.Add("Class", typeof (string));
			_manufacturerTable.Columns.Add("Manufacturer", typeof (string));
			// With the XML file present both tables are filled from it; without it, Scan is called
			// in its place.
			if (File.Exists(Settings.DefaultAppData + "\\DirectShowDevices.xml"))
			{
				XsdTools.LoadXmlDeviceFile(_devicesTable, _manufacturerTable, Settings.DefaultAppData + "\\DirectShowDevices.xml");
			}
			else
			{
				Scan();
			}

			//bind data to _lb_SetupWnd_deviceList
			var deviceType = CB_deviceType.SelectedValue == null ? "all" : CB_deviceType.SelectedValue as string;
			var infoNoDataTvCard = GuiConst.Cache.S_noCapturingDevice;
			var infoNoDataRadio = GuiConst.Cache.S_noRadioDevice;

			if (deviceType == "all")
			{
				// "all" shows every row, ordered by DeviceIndex ascending.
				DataView dv = new DataView(_devicesTable);
				dv.Sort = "DeviceIndex ASC";
				LB_deviceList.ItemsSource = dv;
				LB_deviceList.SetValue(PlaceholderHandler.PlaceholderProperty, infoNoDataTvCard);

			}
			else if (deviceType == Capture.WdmAnalogTvTuner)
			{
				// The type name is quoted into a DataView filter expression; only rows of that
				// type remain, still ordered by DeviceIndex.
				DataView dv = new DataView(_devicesTable, "Type = '" + Capture.WdmAnalogTvTuner + "'", "DeviceIndex ASC", DataViewRowState.CurrentRows);
				LB_deviceList.ItemsSource = dv;
				LB_deviceList.SetValue(PlaceholderHandler.PlaceholderProperty, infoNoDataTvCard);
			}
			else if (deviceType == Capture.WdmAnalogRadio)
			{
				DataView dv = new DataView(_devicesTable, "Type = '" + Capture.WdmAnalogRadio + "'", "DeviceIndex ASC", DataViewRowState.CurrentRows);
				LB_deviceList.ItemsSource = dv;
				// Only the radio type gets the radio placeholder; all other branches use the TV
				// card placeholder.
				LB_deviceList.SetValue(PlaceholderHandler.PlaceholderProperty, infoNoDataRadio);
			}
			else if (deviceType == Capture.WdmDigitalBdaTuner)
			{
				DataView dv = new DataView(_devicesTable, "Type = '" + Capture.WdmDigitalBdaTuner + "'", "DeviceIndex ASC", DataViewRowState.CurrentRows);
				LB_deviceList.ItemsSource = dv;
				LB_deviceList.SetValue(PlaceholderHandler.PlaceholderProperty, infoNoDataTvCard);
			}
			else
			{
				// Any other type value from the combo box is used as a type filter directly.
				DataView dv = new DataView(_devicesTable, "Type = '" + deviceType + "'", "DeviceIndex ASC", DataViewRowState.CurrentRows);
				LB_deviceList.ItemsSource = dv;
				LB_deviceList.SetValue(PlaceholderHandler.PlaceholderProperty, infoNoDataTvCard);
			}

			// Without this, FilterData would return early for an unchanged search and leave the
			// new view unfiltered.
			_lastSearch = null; //new DataView needs the current search applied again
			FilterDeviceList();
			searchOverlay.Visibility = Visibility.Hidden;
		}

		private void BTN_AddUserDevice(object sender, RoutedEventArgs e)
		{
			// The first branch runs when no device is in line or the list shows fewer items than
			// M_devicesInLine holds, e.g. 3 names with 1 shown; with 3 names and 3 shown the else
			// branch runs.
			if (M_devicesInLine.Count == 0 || M_devicesInLine.Count > 0 && LB_deviceList.Items.Count < M_devicesInLine.Count)
			{
				if (M_devicesInLine.Count == 0)
				{
					// The direct cast throws InvalidCastException when the event source is not a
					// SetWnd_ListBoxCaptureItem, while the as casts below yield null instead.
					M_devicesInLine.Add(((SetWnd_ListBoxCaptureItem) e.OriginalSource).Name);
				}
				else
				{
					// Inserts at the clicked item's position in the device list; IndexOf returns
					// -1 when the item is not in that list, and Insert then throws
					// ArgumentOutOfRangeException.
					M_devicesInLine.Insert(LB_deviceList.Items.IndexOf(e.OriginalSource as SetWnd_ListBoxCaptureItem), ((SetWnd_ListBoxCaptureItem) e.OriginalSource).Name);
				}
				LB_deviceList.Items.Add(new SetWnd_ListBoxCaptureItem((e.OriginalSource as SetWnd_ListBoxCaptureItem).Name));
				LB_deviceList.SelectedIndex = LB_deviceList.Items.IndexOf(e.OriginalSource as SetWnd_ListBoxCaptureItem);
			}
			else
			{
				// A name already in the list ends the handler without changing M_devicesInLine or
				// the list.
				foreach (SetWnd_ListBoxCaptureItem lbi in LB_deviceList.Items)
				{
					if (lbi.Name == ((SetWnd_ListBoxCaptureItem) e.OriginalSource).Name)
					{
						return; //dann schon drann!
					}
				}

				// Makes sure the user list has a selection, because its selected item decides
				// below whether to append.
				if (LB_userDeviceList.SelectedItem == null) LB_userDeviceList.SelectedIndex = 0;

				// First device: M_devicesInLine and the list are both reset to this single name.
				if (M_devicesInLine.Count == 0)
				{ //von uns aus devices zu inline geben
					M_devicesInLine.Add(((SetWnd_ListBoxCaptureItem) e.OriginalSource).Name);
					LB_deviceList.Items.Clear();
					LB_deviceList.Items.Add(new SetWnd_ListBoxCaptureItem((e.OriginalSource as SetWnd_ListBoxCaptureItem).Name));
					LB_deviceList.SelectedIndex = 0;
				}
				else if (LB_deviceList.SelectedItem == null ||
					 LB_deviceList.Items.IndexOf(LB_userDeviceList.SelectedItem as SetWnd_ListBoxCaptureItem) == LB_deviceList.Items.Count - 1)
				{ //nach dem letzen
					// Appends when the list has no selection or the user list's selected item sits
					// at the last list position, e.g. 2 items with IndexOf 1 = 2 - 1; the new last
					// row is then selected.
					M_devicesInLine.Add(((SetWnd_ListBoxCaptureItem) e.OriginalSource).Name);
					LB_deviceList.Items.Add(new SetWnd_ListBoxCaptureItem((e.OriginalSource as SetWnd_ListBoxCaptureItem).Name));
					LB_deviceList.SelectedIndex = LB_deviceList.Items.Count - 1;
				}
				else
				{//nach einem ausgewohlten
					// Inserts right after the selection in both M_devicesInLine and the list, e.g.
					// selection 0 puts the new name at index 1 and moves the selection to 1, so
					// the two sequences keep the same order.
					M_devicesInLine.Insert(LB_deviceList.SelectedIndex + 1, ((SetWnd_ListBoxCaptureItem) e.OriginalSource).Name);
					LB_deviceList.Items.Insert(LB_deviceList.SelectedIndex + 1,
										   new SetWnd_ListBoxCaptureItem((e.OriginalSource as SetWnd_ListBoxCaptureItem).Name));
					LB_deviceList.SelectedIndex += 1;
				}
			}
		}

		private void BTN_RemoveUserDevice(object sender, RoutedEventArgs e)
		{
			// Removes the first name equal to the clicked item's name, then the clicked item
			// itself from the list.
			M_devicesInLine.Remove((e.OriginalSource as SetWnd_ListBoxCaptureItem).Name);
			LB_deviceList.Items.Remove(LB_deviceList.Items.GetItemAt(LB_deviceList.Items.IndexOf(e.OriginalSource as SetWnd_ListBoxCaptureItem)));
			// Keeps the first in-line device visible: with M_devicesInLine [A, B] and only A
			// shown, removing A leaves [B] and an empty list, so B is added.
			if (LB_deviceList.Items.Count == 0 && M_devicesInLine.Count != 0)
			{
				LB_deviceList.Items.Add(new SetWnd_ListBoxCaptureItem(M_devicesInLine[0]));
				//erste device eintragen, da versteckt für den nutzer jedoch wichtig
			}
		}

		/// <summary>
		/// Builds a table with lowercase columns plus devicePath, passes no manufacturer table and
		/// leaves _manufacturerTable and the list binding untouched; unlike ReBuildDeviceList it
		/// does not check that the file exists.
		/// </summary>
		private void LoadDeviceList()
		{
			//read and load dsdevices.xml
			_devicesTable = new DataTable();
			_devicesTable.Columns.Add("alias", typeof (string));
			_devicesTable.Columns.Add("devicePath", typeof (string));
			_devicesTable.Columns.Add("deviceIndex", typeof (int));
			_devicesTable.Columns.Add("deviceName", typeof (string));
			_devicesTable.Columns.Add("type", typeof (string));
			XsdTools.LoadXmlDeviceFile(_devicesTable ,null, Settings.DefaultAppData + "\\DirectShowDevices.xml");
		}

		private void RefreshBindingUserDevices()
		{
			// Rebuilds the user list from M_devicesInLine in order, one item per stored name.
			LB_userDeviceList.Items.Clear();

			foreach (string path in M_devicesInLine)
			{
				LB_userDeviceList.Items.Add(new SetWnd_ListBoxCaptureItem(path));
			}
		}

		private void RefreshBindingDevices()
		{
			// Same as RefreshBindingUserDevices, but also leaves the device list empty.
			LB_deviceList.Items.Clear();
			LB_userDeviceList.Items.Clear();

			foreach (string path in M_devicesInLine)
			{
				LB_userDeviceList.Items.Add(new SetWnd_ListBoxCaptureItem(path));
			}
		}

		private void LB_userDeviceList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Removes the double-clicked name from the in-line order when present, then redraws
			// the user list from that order.
			if (M_devicesInLine.Contains((e.OriginalSource as SetWnd_ListBoxCaptureItem).Name)) // wenn moeglich...
			{
				M_devicesInLine.Remove((e.OriginalSource as SetWnd_ListBoxCaptureItem).Name);
			}

			RefreshBindingUserDevices();

			// Same reseeding rule as BTN_RemoveUserDevice: an empty list with names remaining
			// shows the first name again.
			if (LB_deviceList.Items.Count == 0 && M_devicesInLine.Count != 0)
			{
				LB_deviceList.Items.Add(new SetWnd_ListBoxCaptureItem(M_devicesInLine[0]));
				// erste device eintragen, da versteckt für den nutzer jedoch wichtig
			}
		}

		private void LB_deviceList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Same placement rules as BTN_AddUserDevice, triggered by a double click; both
			// handlers need the same change to keep the two gestures alike.
			if (M_devicesInLine.Count == 0 || M_devicesInLine.Count > 0 && LB_deviceList.Items.Count < M_devicesInLine.Count)
			{
				if (M_devicesInLine.Count == 0)
				{
					M_devicesInLine.Add((e.OriginalSource as SetWnd_ListBoxCaptureItem).Name);
				}
				else
				{
					M_devicesInLine.Insert(LB_deviceList.Items.IndexOf(e.OriginalSource as SetWnd_ListBoxCaptureItem), (e.OriginalSource as SetWnd_ListBoxCaptureItem).Name);
				}
				LB_deviceList.Items.Add(new SetWnd_ListBoxCaptureItem((e.OriginalSource as SetWnd_ListBoxCaptureItem).Name));
				LB_deviceList.SelectedIndex = LB_deviceList.Items.IndexOf(e.OriginalSource as SetWnd_ListBoxCaptureItem);
			}
			else
			{
				foreach (SetWnd_ListBoxCaptureItem lbi in LB_deviceList.Items)
				{
					if (lbi.Name == (e.OriginalSource as SetWnd_ListBoxCaptureItem).Name)
					{
						return; //dann schon drann!
					}
				}

				if (LB_userDeviceList.SelectedItem == null) LB_userDeviceList.SelectedIndex = 0;

				if (M_devicesInLine.Count == 0)
				{ //von uns aus devices zu inline geben
					M_devicesInLine.Add((e.OriginalSource as SetWnd_ListBoxCaptureItem).Name);
					LB_deviceList.Items.Clear();
					LB_deviceList.Items.Add(new SetWnd_ListBoxCaptureItem((e.OriginalSource as SetWnd_ListBoxCaptureItem).Name));
					LB_deviceList.SelectedIndex = 0;
				}
				else if (LB_deviceList.SelectedItem == null ||
					 LB_deviceList.Items.IndexOf(LB_userDeviceList.SelectedItem as SetWnd_ListBoxCaptureItem) == LB_deviceList.Items.Count - 1)
				{ //nach dem letzen
					M_devicesInLine.Add((e.OriginalSource as SetWnd_ListBoxCaptureItem).Name);
					LB_deviceList.Items.Add(new SetWnd_ListBoxCaptureItem((e.OriginalSource as SetWnd_ListBoxCaptureItem).Name));
					LB_deviceList.SelectedIndex = LB_deviceList.Items.Count - 1;
				}
				else
				{//nach einem ausgewohlten
					M_devicesInLine.Insert(LB_deviceList.SelectedIndex + 1, (e.OriginalSource as SetWnd_ListBoxCaptureItem).Name);
					LB_deviceList.Items.Insert(LB_deviceList.SelectedIndex + 1, new SetWnd_ListBoxCaptureItem((e.OriginalSource as SetWnd_ListBoxCaptureItem).Name));
					LB_deviceList.SelectedIndex += 1;
				}
			}
		}

		private void FilterData(string search)
		{
			// Returns early for an unchanged search, so repeated TextChanged events with the same
			// text do no work.
			if (_lastSearch == search) return; //another filter-pass did this previously!
			_lastSearch = search;

			// Only a DataView source can be filtered; otherwise the method stops, with _lastSearch
			// already holding the new text.
			DataView dv = LB_deviceList.ItemsSource as DataView;
			if (dv == null)
			{
				return;
			}
			// Clearing first means dv.Count below counts only rows matching the new filter.
			dv.RowFilter = "";

			int done = 0;

			if (search != "")
			{
				//filters where searchTerm has to exist in DisplayMemberPath (alias, deviceName or manufacturer)
				string filter = "";
				// Single quotes are doubled as DataView expressions require, e.g. o'tv becomes
				// o''tv inside '*o''tv*'.
				string pattern = search.Replace("'", "''");

				//filter by deviceName
				filter += (filter == "" ? "" : " OR ") + "(DeviceName LIKE '*" + pattern + "*')";
				//filter by alias
				filter += (filter == "" ? "" : " OR ") + "(Alias LIKE '*" + pattern + "*')";
				//filter by manufacturer
				if (_manufacturerTable != null)
				{
					foreach (DataRow row in _manufacturerTable.Rows)
					{
						// Manufacturer names are matched case-insensitively with the raw search
						// text; each match adds an exact Class condition, so a search for a
						// manufacturer finds its devices even when their names differ.
						if (((string) row["Manufacturer"]).ToLower().Contains(search.ToLower()))
						{
							filter += (filter == "" ? "" : " OR ") + "(Class LIKE '" + row["Class"] + "')";
						}
					}
				}

				dv.RowFilter = filter;
				// Number of rows the new filter keeps; it stays 0 when the search is empty.
				done = dv.Count;
			}

			// The list placeholder is updated with the current search text before the final filter
			// is chosen.
			GuiConst.SetupSearchPlaceholderText(LB_deviceList, search);

			// When nothing matches, e.g. a search "xyz" with 0 hits, the filter is dropped and the
			// full list is shown again.
			dv.RowFilter = done != 0 ? dv.RowFilter : "";
		}

		private void DeviceInfo_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Acts only when the selected item is a SetWnd_ListBoxCaptureItem; any other
			// selection, or none, does nothing.
			SetWnd_ListBoxCaptureItem device = LB_deviceList.SelectedItem as SetWnd_ListBoxCaptureItem;
			if (device != null) GuiConst.GetCaptureInfo(CreateInfo.Capture(device.Name, true), false, true).ShowDialog();
		}

		#endregion


		#region content 4: project

		private void BTN_ContentProjectYes_Click(object sender, RoutedEventArgs e)
		{
			// Yes moves on to the recording steps, No goes back to the devices step.
			NextSetupContent();
		}

		private void BTN_ContentProjectNo_Click(object sender, RoutedEventArgs e)
		{
			PrevSetupContent();
		}

		#endregion


		#region content 5: recording

		private void SL_AnalysisIntensity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			ChangeInfoErrorHandling();
		}

		private void CB_ConvertErrToCut_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ChangeInfoErrorHandling();
		}

		private void ChangeInfoErrorHandling()
		{
			// These handlers can fire while XAML is still loading, before this grid field is
			// assigned.
			if (SetWndRecSearchErrInfoSearchAndConvertGrid == null) return;
			// Exactly one of the three grids is shown: FindRec off shows the no-search grid;
			// FindRec on with conversion off shows the search grid; both on show the
			// search-and-convert grid. A non-string selection counts as not "dontUse".
			SetWndRecSearchErrInfoSearchAndConvertGrid.Visibility = CB_FindRec.SelectedItem as string != "dontUse" &&
			                                                 CB_ConvertErrToCut.SelectedItem as string != "dontUse"
				? Visibility.Visible : Visibility.Hidden;
			SetWndRecSearchErrInfoSearchGrid.Visibility = CB_FindRec.SelectedItem as string != "dontUse" &&
			                                       CB_ConvertErrToCut.SelectedItem as string == "dontUse"
				? Visibility.Visible : Visibility.Hidden;
			SetWndRecSearchErrInfoNoSearchGrid.Visibility = CB_FindRec.SelectedItem as string == "dontUse"
				? Visibility.Visible : Visibility.Hidden;
		}

		private void BTN_ContentRecordingYes1_Click(object sender, RoutedEventArgs e)
		{
			// Each of the three recording pages only advances to the next page.
			NextSetupContent();
		}
		
		private void BTN_ContentRecordingYes2_Click(object sender, RoutedEventArgs e)
		{
			NextSetupContent();
		}
		
		private void BTN_ContentRecordingYes3_Click(object sender, RoutedEventArgs e)
		{
			NextSetupContent();
		}

		#endregion


		#region content 5.5: cutting

		private void BTN_ContentCutmodeYes_Click(object sender, RoutedEventArgs e)
		{
			// Yes advances to the writer step; No goes back to the third recording page.
			NextSetupContent();
		}
		
		private void BTN_ContentCutmodeNo_Click(object sender, RoutedEventArgs e)
		{
			PrevSetupContent();
		}

		#endregion


		#region content 6: writer

		private void BTN_ContentWriterYes_Click(object sender, RoutedEventArgs e)
		{
			// Yes opens the writer settings inside the same step without advancing; Yes2 advances,
			// and No returns to the decision panel.
			PNL_WriterSetting.Visibility = Visibility.Visible;
			PNL_WriterDecision.Visibility = Visibility.Hidden;
		}

		private void BTN_ContentWriterYes2_Click(object sender, RoutedEventArgs e)
		{
			NextSetupContent();
		}

		private void BTN_ContentWriterNo_Click(object sender, RoutedEventArgs e)
		{
			PNL_WriterSetting.Visibility = Visibility.Hidden;
			PNL_WriterDecision.Visibility = Visibility.Visible;
		}

		private void TXT_ChapterAmount_GotFocus(object sender, RoutedEventArgs e)
		{
			// Focusing an input box selects its matching radio button, so typing a value also
			// picks its chapter mode.
			RB_ChapterAmount.IsChecked = true;
		}

		private void TXT_ChapterInterval_GotFocus(object sender, RoutedEventArgs e)
		{
			RB_ChapterInterval.IsChecked = true;
		}

		#endregion


		#region content 7: folder

		private void BTN_ContentFolderYes_Click(object sender, RoutedEventArgs e)
		{
			// The current boxes become the new restore point and are saved before the check,
			// because CheckFolderTargets reads the stored settings, not the boxes.
			RememberCurrPathes();
			SavePathes(false);
			// Only a passing check advances; with true, a failure also shows a message.
			if (CheckFolderTargets(true))
			{
				NextSetupContent();
			}
		}

		private void BTN_ContentFolderYes2_Click(object sender, RoutedEventArgs e)
		{
			// Reveals the second folder part and fills its free-space labels.
			PNL_outputPath.Visibility = Visibility.Visible;
			ContentFolderPart1.Visibility = Visibility.Hidden;
			ContentFolderPart2.Visibility = Visibility.Visible;

			CalcFreeSpaceForFolders();
		}

		private void CalcFreeSpaceForFolders()
		{
			// Each path is made absolute first, because Path.GetPathRoot returns an empty string
			// for a relative path, which the DriveInfo constructor rejects.
			// Reading the sizes of a drive that is not ready throws IOException.
			DriveInfo projectDi = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(TB_projectPath.Text)));
			DriveInfo tempDi = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(TB_tempPath.Text)));
			DriveInfo outputDi = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(TB_outputPath.Text)));
			DriveInfo tempDiAuth = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(TB_tempAuthPath.Text)));
			DriveInfo authDi = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(TB_authPath.Text)));

			// Each label shows the free space available to the current user, then the total drive
			// size, separated by " / ".
			TB_projectPathFree.Text = FormatToByteSizeString(projectDi.AvailableFreeSpace, 2) + " / " + FormatToByteSizeString(projectDi.TotalSize, 2);
			TB_tempPathFree.Text = FormatToByteSizeString(tempDi.AvailableFreeSpace, 2) + " / " + FormatToByteSizeString(tempDi.TotalSize, 2);
			TB_outputPathFree.Text = FormatToByteSizeString(outputDi.AvailableFreeSpace, 2) + " / " + FormatToByteSizeString(outputDi.TotalSize, 2);
			TB_tempAuthPathFree.Text = FormatToByteSizeString(tempDiAuth.AvailableFreeSpace, 2) + " / " + FormatToByteSizeString(tempDiAuth.TotalSize, 2);
			TB_authPathFree.Text = FormatToByteSizeString(authDi.AvailableFreeSpace, 2) + " / " + FormatToByteSizeString(authDi.TotalSize, 2);
		}

		private void RememberCurrPathes()
		{
			// The restore point used by SavePathes(true); it is only refreshed in Init and
			// BTN_ContentFolderYes_Click.
			outputPath = TB_outputPath.Text;
			projectPath = TB_projectPath.Text;
			tempPath = TB_tempPath.Text;
			authPath = TB_authPath.Text;
			tempAuthPath = TB_tempAuthPath.Text;
		}

		private void SavePathes(bool restorePrevPathes)
		{
			// true writes the snapshot and false writes the current boxes, always to the same five
			// keys Init reads.
			Settings.UserData.Set("conv", "defaultOutputFolder", restorePrevPathes ? outputPath : TB_outputPath.Text);
			Settings.UserData.Set("projectHandling", "pathOfFolder", restorePrevPathes ? projectPath : TB_projectPath.Text);
			Settings.UserData.Set("conv", "tempPath", restorePrevPathes ? tempPath : TB_tempPath.Text);
			Settings.UserData.Set("auth", "defaultOutputFolderForDVD", restorePrevPathes ? authPath : TB_authPath.Text);
			Settings.UserData.Set("auth", "tempFolder", restorePrevPathes ? tempAuthPath : TB_tempAuthPath.Text);
		}

		/// <summary>
		/// real && main drives exist && real paths && SpaceInEachDrive >= 3GB?
		/// </summary>
		/// <param name="showMessage">popup a message if an error was found?</param>
		/// <returns>true if okay; false otherwise</returns>
		private bool CheckFolderTargets(bool showMessage)
		{
			// Only the output, project and temp folders are passed, all read from stored settings,
			// so SavePathes must run first for box changes to count; the two auth folders are not
			// checked here.
			bool result = CommonCodeGeneration.HasFolderDecentSettings(Settings.UserData.GetOutputFolder(), Settings.UserData.Get<string>("projectHandling", "pathOfFolder"), Settings.UserData.GetTempFolder(), showMessage);

			if (result)
			{
				TB_infoErr.Visibility = Visibility.Hidden;
				BTN_ContentFolderYes2.Visibility = Visibility.Visible;
				BTN_ContentFolderYes.Visibility = Visibility.Visible;

				// IsChecked is a nullable bool, so an indeterminate state counts as unchecked.
				if (CB_askForOutputPath.IsChecked == true)
				{
					BTN_ContentFolderYes.Visibility = Visibility.Visible;
					BTN_ContentFolderYes2.Visibility = Visibility.Hidden;
				}

				// A passing check always returns the step to its first part and hides the second.
				ContentFolderPart1.Visibility = Visibility.Visible;
				ContentFolderPart2.Visibility = Visibility.Hidden;
			}
			else
			{
				// On failure the error text is shown and only the plain Yes button stays, so the
				// second part cannot be opened.
				TB_infoErr.Visibility = Visibility.Visible;

				BTN_ContentFolderYes2.Visibility = Visibility.Hidden;
				BTN_ContentFolderYes.Visibility = Visibility.Visible;
			}

			return result;
		}

		private void BTN_pathDefaults_Click(object sender, EventArgs e)
		{
			// Only the boxes change; settings and free-space labels stay as they were until a save
			// or recalculation runs.
			TB_projectPath.Text = Settings.DefaultAppData + "\\Projects";
			TB_tempPath.Text = Settings.DefaultTempPath;
			TB_outputPath.Text = Settings.DefaultOutPath;
			TB_tempAuthPath.Text = Settings.DefaultTempPath;
			TB_authPath.Text = Settings.DefaultOutPath;
		}

		private void BTN_ProjectFolder_Click(object sender, RoutedEventArgs e)
		{
			// Saves the current boxes first, so an early return below still leaves the settings
			// matching the boxes.
			SavePathes(false);
			Button b = sender as Button;
			if (b == null) return;
			UiBasics.StringInputDialogResult result = UiBasics.StringInputDialog(TB_projectPath.Text, "description", GuiConst.Cache.S_windowSetProjectsProjectPath, false, false, default(bool), false, false, default(bool), false, false, default(bool));
			// An unchanged answer ends the handler without recalculating or checking.
			if (result.StringInput == TB_projectPath.Text) return; //nicht geändert!
			if (Directory.Exists(result.StringInput))
			{
				TB_projectPath.Text = result.StringInput;
			}
			else if (File.Exists(result.StringInput))
			{
				Close();
				WindowManager.ExitWithInvalidStartupParam(GuiConst.Cache.S_windowSetProjectsProjectPath,
												  result.StringInput);
			}
			else
			{
				try
				{
					// A new folder is created, then passed to CommonCodeGeneration.ForceDirectory,
					// then a test file inside it is deleted; only when all three succeed is the
					// box updated.
					Directory.CreateDirectory(result.StringInput);
					CommonCodeGeneration.ForceDirectory(result.StringInput);
					File.Delete(result.StringInput + "\\TORBENIX-Studio_test");
					TB_projectPath.Text = result.StringInput;
				}
				catch (Exception)
				{
					// The log and the message show the box's previous text, because the box has
					// not been updated when an exception is caught.
					WriteLog.ErrorInFile("SetWnd.BTN_ProjectFolder_Click failed on parsing folder path for projects: " + TB_projectPath.Text + "!");
					Service.Gui.MainWindow.SingleInstance.Activate();
					MessageInfo.ShowInfoClick(GuiConst.Cache.BMIMG_InfoError, GuiConst.Cache.S_messageConvertTitleErr_Hd,
										  GuiConst.Cache.S_windowSetProjectsProjectPath + " " +
										  TB_projectPath.Text, "ok");
				}
			}
			CalcFreeSpaceForFolders();
			// A failed check writes the snapshot back; a passing one saves the boxes with the new
			// path.
			SavePathes(!CheckFolderTargets(false));
		}

		private void BTN_TempFolder_Click(object sender, RoutedEventArgs e)
		{
			// Same flow as BTN_ProjectFolder_Click, applied to the temp path box.
			SavePathes(false);
			Button b = sender as Button;
			if (b == null) return;
			UiBasics.StringInputDialogResult result = UiBasics.StringInputDialog(TB_tempPath.Text, "description", GuiConst.Cache.S_windowSetProjectsTempPath, false, false, default(bool), false, false, default(bool), false, false, default(bool));
			if (result.StringInput == TB_tempPath.Text) return; //nicht geändert!
			if (Directory.Exists(result.StringInput))
			{
				TB_tempPath.Text = result.StringInput;
			}
			else if (File.Exists(result.StringInput))
			{
				Close();
				WindowManager.ExitWithInvalidStartupParam(GuiConst.Cache.S_windowSetProjectsTempPath,
												  result.StringInput);
			}
			else
			{
				try
				{ //then folder
					Directory.CreateDirectory(result.StringInput);
					CommonCodeGeneration.ForceDirectory(result.StringInput);
					File.Delete(result.StringInput + "\\TORBENIX-Studio_test");
					TB_tempPath.Text = result.StringInput;
				}
				catch (Exception)
				{
					WriteLog.ErrorInFile("SetWnd.BTN_ProjectFolder_Click failed on parsing folder path for tempPath: " + TB_tempPath.Text + "!");
					Service.Gui.MainWindow.SingleInstance.Activate();
					MessageInfo.ShowInfoClick(GuiConst.Cache.BMIMG_InfoError, GuiConst.Cache.S_messageConvertTitleErr_Hd,
										  GuiConst.Cache.S_windowSetProjectsTempPath + " " +
										  TB_tempPath.Text, "ok");
				}
			}
			CalcFreeSpaceForFolders();
			SavePathes(!CheckFolderTargets(false));
		}

		private void BTN_OutputFolder_Click(object sender, RoutedEventArgs e)
		{
			// Same flow as BTN_ProjectFolder_Click, applied to the output path box.
			SavePathes(false);
			Button b = sender as Button;
			if (b == null) return;
			UiBasics.StringInputDialogResult result = UiBasics.StringInputDialog(TB_outputPath.Text, "description", GuiConst.Cache.S_windowSetProjectsOutputPath, false, false, default(bool), false, false, default(bool), false, false, default(bool));
			if (result.StringInput == TB_outputPath.Text) return; //nicht geändert!
			if (Directory.Exists(result.StringInput))
			{ //then folder
				TB_outputPath.Text = result.StringInput;
			}
			else if (File.Exists(result.StringInput))
			{ //then file
				Close();
				WindowManager.ExitWithInvalidStartupParam(GuiConst.Cache.S_windowSetProjectsOutputPath,
												  result.StringInput);
			}
			else
			{
				try
				{
					Directory.CreateDirectory(result.StringInput);
					CommonCodeGeneration.ForceDirectory(result.StringInput);
					File.Delete(result.StringInput + "\\TORBENIX-Studio_test");
					TB_outputPath.Text = result.StringInput;
				}
				catch (Exception)
				{
					WriteLog.ErrorInFile("SetWnd.BTN_ProjectFolder_Click failed on parsing folder path for outputPath: " + TB_outputPath.Text + "!");
					Service.Gui.MainWindow.SingleInstance.Activate();
					MessageInfo.ShowInfoClick(GuiConst.Cache.BMIMG_InfoError, GuiConst.Cache.S_messageConvertTitleErr_Hd,
										  GuiConst.Cache.S_windowSetProjectsOutputPath + " " +
										  TB_outputPath.Text, "ok");
				}
			}
			CalcFreeSpaceForFolders();
			SavePathes(!CheckFolderTargets(false));
		}

		private void BTN_AuthTempFolder_Click(object sender, RoutedEventArgs e)
		{
			// Same flow as BTN_ProjectFolder_Click, applied to the auth temp path box.
			SavePathes(false);
			Button b = sender as Button;
			if (b == null) return;
			UiBasics.StringInputDialogResult result = UiBasics.StringInputDialog(TB_tempAuthPath.Text, "description", GuiConst.Cache.S_windowSetAuthTempPath, false, false, default(bool), false, false, default(bool), false, false, default(bool));
			if (result.StringInput == TB_tempAuthPath.Text) return; //nicht geändert!
			if (Directory.Exists(result.StringInput))
			{
				TB_tempAuthPath.Text = result.StringInput;
			}
			else if (File.Exists(result.StringInput))
			{
				Close();
				WindowManager.ExitWithInvalidStartupParam(GuiConst.Cache.S_windowSetAuthTempPath,
												  result.StringInput);
			}
			else
			{
				try
				{
					Directory.CreateDirectory(result.StringInput);
					CommonCodeGeneration.ForceDirectory(result.StringInput);
					File.Delete(result.StringInput + "\\TORBENIX-Studio_test");
					TB_tempAuthPath.Text = result.StringInput;
				}
				catch (Exception)
				{
					WriteLog.ErrorInFile("SetWnd.BTN_ProjectFolder_Click failed on parsing folder path for tempAuthPath: " + TB_tempAuthPath.Text + "!");
					Service.Gui.MainWindow.SingleInstance.Activate();
					MessageInfo.ShowInfoClick(GuiConst.Cache.BMIMG_InfoError, GuiConst.Cache.S_messageConvertTitleErr_Hd,
										  GuiConst.Cache.S_windowSetAuthTempPath + " " +
										  TB_tempAuthPath.Text, "ok");
				}
			}
			CalcFreeSpaceForFolders();
			// The check covers only the output, project and temp folders, so this auth path is
			// written back to the snapshot only when one of those three fails.
			SavePathes(!CheckFolderTargets(false));
		}

		private void BTN_AuthOutputFolder_Click(object sender, RoutedEventArgs e)
		{
			// Same flow as BTN_ProjectFolder_Click, applied to the auth output path box.
			SavePathes(false);
			Button b = sender as Button;
			if (b == null) return;
			UiBasics.StringInputDialogResult result = UiBasics.StringInputDialog(TB_authPath.Text, "description", GuiConst.Cache.S_windowSetAuthPath, false, false, default(bool), false, false, default(bool), false, false, default(bool));
			if (result.StringInput == TB_authPath.Text) return; //nicht geändert!
			if (Directory.Exists(result.StringInput))
			{
				TB_authPath.Text = result.StringInput;
			}
			else if (File.Exists(result.StringInput))
			{
				Close();
				WindowManager.ExitWithInvalidStartupParam(GuiConst.Cache.S_windowSetAuthPath,
												  result.StringInput);
			}
			else
			{
				try
				{
					Directory.CreateDirectory(result.StringInput);
					CommonCodeGeneration.ForceDirectory(result.StringInput);
					File.Delete(result.StringInput + "\\TORBENIX-Studio_test");
					TB_authPath.Text = result.StringInput;
				}
				catch (Exception)
				{
					WriteLog.ErrorInFile("SetWnd.BTN_ProjectFolder_Click failed on parsing folder path for authPath: " + TB_authPath.Text + "!");
					Service.Gui.MainWindow.SingleInstance.Activate();
					MessageInfo.ShowInfoClick(GuiConst.Cache.BMIMG_InfoError, GuiConst.Cache.S_messageConvertTitleErr_Hd,
										  GuiConst.Cache.S_windowSetAuthPath + " " +
										  TB_authPath.Text, "ok");
				}
			}
			CalcFreeSpaceForFolders();
			// As with the auth temp folder, a restore here depends only on the three folders that
			// CheckFolderTargets covers.
			SavePathes(!CheckFolderTargets(false));
		}

		private void CB_askForOutputPath_Checked(object sender, RoutedEventArgs e)
		{
			// When checked, only the plain Yes button is offered, matching what CheckFolderTargets
			// does for a checked box.
			BTN_ContentFolderYes.Visibility = Visibility.Visible;
			BTN_ContentFolderYes2.Visibility = Visibility.Hidden;
		}

		private void CB_askForOutputPath_Unchecked(object sender, RoutedEventArgs e)
		{
			// Reruns the check without a message, only to recompute which buttons and parts are
			// visible.
			CheckFolderTargets(false);
		}

		#endregion


		#region content 8: finish

		private void BTN_ContentFirstUseYes_Click(object sender, RoutedEventArgs e)
		{
			// Steps back to index 10 (Progress 84) before the info message; the stored language is
			// passed as the first format argument, then Close runs the Window_Closed restore
			// steps.
			PrevSetupContent();
			MessageInfo.ShowInfo(
				String.Format(GuiConst.Cache.S_wizzardAfterValueInfo, Settings.UserData.Get<string>("general", "language"))
				, GuiConst.Cache.BMIMG_Logo);
			Close();
		}

		#endregion


		private void BTN_cancel_MouseEnter(object sender, MouseEventArgs e)
		{
		}

		private void OnRequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
		{
			// Opens the link's URI through Process.Start, and marks the event handled so the
			// hyperlink does not also try to navigate.
			System.Diagnostics.Process.Start(e.Uri.ToString());
			e.Handled = true;
		}
	}
}
