namespace TORBENIX.TS
{
	/// <summary>
	/// Element type of ItemRegistry.Items (an obfuscated name); nothing creates or reads items.
	/// </summary>
	internal class f
	{
	}
}
