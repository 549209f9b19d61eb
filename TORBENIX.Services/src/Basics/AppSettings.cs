namespace TORBENIX.Basics
{
  /// <summary>
  /// The customer's data the services send and the licence state they keep.
  /// </summary>
  public static class AppSettings
  {
    public static class UserData
    {
      public static string CustEmail { get; set; }

      /// <summary>Trial days left, set by the licence layer; none until it says so.</summary>
      public static int TrialDaysRemaining { get; set; }

      public static bool LicenceExpired { get; set; }

      /// <summary>Folder of the customer's own data files.</summary>
      public static string CustDataLoc { get; set; }
    }
  }
}
