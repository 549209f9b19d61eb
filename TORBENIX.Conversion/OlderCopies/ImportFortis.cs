using TORBENIX.Basics;
using TORBENIX.Basics.Data;
using TORBENIX.Projects;
using TORBENIX.Services;
using TORBENIX.TS;

namespace TORBENIX.Conversion
{
	/// <summary>
	/// Import Fortis V6 Mediarecorder
	/// </summary>
	public class ImportFortis : ImportBase
	{
	}
}
