using System.Globalization;

namespace TORBENIX.Basics
{
  /// <summary>
  /// The language the user works in, as the index of LanguageManager.Languages.
  /// </summary>
  public static class LanguageTool
  {
    public static int CurrentLanguageIndex
    {
      get
      {
        LanguageDef language = LanguageManager.FindByCode(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
        return language != null ? LanguageManager.Languages.IndexOf(language) : -1;
      }
    }
  }
}
