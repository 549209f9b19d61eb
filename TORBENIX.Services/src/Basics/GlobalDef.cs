namespace TORBENIX.Basics
{
  /// <summary>
  /// Fixed settings of this build for the web services.
  /// </summary>
  public static class GlobalDef
  {
    /// <summary>Folder name of the device data under ProgramData; null: the last word of the program folder's name.</summary>
    public static string devicePath = null;

    public static bool AllowOemDataUpdate = false;

    /// <summary>Folder of the licence files, relative to the program folder.</summary>
    public static string LicencesPath = "Licences";

    /// <summary>Public keys of the service certificates; none are known to this build.</summary>
    public static string Webservice_Service_Certificates = null;
  }
}
