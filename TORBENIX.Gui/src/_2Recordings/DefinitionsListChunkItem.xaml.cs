using System.Windows.Controls;

namespace TORBENIX.Gui._2Recordings
{
    /// <summary>
    /// Row of the chunk recording dialog: a recording folder and its file count.
    /// </summary>
    public partial class DefinitionsListChunkItem : UserControl
    {
        public RecInfo RecInfo { get; private set; }

        public DefinitionsListChunkItem(RecInfo recInfo)
        {
            InitializeComponent();
            RecInfo = recInfo;
            TB_name.Text = recInfo.Name;
            TB_files.Text = "(" + (recInfo.RecFiles == null ? 0 : recInfo.RecFiles.Length) + ")";
        }
    }
}
