/*
 * Shows capture events and an overview in modal Windows Forms dialogs. BinaryReaderEventForm
 * subscribes to the static BinaryReaderEvent.NewEntryFound when it is constructed. The handler
 * only appends text to a list under a lock. A 100 ms Windows Forms timer, which ticks on the UI
 * thread, moves that list into the list box. BinaryReaderEventFormStarter starts a background read
 * of the capture file, then builds and shows the event form; disposing the form removes the
 * subscription and stops the timer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using TORBENIX.Conversion;
using TORBENIX.Basics;
using TORBENIX.Projects; // Settings
using PvLogiciels.dotNetProtector.Runtime;

namespace TORBENIX.Function
{
  public class BinaryReaderEventForm : Form
  {
    /// <summary>
    /// Lines queued by newEvent and drained by _timer_Tick; it is only touched while _lock is held.
    /// </summary>
    List<string> _newEntry = new List<string>();
    /// <summary>
    /// Static, so all instances of the form share one lock even though each has its own queue.
    /// </summary>
    static object _lock = new object();

    System.Windows.Forms.Timer _timer;
    
    /// <summary>
    /// Creates the form, shows it modally and disposes it when the dialog closes, which also
    /// unsubscribes it from the event.
    /// </summary>
    public static void ShowWindow()
    {
      using (BinaryReaderEventForm Overview = new BinaryReaderEventForm())
      {
        Overview.ShowDialog();
      }
    }
    
    public BinaryReaderEventForm()
    {
      WhiteBoxProtection.ExecutedMethod(40153301);

      _timer = new System.Windows.Forms.Timer();
      // At 100 ms, a queued entry reaches the list box at most about a tenth of a second after it
      // arrives.
      _timer.Interval = 100;
      _timer.Tick += _timer_Tick;
      _timer.Start();
      

      // Subscribed through the type name, so the event is static and keeps a reference to this
      // form until Dispose removes the handler.
      BinaryReaderEvent.NewEntryFound += newEvent;
      
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      InitializeComponent();
    }
    
    void _timer_Tick(object sender, EventArgs e)
    {
      WhiteBoxProtection.ExecutedMethod(-2099012303);

      int count = 0;
      lock (_lock)
      {
        // Each line is inserted at index 0, so the newest entry ends on top: queuing A then B
        // shows B above A.
        if (_newEntry.Count > 0)
        {
          foreach (string line in _newEntry)
          {
            this.listBox1.Items.Insert(0, line);
            ++count;
          }
          // Cleared while the lock is still held, so no entry added by newEvent can fall between
          // the loop and the clear and be lost.
          _newEntry.Clear();
          // SendKeys presses Up count times in whichever control has focus, e.g. "{UP 3}" after
          // three inserts.
          if (count > 0)
            SendKeys.Send("{UP " + count.ToString() + "}");
        }
      }
    }
    
    /// <summary>
    /// Handler for NewEntryFound: it queues the text and returns an empty string, leaving all
    /// control access to the timer.
    /// </summary>
    string newEvent(string arg)
    {
      WhiteBoxProtection.ExecutedMethod(-694843921);

      lock (_lock)
      {
        _newEntry.Add(arg);
      }
      return "";
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      WhiteBoxProtection.ExecutedMethod(29909);
      if (disposing)
      {
        // Removing the handler releases the form from the static event; without it the disposed
        // form would still receive entries.
        BinaryReaderEvent.NewEntryFound -= newEvent;

        // Stopped so that no tick runs against a disposed list box.
        _timer.Stop();

        if (components != null)
          components.Dispose();
      }
      base.Dispose(disposing);
    }

    private IContainer components;
    private ListBox listBox1;
    private Label label1;
    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BinaryReaderEventForm));
      this.listBox1 = new System.Windows.Forms.ListBox();
      this.label1 = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // listBox1
      // 
      this.listBox1.FormattingEnabled = true;
      this.listBox1.Location = new System.Drawing.Point(12, 103);
      this.listBox1.Name = "listBox1";
      this.listBox1.Size = new System.Drawing.Size(445, 277);
      this.listBox1.TabIndex = 1;
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(12, 19);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(445, 52);
      this.label1.TabIndex = 2;
      // 
      // BinaryReaderOverviewForm
      // 
      this.ClientSize = new System.Drawing.Size(472, 420);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.listBox1);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "BinaryReaderOverviewForm";
      this.Text = "BinaryReaderOverviewForm";
      this.ResumeLayout(false);
      this.PerformLayout();
    }


    #endregion

  }
  
  public class BinaryReaderEventFormStarter
  {
    public static void DebugWindow2()
    {
      WhiteBoxProtection.ExecutedMethod(-100005);
      // The window opens only if the capture file named in Settings exists; otherwise an error is
      // logged.
      if (File.Exists(Settings.TsrDataFilename))
      {
        BinaryReaderEvent tsr = new BinaryReaderEvent();
        tsr.ReadLogBackground(false);
        
        BinaryReaderEventForm form = new BinaryReaderEventForm();
        TORBENIX.Basics.Helper.FillForm(form, TORBENIX.Basics.Helper.WindowTsr);
        form.Icon = new Icon(TORBENIX.Gui.Icons.CutMp4Icon.NormalProtection, 40, 40);

        form.ShowInTaskbar = true;
        form.MaximizeBox = true;
        form.Text = "TORBENIX TSR Event watch window";
        // ShowDialog blocks until the window closes; Dispose then unsubscribes the form and stops
        // its timer.
        form.ShowDialog();
        form.Dispose();
      }
      else
        Logger.Instance.Error("No TSR capture activated!");
    }
  }
  
  /// <summary>
  /// A fixed dialog whose only control is a hidden list box; its timer tick does nothing beyond the
  /// protection call.
  /// </summary>
  public class BinaryReaderOverviewForm : Form
  {
    System.Windows.Forms.Timer _timer;
    
    public static void ShowWindow()
    {
      using (BinaryReaderOverviewForm Overview = new BinaryReaderOverviewForm())
      {
        Overview.ShowDialog();
      }
    }
    
    public BinaryReaderOverviewForm()
    {
      WhiteBoxProtection.ExecutedMethod(-16777150);

      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      InitializeComponent();
    }
    
    void _timer_Tick(object sender, EventArgs e)
    {
      WhiteBoxProtection.ExecutedMethod(64);

    }


    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      WhiteBoxProtection.ExecutedMethod(40154333);
      if (disposing && (components != null))
      {
        components.Dispose();
        _timer.Stop();
      }
      base.Dispose(disposing);
    }

    private IContainer components;
    private ListBox listBox1;
    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BinaryReaderOverviewForm));
      this.listBox1 = new System.Windows.Forms.ListBox();
      this.SuspendLayout();
      // 
      // listBox1
      // 
      this.listBox1.FormattingEnabled = true;
      this.listBox1.Location = new System.Drawing.Point(12, 12);
      this.listBox1.Name = "listBox1";
      this.listBox1.Size = new System.Drawing.Size(349, 95);
      this.listBox1.TabIndex = 0;
      this.listBox1.Visible = false;
      // 
      // BinaryReaderOverviewForm
      // 
      this.ClientSize = new System.Drawing.Size(414, 337);
      this.Controls.Add(this.listBox1);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "BinaryReaderOverviewForm";
      this.Text = "BinaryReaderOverviewForm";
      this.ResumeLayout(false);

    }


    #endregion
  }
}
