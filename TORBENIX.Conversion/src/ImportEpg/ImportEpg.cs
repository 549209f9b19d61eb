/*
 * Declares an empty ImportEpg class with no base class.
 */
using TORBENIX.Projects;

namespace TORBENIX.Conversion.ImportEpg
{
	public class ImportEpg
	{
	}
}
