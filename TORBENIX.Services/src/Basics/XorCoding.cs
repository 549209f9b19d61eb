using System;

namespace TORBENIX.Basics
{
  /// <summary>
  /// The coding of the vendor's promo data. Its key is not part of this build, so coded data cannot be read.
  /// </summary>
  public static class XorCoding
  {
    public static string Decode(string coded)
    {
      throw new NotSupportedException("Coded promo data cannot be read by this build.");
    }
  }
}
