using System.Windows;

namespace TORBENIX.Basics
{
	/// <summary>
	/// Message box of the program, titled with the product name.
	/// </summary>
	public static class TorbenixMessageBox
	{
		public static void Show(string text)
		{
			MessageBox.Show(text, GuiLabels.MainWindow_Title);
		}
	}
}
