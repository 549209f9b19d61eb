/*
 * Empty subclass of ImportBase that adds no members or behaviour.
 */
namespace TORBENIX.Conversion
{
	public class ImportVantageVT1: ImportBase
	{
	}
}
