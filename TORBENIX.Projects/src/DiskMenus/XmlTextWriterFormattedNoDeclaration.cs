/*
 * An XmlTextWriter whose WriteStartDocument writes nothing, so its output carries no XML
 * declaration.
 */
using System.IO;
using System.Xml;

namespace TORBENIX.Projects.DiskMenus
{
	public class XmlTextWriterFormattedNoDeclaration : XmlTextWriter
	{
		public XmlTextWriterFormattedNoDeclaration(TextWriter writer)
			: base(writer)
		{
		}

		#region Overridden Methods

		public override void WriteStartDocument()
		{
		}

		#endregion
	}
}
