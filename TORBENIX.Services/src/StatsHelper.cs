/*
 * Keeps static usage flags and the last export type. It sends that type's enum name, such as
 * "ExpTS", to the support service as one statistics entry with a call count of 1 and the current
 * language index.
 */
using System;
using System.Windows;
using TORBENIX.Basics;

namespace TORBENIX.Services
{
  public static class StatsHelper
  {
    public static bool flagDidMenu;
    public enum ExportType
    {
      None = 0,
      ExpMPEG = 1,
      ExpDemux = 2,
      ExpTS = 3,
      ExpM2TS = 4,
      ExpRecode = 5,
      ExpTechnisat = 6,
      ExpDevice = 7,
      ExpDiscDVD = 8,
      ExpDiscBD = 9
    }
    public static ExportType exportType;
    public static bool flagDidImpUPnP;
    public static bool flagDidImpLocal;
    public static bool flagDidImpChunk;
    public static bool flagDidImpTechnisat;
    public static bool flagDidManErrScan;

    public static void SendStatsOnExport() {
      Support.ArrayOfString functions = new Support.ArrayOfString();
      functions.Add(exportType.ToString());
      SupportWs.SendStats(null, 0, functions, 1, Convert.ToInt32(LanguageTool.CurrentLanguageIndex));
    }
  }
}
