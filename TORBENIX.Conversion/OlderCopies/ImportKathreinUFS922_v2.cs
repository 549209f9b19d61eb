using TORBENIX.TS;
using TORBENIX.Basics.Data;
using TORBENIX.Projects;
namespace TORBENIX.Conversion
{
	/// <summary>
	/// Detect and import UFS922 v2 (for test only)
	/// </summary> 
	public class ImportKathreinUFS922_v2 : ImportBase
	{
	}
}
