using System.Configuration;

namespace TORBENIX.Basics
{
	/// <summary>
	/// Base of the preference classes.
	/// </summary>
	public class Preferences
	{
	}

	/// <summary>
	/// Configuration section of the GUI preferences.
	/// </summary>
	internal class GuiSection : ConfigurationSection
	{
	}
}
