using TORBENIX.Basics.Data;
using TORBENIX.Projects;

namespace TORBENIX.Conversion
{
    /// <summary>
    /// Detect and Import for Kathrein UFS931
    /// </summary> 
    public class ImportKathreinUFS931 : ImportBase
    {
    }
}
