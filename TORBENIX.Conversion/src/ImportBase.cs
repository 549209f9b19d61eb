/*
 * Empty base class for the Import types; it declares no members.
 */
namespace TORBENIX.Conversion
{
	public class ImportBase
	{
	}
}
