/*
 * Fixed English interface texts as read-only properties: the main window title, the warnings for
 * an unset or missing output folder, and the results of checking an export file name, from too
 * short or too long to illegal characters.
 */
namespace TORBENIX.Basics
{
	/// <summary>
	/// Texts shown by Basics.
	/// </summary>
	public static class GuiLabels
	{
		public static string MainWindow_Title => "TORBENIX-Studio";
		public static string MainWindow_OutputFolderNotSet => "The output folder is not set.";
		public static string MainWindow_OutputFolderIsMissing => "The output folder is missing";
		public static string CheckExportFileName_TooShort => "The file name is too short.";
		public static string CheckExportFileName_TooLong => "The file name is too long.";
		public static string CheckExportFileName_TooCommon => "The file name is too common.";
		public static string CheckExportFileName_Chopped => "The file name will be shortened on the target.";
		public static string CheckExportFileName_IllegalChars => "The file name contains an illegal character";
	}
}
