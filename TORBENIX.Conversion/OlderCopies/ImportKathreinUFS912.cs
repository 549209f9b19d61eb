using TORBENIX.Basics.Data;
using TORBENIX.Projects;

namespace TORBENIX.Conversion
{
    /// <summary>
    /// Detect and Import (Name on harddisk: analog Stream) for Kathrein UFS 912
    /// </summary> 
    public class ImportKathreinUFS912 : ImportBase
    {
    }
}
