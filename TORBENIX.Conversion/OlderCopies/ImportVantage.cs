using TORBENIX.Basics;
using TORBENIX.Basics.Basics;
using TORBENIX.Projects;

namespace TORBENIX.Conversion
{
	/// <summary>
	/// Detect import for a Vantage .
	/// </summary> 
	public class ImportVantage : ImportBase
	{
	}
}
