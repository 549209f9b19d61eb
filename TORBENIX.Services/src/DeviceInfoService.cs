/*
 * Loads, refreshes and exposes the device catalogue. The catalogue is a line-based text of section
 * markers and pipe-separated records, which ParseDeviceData turns into the shared static devices
 * dictionary and the DeviceHandling.Handlings table. LoadDeviceData reads Device.cfc under the
 * common program data folder and falls back to the embedded Device.cft resource. UpdateDeviceData
 * asks the support service for a newer list and writes it back in the same text format.
 * CheckAndUpdateDeviceData compares the version line of the local file with a downloaded copy and
 * parses the newer one into memory. The DataTable properties rebuild their rows from devices on
 * every read, so a parse must have run first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Net;
using System.IO;
using System.Windows;
using TORBENIX.Basics;

namespace TORBENIX.Services {
  public class DeviceInfoService {

    /// <summary>
    /// ParseDeviceData sets this from a "v|N" line. It starts at -1, and UpdateDeviceData sends it
    /// to the service as the version already known.
    /// </summary>
    public static int CurrentDeviceVersion = -1;

    public static Dictionary<int, Device> UserDevices {
      get { return userDevices; }
      set { userDevices = value; }
    }
    static Dictionary<int, Device> userDevices;

    /// <summary>
    /// This is the dictionary ParseDeviceData rebuilds, keyed by device ID. A parse replaces the
    /// instance, so a reference taken earlier keeps the old contents.
    /// </summary>
    public static Dictionary<int, Device> Devices {
      get { return devices; }
      set { devices = value; }
    }
    static Dictionary<int, Device> devices;

    /// <summary>
    /// Copies the named table of d into a new ten-column table. Columns are matched by position,
    /// not by name, so the source table needs at least ten columns in the order added here.
    /// </summary>
    protected static DataTable GetSaveDataTable(DataSet d, string tableName) {
      DataTable dt = new DataTable(tableName);
      dt.Columns.Add("ID", typeof(int));
      dt.Columns.Add("Options");
      dt.Columns.Add("InstructionLink");
      dt.Columns.Add("CreateSubDir", typeof(bool));
      dt.Columns.Add("RenameFile", typeof(bool));
      dt.Columns.Add("FileExtension");
      dt.Columns.Add("Category", typeof(int));
      dt.Columns.Add("Resolution", typeof(int));
      dt.Columns.Add("HandlingId", typeof(int));
      dt.Columns.Add("HandlingType");

      // d.Tables[tableName] gives null for an unknown name, so a missing table ends in a
      // NullReferenceException here.
      foreach (DataRow dr in d.Tables[tableName].Rows) {
        // A row is copied only when all of its first ten values are set. A single DBNull, for
        // example an empty Options cell, drops the whole row.
        if (dr[0 ] != null && dr[0] != System.DBNull.Value &&
            dr[1 ] != null && dr[1] != System.DBNull.Value &&
            dr[2 ] != null && dr[2] != System.DBNull.Value &&
            dr[3 ] != null && dr[3] != System.DBNull.Value &&
            dr[4 ] != null && dr[4] != System.DBNull.Value &&
            dr[5 ] != null && dr[5] != System.DBNull.Value &&
            dr[6 ] != null && dr[6] != System.DBNull.Value &&
            dr[7 ] != null && dr[7] != System.DBNull.Value &&
            dr[8 ] != null && dr[8] != System.DBNull.Value &&
            dr[9 ] != null && dr[9] != System.DBNull.Value
            ) {

          // Values go in column order. A value that cannot be converted to its column type, such
          // as text in ID, makes Rows.Add throw.
          dt.Rows.Add(dr[0], dr[1], dr[2], dr[3], dr[4], dr[5], dr[6], dr[7], dr[8], dr[9]);
        }
      }
      return dt;
    }

    /// <summary>
    /// Names the subfolder under the program data folder that holds Device.cfc. This is
    /// GlobalDef.devicePath when it is set, otherwise the last word of the application folder name.
    /// </summary>
    internal static string DeviceDataFolder {
      get {
        if (GlobalDef.devicePath != null) {
          return GlobalDef.devicePath;
        };
        // Trimming the trailing separator first makes GetFileName return the folder name rather
        // than an empty string; for example, a path ending in "Tool 5\" gives "Tool 5".
        string folderName = System.IO.Path.GetFileName(Basics.Device.AppPath.TrimEnd(System.IO.Path.DirectorySeparatorChar));
        // Keeps the text after the last space, here "5". When the name has no space, LastIndexOf
        // gives -1 and the +1 makes the whole name stay.
        string result = folderName.Substring(folderName.LastIndexOf(' ') + 1).TrimStart(new char[] {
          ' '
        });
        return result;
      }
    }

    /// <summary>
    /// Writes the catalogue text to ProgramData\DeviceDataFolder\Device.cfc, the same path
    /// LoadLocalDeviceData reads, and creates the folder first. A failure is sent as a support
    /// report instead of being thrown.
    /// </summary>
    protected static void StoreLocalDeviceData(string xml) {
      try {
        // The ProgramData variable is preferred, and CommonApplicationData is used when it is
        // missing or empty.
        string text = Environment.GetEnvironmentVariable("ProgramData");
        if (string.IsNullOrEmpty(text)) {
          text = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }
        string path = string.Format("{0}\\{1}", text, DeviceDataFolder);
        Basics.Device.MakeSureDirectoryPathExists(path);
        // WriteAllText replaces any earlier file, so no previous catalogue is kept.
        File.WriteAllText(path + "\\Device.cfc", xml);
      } catch (Exception e) {
        SupportWs.SendReport(null, "Error saving local Device.cfc ", "Exception:\n" + e.ToString(), Support.ReportFormat.Text, Support.ReportTo.TORBENIX_Tool, 2, AppSettings.UserData.CustEmail, Support.ReportType.Question, "Device.cfc");
      }
    }
    /// <summary>
    /// Parses the local file when there is one. A null from LoadLocalDeviceData makes
    /// ParseDeviceData fall back to the embedded catalogue.
    /// </summary>
    public static void LoadDeviceData() {
      string text = LoadLocalDeviceData();
      ParseDeviceData(text);
    }
    /// <summary>
    /// Returns the Device.cfc text, or null when the file is missing or reading fails. The path
    /// built here must stay identical to the one StoreLocalDeviceData writes.
    /// </summary>
    protected static string LoadLocalDeviceData() {
      string result;
      try {
        string text = Environment.GetEnvironmentVariable("ProgramData");
        if (string.IsNullOrEmpty(text)) {
          text = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }
        string text2 = string.Format("{0}\\{1}\\{2}", text, DeviceDataFolder, "Device.cfc");
        if (System.IO.File.Exists(text2)) {
          result = System.IO.File.ReadAllText(text2);
        } else {
          result = null;
        }
      } catch (Exception ex) {
        SupportWs.SendReport(null, "Error loading local Device.cfc ", "Exception:\n" + ex.ToString(), Support.ReportFormat.Text, Support.ReportTo.TORBENIX_Tool, 2, AppSettings.UserData.CustEmail, Support.ReportType.Question, "Device.cfc");
        // A read failure is reported to support and shown to the user, then treated like a missing
        // file.
        ErrorMessage.Show("Device local data", ex, ErrorMessage.flagCommon.Message);
        result = null;
      }
      return result;
    }
    /// <summary>
    /// Reads the text as a small state machine. A marker line selects the section, and every other
    /// line is a record read under the current section. num holds that section: 0 for handlings,
    /// and 1, 3 or 4 for receivers, cams and players, which are the eCategory values it is later
    /// cast to.
    /// </summary>
    protected static void ParseDeviceData(string xml) {
      ErrorMessage.Init();
      try {
        if (xml == null) {
          xml = Basics.Device.ReadEmbeddedResource("pack://application:,,,/res/Device.cft");
        }
        // The dictionary is replaced before any record is read, so an exception part way through
        // leaves devices holding only the records read until then.
        devices = new Dictionary<int, Device>();
        // Lines must end with Environment.NewLine; text separated any other way is not split into
        // records. Empty lines are dropped.
        string[] array = xml.Split(new string[] {
          Environment.NewLine
        }, StringSplitOptions.RemoveEmptyEntries);
        int num = 0;
        for (int i = 0; i < array.Length; i++) {
          switch (array[i]) {
          case "str":
            DeviceHandling.ClearHandlings();
            num = 0;
            break;
          case "rec":
            num = 1;
            break;
          case "cam":
            num = 3;
            break;
          case "player":
            num = 4;
            break;
          // diseq leaves num unchanged, so records after it are read under the previous section.
          case "diseq":
            break;
          default: {
            string[] array2 = array[i].Split(new char[] {
              '|'
            });
            // A "v|N" line stores N as the catalogue version in any section. A non-numeric N
            // throws and ends the parse.
            if (array2[0] != null && array2[0] == "v") {
              CurrentDeviceVersion = Convert.ToInt32(array2[1]);
              break;
            }
            // A handling record needs at least four fields, and a later record with the same ID
            // overwrites the earlier one. Shorter lines in the str section fall through and are
            // skipped, because the device branch requires num > 0.
            if (num == 0 && array2.Length >= 4) {
              // str section: ID|Name|ManufacturerID|ManufacturerName of a handling
              DeviceHandling.Handlings[Convert.ToInt32(array2[0])] = new DeviceHandling {
                ID = Convert.ToInt32(array2[0]),
                Name = array2[1],
                Manufacturer = new DeviceManufacturer { ID = Convert.ToInt32(array2[2]), Name = array2[3] }
              };
              break;
            }
            // Device records are
            // ID|Name|Resolution|FileExtension|InstructionLink|HandlingId|Options, and lines whose
            // first field is "g" are skipped. Example: "17||1|none|none|5|none" under rec gives
            // the name "Device #17", category Receiver, resolution HD, no file flags and
            // HandlingId 5. A record with fewer than seven fields throws and ends the parse.
            if (num > 0 && (array2[0] == null || array2[0] != "g")) {
              int num2 = Convert.ToInt32(array2[0]);
              string text = array2[1];
              if (text == "") {
                text = "Device #" + num2;
              }
              Device device = new Device(text, num2) {
                Category = (Device.eCategory)num,
                Resolution = (Device.eResolution)Convert.ToInt32(array2[2])
              };
              // The fourth field sets the file flags. The none.png path, in any letter case, sets
              // CreateSubDir; any value other than "none" sets RenameFile. The raw value is stored
              // as FileExtension either way.
              if (array2[3].ToLower() == "data\\devices\\none.png") {
                device.CreateSubDir = true;
              } else {
                if (array2[3].ToLower() != "none") {
                  device.RenameFile = true;
                }
              }
              device.FileExtension = array2[3];
              // The literal "none" marks an absent value. An absent HandlingId keeps the default
              // 0.
              if (array2[4] != "none") {
                device.InstructionLink = array2[4];
              }
              if (array2[5] != "none") {
                device.HandlingId = Convert.ToInt32(array2[5]);
              }
              if (array2[6] != "none") {
                device.Options = array2[6];
              }
              // Only receivers are linked to a handling, and an ID missing from Handlings is reset
              // to 0. The str section must therefore come before the receivers in the text.
              if (device.Category == Device.eCategory.Receiver) {
                if (!DeviceHandling.Handlings.ContainsKey(device.HandlingId)) {
                  device.HandlingId = 0;
                } else {
                  device.DeviceHandling = DeviceHandling.Handlings[device.HandlingId];
                }
              }
              // Add throws on a duplicate device ID. That ends the parse in the catch below, with
              // the records read so far kept.
              devices.Add(num2, device);
            }
            break;
          }
          }
        }
      } catch (Exception ex) {
        // Format errors are reported to support and shown as information; nothing is rethrown.
        SupportWs.SendReport(null, "Error parsing Device data", "Exception:\n" + ex.ToString(), Support.ReportFormat.Text, Support.ReportTo.TORBENIX_Tool, 2, AppSettings.UserData.CustEmail, Support.ReportType.Question, "Device.cfc parsing");
        ErrorMessage.Show("Device data", ex, ErrorMessage.flagCommon.Info);
      }
    }
    /// <summary>
    /// Compares the version on the first line of the local Device.cfc with the first line of a
    /// downloaded catalogue. When the download is newer, it is parsed into memory, but the local
    /// file is not rewritten here. Nothing happens when no local file exists.
    /// </summary>
    public static void CheckAndUpdateDeviceData() {
      string text = LoadLocalDeviceData();
      bool flag = false;
      string text2 = null;
      if (text != null) {
        string data = "";
        try {
          using (WebClient webClient = new WebClient()) {
            // A failed download leaves data empty, which skips the comparison.
            data = webClient.DownloadString("http://support.example/TORBENIXTool56/en-US/Device.cft");
          }
        } catch (Exception ex) {
          SupportWs.SendReport(null, "Error accessing http://support.example/TORBENIXTool56/en-US/Device.cft", "Exception:\n" + ex.ToString(), Support.ReportFormat.Text, Support.ReportTo.TORBENIX_Tool, 2, AppSettings.UserData.CustEmail, Support.ReportType.Question, "Device.cft check");
          ErrorMessage.Show("Update Device Data", ex.ToString(), ErrorMessage.flagCommon.Info);
        }
        if (data != "") {
          string[] array = data.Split(new string[] {
            Environment.NewLine
          }, StringSplitOptions.RemoveEmptyEntries);
          string[] array2 = text.Split(new string[] {
            Environment.NewLine
          }, StringSplitOptions.RemoveEmptyEntries);
          int num = -1;
          int num2 = -1;
          // A version is read only when the first line starts with 'v'; otherwise it stays -1 and
          // no update happens. Example: a local "v|12" and a remote "v|14" give 12 and 14, so the
          // remote text is parsed.
          if (array2[0][0] == 'v') {
            string str = array2[0].Split(new char[] {
              '|'
            })[1];
            num = Convert.ToInt32(str);
          }
          if (array[0][0] == 'v') {
            string str2 = array[0].Split(new char[] {
              '|'
            })[1];
            num2 = Convert.ToInt32(str2);
          }
          if (num != -1 && num2 != -1 && num2 > num) {
            // text2 is a Device.cfc in the user's data location, not the program data file read
            // above. The prompt below appears only when a file already exists there.
            text2 = AppSettings.UserData.CustDataLoc + "\\Device.cfc";
            DeviceInfoService.ParseDeviceData(data);
            flag = true;
          }
        }
      }
      if (flag && File.Exists(text2)) {
        // The user must confirm before OpenLink opens the file.
        bool flag2 = Messages.DisplayOKCancel(StringId.MsgFileDownloaded, new string[] {
        text2
      });
        if (flag2) {
          OpenFileHelper.OpenLink("", text2);
        }
      }
    }
    /// <summary>
    /// Asks the service for a device list newer than CurrentDeviceVersion and stores it as
    /// Device.cfc in the text format ParseDeviceData reads. Nothing is reparsed here, so the new
    /// list takes effect at the next LoadDeviceData.
    /// </summary>
    public static void UpdateDeviceData() {
      Support.QueryResponse response;
      try
      {
        StaticService.GetDeviceListRequest(new Support.GetDeviceListRequest
        {
          DeviceType = Support.DeviceType.AllowedDevices,
          KnownVersion = DeviceInfoService.CurrentDeviceVersion
        }, out response);
      }
      catch (Exception ex)
      {
        // A failed request is shown to the user and ends the update, leaving the local file
        // untouched.
        ErrorMessage.Show("Update Device Data", ex.ToString(), ErrorMessage.flagCommon.Info);
        return;
      }
      if (response != null) {
        List<Support.DeviceInfo> list = null;
        int num = 0;
        if (response.Items != null && response.Items.Count > 0) {
          list = response.Items[0].Items;
          // The first item's response code becomes the version written to the file, and only a
          // positive code leads to a write.
          num = Convert.ToInt32(response.Items[0].ResponseCode);
        }
        // An empty or missing list ends the method without writing, so the existing file is kept.
        if (list == null || list.Count == 0) {
          return;
        }
        if (list != null && num > 0) {
          // written as ParseDeviceData reads it: the catalogue's handlings, then the devices under their category's section
          string text3 = "str" + Environment.NewLine;
          string xml = "";
          // Null Handlings are treated as an empty list, which gives a str section with no
          // records.
          foreach (Support.HandlingInfo handling in response.Items[0].Handlings ?? new List<Support.HandlingInfo>()) {
            text3 += string.Format("{0}|{1}|{2}|{3}{4}", handling.ID, handling.Name, handling.ManufacturerID, handling.ManufacturerName, Environment.NewLine);
          }
          int category = -1;
          foreach (Support.DeviceInfo current in list) {
            // A section marker is written whenever the category differs from the previous device,
            // so devices out of category order give repeated markers, which ParseDeviceData
            // accepts. Categories other than Cam and Player, PcCard included, go under rec and
            // come back as receivers.
            if ((int)current.Category != category) {
              category = (int)current.Category;
              text3 += (category == (int)Device.eCategory.Cam ? "cam" : category == (int)Device.eCategory.Player ? "player" : "rec") + Environment.NewLine;
            }
            // Fields are written in the record order ParseDeviceData expects. A null value becomes
            // an empty field, not "none".
            text3 += string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}{7}", new object[] {
            current.ID,
            current.Name,
            (int)current.Resolution,
            current.FileExtension,
            current.InstructionLink,
            current.HandlingId,
            current.Options,
            Environment.NewLine
          });
          }
          if (text3.Length > 0) {
            // The "v|N" line goes first because CheckAndUpdateDeviceData reads the version from
            // the first line only.
            xml = "v|" + num + Environment.NewLine + text3;
          }
          StoreLocalDeviceData(xml);
        }
      }
    }
    /// <summary>
    /// Each read of these properties rebuilds all three tables from devices in a full pass and
    /// returns one of them.
    /// </summary>
    public static DataTable DevicesTable {
      get {
        return BuildSourceTable("Devices");
      }
    }
    public static DataTable ManufacturerTable {
      get {
        return BuildSourceTable("Manufacturers");
      }
    }
    public static DataTable HandlingTable {
      get {
        return BuildSourceTable("Handling");
      }
    }
    /// <summary>
    /// Builds the Devices, Manufacturers and Handling tables together from devices and returns the
    /// one named by d, or null for any other name. Manufacturer and handling rows come from the
    /// handlings linked to devices and are deduplicated through their ID primary keys.
    /// </summary>
    private static DataTable BuildSourceTable(string d) {
      DataSet dataSet = new DataSet("SourceData");
      DataTable dataTable = new DataTable("Devices");
      dataTable.Columns.Add("ID", typeof(int));
      dataTable.Columns.Add("Name");
      dataTable.Columns.Add("Manufacturer");
      DataTable dataTable2 = new DataTable("Manufacturers");
      dataTable2.Columns.Add("ID", typeof(int));
      dataTable2.Columns.Add("Name");
      dataTable2.PrimaryKey = new DataColumn[] { dataTable2.Columns["ID"] };
      DataTable dataTable3 = new DataTable("Handling");
      dataTable3.Columns.Add("ID", typeof(int));
      dataTable3.Columns.Add("Name");
      dataTable3.PrimaryKey = new DataColumn[] { dataTable3.Columns["ID"] };
      dataSet.Tables.Add(dataTable);
      dataSet.Tables.Add(dataTable2);
      dataSet.Tables.Add(dataTable3);
      foreach (KeyValuePair<int, Device> current in devices) {
        // DeviceHandling returns null for every category except Receiver, so in effect only
        // receivers add manufacturer and handling rows.
        if (current.Value.Category != Device.eCategory.PcCard && current.Value.Category != Device.eCategory.Player && current.Value.DeviceHandling != null) {
          string name = current.Value.DeviceHandling.Name;
          string name2 = current.Value.DeviceHandling.Manufacturer.Name;
          int id = current.Value.DeviceHandling.Manufacturer.ID;
          int id2 = current.Value.DeviceHandling.ID;
          // Rows.Contains looks up the primary key, so a manufacturer shared by several handlings
          // appears once.
          if (!dataTable2.Rows.Contains(id)) {
            dataTable2.Rows.Add(id, name2);
          }
          if (!dataTable3.Rows.Contains(id2)) {
            dataTable3.Rows.Add(id2, name);
          }
        }
        // Every device gets a row. The Manufacturer column holds the manufacturer ID, or DBNull
        // when no handling is linked.
        dataTable.Rows.Add(current.Value.ID, current.Value.Name, current.Value.DeviceHandling != null ? (object)current.Value.DeviceHandling.Manufacturer.ID : DBNull.Value);
      }
      DataTable result;
      if (d == "Devices") {
        result = dataSet.Tables["Devices"];
      } else {
        if (d == "Manufacturers") {
          result = dataSet.Tables["Manufacturers"];
        } else {
          if (d == "Handling") {
            result = dataSet.Tables["Handling"];
          } else {
            result = null;
          }
        }
      }
      return result;
    }
    /// <summary>
    /// One catalogue entry. ParseDeviceData fills Category and Resolution by casting the section
    /// number and the third record field.
    /// </summary>
    public class Device {
      /// <summary>
      /// The values match the section numbers used in ParseDeviceData, so there is no member for 2.
      /// </summary>
      public enum eCategory {
        PcCard = 0,
        Receiver = 1,
        Cam = 3,
        Player = 4
      }
      /// <summary>
      /// SD is 0 and HD is 1, the values the third record field carries.
      /// </summary>
      public enum eResolution {
        SD,
        HD
      }
      public int ID;
      public string Options;
      public string InstructionLink;
      public bool CreateSubDir;
      public bool RenameFile;
      public string FileExtension;
      public int HandlingId;
      public eCategory Category;
      public eResolution Resolution;
      public string Name { get; set; }

      public string DeviceInfoLink { get; set; }

      /// <summary>
      /// Cam and Player share the cam icon, and any other category value gives null.
      /// </summary>
      public string CategoryIcon {
        get {
          string result;
          if (this.Category != eCategory.PcCard) {
            if (this.Category != eCategory.Receiver) {
              if (this.Category != eCategory.Cam) {
                if (this.Category != eCategory.Player) {
                  result = null;
                } else {
                  result = "/Data/Images/Ico_StatusCam.png";
                }
              } else {
                result = "/Data/Images/Ico_StatusCam.png";
              }
            } else {
              result = "/Data/Images/Ico_StatusReceiver.png";
            }
          } else {
            result = "/Data/Images/Ico_StatusPcCard.png";
          }
          return result;
        }
      }
      /// <summary>
      /// The constructor sets DeviceInfoLink to null, so this stays Collapsed until a link is
      /// assigned.
      /// </summary>
      public Visibility DeviceInfoVisibility {
        get {
          Visibility result;
          if (this.DeviceInfoLink != null) {
            result = Visibility.Visible;
          } else {
            result = Visibility.Collapsed;
          }
          return result;
        }
      }
      /// <summary>
      /// These Handling visibility properties read DeviceHandling without a null check, so they
      /// need a receiver with a linked handling. Green is also collapsed when Options is set.
      /// </summary>
      public Visibility HandlingVisibilityGreen {
        get {
          Visibility result;
          if (this.Options == null && this.DeviceHandling.HandlingGreen != null) {
            result = Visibility.Visible;
          } else {
            result = Visibility.Collapsed;
          }
          return result;
        }
      }
      public Visibility HandlingVisibilityYellow {
        get {
          Visibility result;
          if (this.DeviceHandling.HandlingYellow != null) {
            result = Visibility.Visible;
          } else {
            result = Visibility.Collapsed;
          }
          return result;
        }
      }
      public Visibility HandlingVisibilityRed {
        get {
          Visibility result;
          if (this.DeviceHandling.HandlingRed != null) {
            result = Visibility.Visible;
          } else {
            result = Visibility.Collapsed;
          }
          return result;
        }
      }
      public Visibility HandlingVisibilityUnknown {
        get {
          Visibility result;
          if (this.DeviceHandling.HandlingUnknown != null) {
            result = Visibility.Visible;
          } else {
            result = Visibility.Collapsed;
          }
          return result;
        }
      }
      public Device(string name, int id) {
        this.Name = name;
        this.ID = id;
        this.DeviceInfoLink = null;
      }
      public override string ToString() {
        return this.Name;
      }
      DeviceHandling deviceHandling;
      /// <summary>
      /// Reading this while Category is not Receiver discards the stored handling, so it stays null
      /// even if Category later becomes Receiver. Set Category before reading it, as
      /// ParseDeviceData does in its initializer.
      /// </summary>
      public DeviceHandling DeviceHandling {
        get {
          if (this.Category != eCategory.Receiver) {
            this.deviceHandling = null;
          }
          return this.deviceHandling;
        }
        set {
          this.deviceHandling = value;
        }
      }
    }

    static DataTable devicesTable;
    static DataTable manufacturerTable;
    static DataTable handlingTable;
    public DeviceInfoService() {
    }
    static object syncObject = null;
  }
}
