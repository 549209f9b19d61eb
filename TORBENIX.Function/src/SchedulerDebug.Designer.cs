using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace TORBENIX.Function
{
    public partial class SchedulerDebug
    {
        public SchedulerDebug()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lists the scheduler's processes (only the running ones unless "show all" is ticked) with
        /// status and progress.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            object selected = listBox1.SelectedItem;
            listBox1.BeginUpdate();
            listBox1.Items.Clear();
            foreach (int id in Scheduler.ProcessIds(cbShowAll.Checked))
            {
                string line;
                try
                {
                    line = string.Format("{0}: {1} {2} {3:P0} {4}", id, Scheduler.ProcessName(id),
                        Scheduler.IsRunning(id) ? "running" : Scheduler.Status(id).ToString(),
                        Scheduler.ProgressRate(id), Scheduler.StatusMsg(id));
                }
                catch (Exception ex)
                {
                    line = id + ": " + ex.Message;
                }
                listBox1.Items.Add(new ProcessItem { Id = id, Text = line });
            }
            foreach (ProcessItem item in listBox1.Items)
                if (selected is ProcessItem && ((ProcessItem)selected).Id == item.Id)
                    listBox1.SelectedItem = item;
            listBox1.EndUpdate();
        }

        private void cbShowAll_CheckedChanged(object sender, EventArgs e)
        {
            timer1_Tick(sender, e);
        }

        private void butKillCurrent_Click(object sender, EventArgs e)
        {
            ProcessItem item = listBox1.SelectedItem as ProcessItem;
            if (item != null && Scheduler.IsRunning(item.Id))
                Scheduler.Cancel(item.Id);
        }

        private void butKillAll_Click(object sender, EventArgs e)
        {
            Scheduler.CancelAll();
        }

        private class ProcessItem
        {
            public int Id;
            public string Text;
            public override string ToString() { return Text; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.timer1 = new Timer(this.components);
            this.listBox1 = new ListBox();
            this.cbShowAll = new CheckBox();
            this.butKillAll = new Button();
            this.butKillCurrent = new Button();
            this.SuspendLayout();
            this.timer1.Enabled = true;
            this.timer1.Interval = 500;
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
            this.listBox1.Location = new System.Drawing.Point(12, 12);
            this.listBox1.Size = new System.Drawing.Size(460, 238);
            this.listBox1.Name = "listBox1";
            this.cbShowAll.AutoSize = true;
            this.cbShowAll.Location = new System.Drawing.Point(12, 262);
            this.cbShowAll.Name = "cbShowAll";
            this.cbShowAll.Text = "Show all";
            this.cbShowAll.CheckedChanged += new EventHandler(this.cbShowAll_CheckedChanged);
            this.butKillCurrent.Location = new System.Drawing.Point(236, 258);
            this.butKillCurrent.Size = new System.Drawing.Size(115, 23);
            this.butKillCurrent.Name = "butKillCurrent";
            this.butKillCurrent.Text = "Kill current";
            this.butKillCurrent.Click += new EventHandler(this.butKillCurrent_Click);
            this.butKillAll.Location = new System.Drawing.Point(357, 258);
            this.butKillAll.Size = new System.Drawing.Size(115, 23);
            this.butKillAll.Name = "butKillAll";
            this.butKillAll.Text = "Kill all";
            this.butKillAll.Click += new EventHandler(this.butKillAll_Click);
            this.ClientSize = new System.Drawing.Size(484, 293);
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.cbShowAll);
            this.Controls.Add(this.butKillCurrent);
            this.Controls.Add(this.butKillAll);
            this.Name = "SchedulerDebug";
            this.Text = "Scheduler";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
