using System;
using System.Xml.Serialization;

namespace TORBENIX.Projects
{
    /// <summary>
    /// This has some information that is specific to camcorders.
    /// It has:
    /// (1) Wraparound information -- this is calculated each time a
    /// new project is created.
    /// 
    /// I put this in a separate class since we can only know about
    /// the wraparounds after the file is analyzed (which is after the
    /// project was loaded).  So we have to set the wraparound info in
    /// the cutlist, and I don't want to write that meta data into
    /// the project file (since the cutlist is part of the project).
    /// 
    /// So the only way is to keep wraparound info in a separate file
    /// with the same name as the project file.
    /// </summary>
    public class CamcorderInfo
    {
        /// <summary>
        /// Wraparounds are known only after the file has been analyzed. Keeping them here, in a
        /// file beside the project file, keeps them out of the cut list that is stored in the
        /// project.
        /// </summary>
        public CutList WraparoundInfo { get; set; }

        public CamcorderInfo()
        {
            WraparoundInfo = new CutList();
        }
    }
}
