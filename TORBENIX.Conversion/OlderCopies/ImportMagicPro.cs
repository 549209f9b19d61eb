using TORBENIX.TS;
using TORBENIX.Basics.Data;
using TORBENIX.Projects;

namespace TORBENIX.Conversion
{
	/// <summary>
	/// Detect and import MagicPro
	/// </summary> 
	public class ImportMagicPro : ImportBase
	{ 
	}
}
