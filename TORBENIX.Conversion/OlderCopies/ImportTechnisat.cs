using TORBENIX.Projects;

namespace TORBENIX.Conversion
{
	/// <summary>
	/// Detect and import Technisat
	/// </summary> 
	public class ImportTechnisat : ImportBase
	{
	}
}
