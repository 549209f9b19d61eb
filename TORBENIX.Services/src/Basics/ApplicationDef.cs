using System;
using System.IO;

namespace TORBENIX.Basics
{
  /// <summary>
  /// State of the running application as the web services report it.
  /// </summary>
  public static class ApplicationDef
  {
    /// <summary>Status codes of the vendor system and of this application, from the service status.</summary>
    public static int Webservice_SystemOnline;
    public static int Webservice_AppOnline;

    /// <summary>Release date of this version: a licence valid only before it does not cover it.</summary>
    public static DateTime TORBENIXTools_Version = File.GetLastWriteTime(typeof(ApplicationDef).Assembly.Location);
  }
}
