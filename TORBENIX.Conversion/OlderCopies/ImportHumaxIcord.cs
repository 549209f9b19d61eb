/*
 * Declares an import class deriving from ImportBase that adds no members.
 */
using TORBENIX.TS;
using TORBENIX.Basics.Data;
using TORBENIX.Projects;

namespace TORBENIX.Conversion
{
	public class ImportHumaxIcord : ImportBase
	{ 
	}
}
