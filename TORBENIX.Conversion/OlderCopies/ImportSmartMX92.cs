using TORBENIX.Basics;
using TORBENIX.Basics.Data;
using TORBENIX.Projects;
using TORBENIX.Services;
using TORBENIX.TS;

namespace TORBENIX.Conversion
{
	/// <summary>
	/// Import für SmartMX92, TechniSat SkyStar258, TechniSat ATMOS
	/// </summary> 
    public class ImportSmartMX92 : ImportBase
	{
	}
}
