using TORBENIX.Basics;
using TORBENIX.Basics.Basics;
using TORBENIX.Basics.Data;
using TORBENIX.Projects;
using TORBENIX.TS;

namespace TORBENIX.Conversion
{
	/// <summary>
	/// Detect import for Vantage Garant VT1.
	/// </summary> 
	public class ImportVantageVT1 : ImportBase
	{
	}
}
