using TORBENIX.Projects;

namespace TORBENIX.Conversion
{
	/// <summary>
	/// Detect and import Topfield 7700
	/// </summary> 
	public class ImportTopfield7700 : ImportBase
	{
	}
}
