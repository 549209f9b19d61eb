using TORBENIX.TS;
using TORBENIX.Basics.Data;
using TORBENIX.Projects;

namespace TORBENIX.Conversion
{
	/// <summary>
	/// Detect and import UFS922
	/// </summary> 
	public class ImportKathreinUFS922 : ImportBase
	{ 
	}
}
