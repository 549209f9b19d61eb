using System.Windows;

namespace TORBENIX.Projects
{
  /// <summary>
  /// Shows GuiWorkerInterface's title and waiting text while a project loads.
  /// </summary>
  public partial class LoadingWindow : Window
  {
    public LoadingWindow()
    {
      InitializeComponent();
      if (!string.IsNullOrEmpty(GuiWorkerInterface.DialogTitle))
        Title = GuiWorkerInterface.DialogTitle;
      WaitingTextBlock.Text = GuiWorkerInterface.WaitingText;
    }

    public void SetOwnerWindow(Window owner)
    {
      if (owner != null && owner != this && owner.IsLoaded)
        Owner = owner;
    }
  }
}
