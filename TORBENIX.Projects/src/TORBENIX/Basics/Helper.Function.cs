using System;
using System.Drawing;
using System.Windows.Forms;

namespace TORBENIX.Basics
{
  /// <summary>
  /// What the export jobs (TORBENIX.Function) ask of the studio: messages to its main window, window
  /// placement, colours.
  /// </summary>
  public static partial class Helper
  {
    /// <summary>
    /// Size and place of a tool window.
    /// </summary>
    public class WindowPlacement
    {
      public int X, Y, Width, Height;
    }

    /// <summary>
    /// The user's choice to abort a running step.
    /// </summary>
    public class AbortOption
    {
      public bool Abort { get; set; }
    }

    /// <summary>
    /// The TSR event window's place.
    /// </summary>
    public static WindowPlacement WindowTsr = new WindowPlacement { X = 100, Y = 100, Width = 480, Height = 440 };

    /// <summary>
    /// Raised with a named action for the studio (e.g. "OnFunctionFailed") and its argument.
    /// </summary>
    public static event Action<string, string> ActionRequested;

    /// <summary>
    /// Raised with the text the main window shows as output line (e.g. the export folder).
    /// </summary>
    public static event Action<string> OutputTextChanged;

    public static void DoSome(string action, string argument)
    {
      Logger.Instance.Info("Action " + action + " " + argument);
      Action<string, string> handler = ActionRequested;
      if (handler != null)
        handler(action, argument);
    }

    public static void SetOutputTextToMainWindow(string text)
    {
      Action<string> handler = OutputTextChanged;
      if (handler != null)
        handler(text);
    }

    /// <summary>
    /// Index of the first cut area a scan or merge uses: all areas are used.
    /// </summary>
    public static int DecideWhichCutAreaUse(int minimumLength = 0)
    {
      return 0;
    }

    /// <summary>
    /// Colour of hue (0..1), saturation and brightness (0..1).
    /// </summary>
    public static System.Drawing.Color FromAhslToColor(float hue, float saturation, float brightness)
    {
      double h = (hue - Math.Floor(hue)) * 6;
      double c = brightness * saturation;
      double x = c * (1 - Math.Abs(h % 2 - 1));
      double m = brightness - c;
      double r = 0, g = 0, b = 0;
      switch ((int)h)
      {
        case 0: r = c; g = x; break;
        case 1: r = x; g = c; break;
        case 2: g = c; b = x; break;
        case 3: g = x; b = c; break;
        case 4: r = x; b = c; break;
        default: r = c; b = x; break;
      }
      return System.Drawing.Color.FromArgb((int)((r + m) * 255), (int)((g + m) * 255), (int)((b + m) * 255));
    }

    public static void FillForm(Form form, WindowPlacement placement)
    {
      form.StartPosition = FormStartPosition.Manual;
      form.Bounds = new Rectangle(placement.X, placement.Y, placement.Width, placement.Height);
    }
  }
}
