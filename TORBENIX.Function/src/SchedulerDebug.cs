/*
 * Declares the fields of a form: a component container, a timer, a list box, a check box and two
 * buttons.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace TORBENIX.Function
{
    public partial class SchedulerDebug : Form
    {
        private IContainer components;
        private Timer timer1;
        private ListBox listBox1;
        private CheckBox cbShowAll;
        private Button butKillAll;
        private Button butKillCurrent;
    }
}
