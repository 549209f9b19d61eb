/*
 * Code-behind for three list-entry user controls, one each for chapter, cut and error rows. Each
 * constructor only loads the control's XAML, and the cut control also carries a DataContextChanged
 * handler with an empty body.
 */
using System.Windows;
using System.Windows.Controls;
using TORBENIX.Basics;

namespace TORBENIX.Gui._2Recordings
{
    public partial class DefinitionsListChapterItem : System.Windows.Controls.UserControl
    {
        public DefinitionsListChapterItem()
        {
            InitializeComponent();
        }
    }

    public partial class DefinitionsListCutItem : System.Windows.Controls.UserControl
    {
        public DefinitionsListCutItem()
        {
            InitializeComponent();
        }

        private void Grid_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
    }


    public partial class DefinitionsListErrorItem : System.Windows.Controls.UserControl
    {
        public DefinitionsListErrorItem()
        {
            InitializeComponent();
        }
    }
}
