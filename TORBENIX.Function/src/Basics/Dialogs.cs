using System;
using System.Drawing;
using System.Windows.Forms;
using TORBENIX.Projects;

namespace TORBENIX.Basics
{
  /// <summary>
  /// Question window of the jobs: a text with up to three buttons and an optional check box, or hosted
  /// content with one OK button. ShowDialog tells which button was pressed.
  /// </summary>
  public class PromtWindows : Form
  {
    public enum Result
    {
      None,
      First,
      Second,
      Third
    }

    private Result _result = Result.None;
    private readonly CheckBox _checkBox;
    private readonly FlowLayoutPanel _buttons;

    public PromtWindows(string text, string title, string first, string second, string third)
      : this(text, title, first, second, third, false, 0)
    {
    }

    public PromtWindows(string text, string title, string first, string second, string third, bool withCheckBox)
      : this(text, title, first, second, third, withCheckBox, 0)
    {
    }

    /// <param name="defaultButton">1..3: the button Enter presses; 0 none</param>
    public PromtWindows(string text, string title, string first, string second, string third, bool withCheckBox, int defaultButton)
      : this(title)
    {
      var label = new Label { Text = text, Dock = DockStyle.Fill, Padding = new Padding(10) };
      Controls.Add(label);
      label.BringToFront();
      AddButton(first, Result.First, defaultButton == 1);
      AddButton(second, Result.Second, defaultButton == 2);
      AddButton(third, Result.Third, defaultButton == 3);
      if (withCheckBox)
      {
        _checkBox = new CheckBox { Text = Settings.Language().Translate("Do not ask again"), AutoSize = true };
        _buttons.Controls.Add(_checkBox);
      }
    }

    /// <summary>
    /// Hosts content (a control) under the title of managedBy, with one button.
    /// </summary>
    public PromtWindows(object content, object managedBy, string ok)
      : this(managedBy == null ? "" : managedBy.ToString())
    {
      Control control = content as Control;
      if (control != null)
      {
        control.Dock = DockStyle.Fill;
        Controls.Add(control);
        control.BringToFront();
      }
      AddButton(ok, Result.First, true);
    }

    private PromtWindows(string title)
    {
      Text = title;
      StartPosition = FormStartPosition.CenterParent;
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MinimizeBox = MaximizeBox = false;
      ClientSize = new Size(460, 200);
      _buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 40 };
      Controls.Add(_buttons);
    }

    private void AddButton(string text, Result result, bool isDefault)
    {
      if (string.IsNullOrEmpty(text))
        return;
      var button = new Button { Text = text, AutoSize = true };
      button.Click += (s, e) =>
      {
        _result = result;
        WaiterString = text;
        DialogResult = DialogResult.OK;
      };
      _buttons.Controls.Add(button);
      if (isDefault)
        AcceptButton = button;
    }

    /// <summary>
    /// The text of the button pressed.
    /// </summary>
    public string WaiterString { get; set; }

    public bool IsChecked { get { return _checkBox != null && _checkBox.Checked; } }

    public new Result ShowDialog()
    {
      base.ShowDialog();
      return _result;
    }
  }

  /// <summary>
  /// A message with an OK button; error marks it as an error.
  /// </summary>
  public class CustomMessageBox
  {
    private readonly string _text, _title;
    private readonly bool _error;

    public CustomMessageBox(string text, string title, bool error)
    {
      _text = text;
      _title = title;
      _error = error;
    }

    public DialogResult ShowDialog()
    {
      return MessageBox.Show(_text, _title, MessageBoxButtons.OK, _error ? MessageBoxIcon.Error : MessageBoxIcon.Information);
    }
  }

  /// <summary>
  /// Choice of the TechnisatMedia device to export to (ids 1..19).
  /// </summary>
  public class TechnisatMediaExportSelector : UserControl
  {
    private readonly NumericUpDown _id = new NumericUpDown { Minimum = 1, Maximum = 19, Value = 1 };

    public TechnisatMediaExportSelector()
    {
      Controls.Add(new Label { Text = Settings.Language().Translate("Device"), AutoSize = true, Location = new Point(10, 12) });
      _id.Location = new Point(120, 10);
      Controls.Add(_id);
    }

    public int SelectedDeviceId { get { return (int)_id.Value; } }
  }

  /// <summary>
  /// The merge window's "ask me before merging" choice.
  /// </summary>
  public static class AskMeOnMergeWindow
  {
    private static bool _isChecked = true;

    public static bool IsChecked
    {
      get { return _isChecked; }
      set { _isChecked = value; }
    }
  }
}

namespace TORBENIX.Gui.Icons
{
  /// <summary>
  /// The icons of the export windows (blank placeholders).
  /// </summary>
  public static class CutMp4Icon
  {
    private static Icon _normalProtection;

    public static Icon NormalProtection
    {
      get
      {
        if (_normalProtection == null)
          _normalProtection = new Icon(typeof(CutMp4Icon).Assembly.GetManifestResourceStream("TORBENIX.Function.Blank.ico"));
        return _normalProtection;
      }
    }
  }
}
