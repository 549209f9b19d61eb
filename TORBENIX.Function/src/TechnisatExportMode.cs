/*
 * Enumerates export modes; Unkown is -1, the rest count from zero.
 */
using TORBENIX.Basics;
using System.IO;
using System.Xml.Serialization;

namespace TORBENIX.Function
{
    public enum TechnisatExportMode
    {
        Unkown = -1,
        File = 0,
        Mediaport = 1,
        HDD = 2
    }
}
