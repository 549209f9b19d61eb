using System.Xml;

namespace TORBENIX.Projects.DiskMenus
{
    /// <summary>
    /// Writes XML through the base XmlTextWriter; only WriteStartDocument is overridden, everything
    /// else behaves as the base writer.
    /// </summary>
    public class XmlTextWriterFormattedNoDeclaration : XmlTextWriter
    {
        public XmlTextWriterFormattedNoDeclaration(System.IO.TextWriter writer)
            : base(writer)
        {
        }

        public override void WriteStartDocument()
        {
            // don't write anything
            throw new System.ApplicationException();
        }
    }
}
