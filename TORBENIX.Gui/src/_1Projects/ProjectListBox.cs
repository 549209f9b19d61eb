/*
 * Lists the projects in a list box, ordered by the OrderBy combo box, and opens or deletes the
 * selected one. RefreshProjectList clears the items, shows a loading indicator and runs a
 * BackgroundWorker that fetches the projects and loads each one's parameters off the UI thread.
 * Its completion handler then runs on the UI thread, fills the list, selects the open project or
 * the first entry, and enables the control. Opening asks for confirmation and then runs on a
 * background STA thread that sends each UI step through the Dispatcher. While the control is
 * disabled, selecting an item does not open a project.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using TORBENIX.Gui._2Recordings;
using TORBENIX.Projects;

namespace TORBENIX.Gui._1Projects
{
    /// <summary>
    /// Interaktionslogik für ProjectListBox.xaml
    /// </summary>
    public partial class ProjectListBox : UserControl
    {
        public delegate void RefreshProjectListDelegate(List<Project> items);
        /// <summary>
        /// Written by the worker thread and read by the completion handler; the worker finishing
        /// before completion runs orders the two.
        /// </summary>
        private List<Project> projectList;
        /// <summary>
        /// Set by Delete_Click to the index of the item being deleted.
        /// </summary>
        private int selPrjItmIdx;
        public delegate void OpenProjectDelegate(object obj);

        public ProjectListBox()
        {
            this.InitializeComponent();

            // Items are added as Clipcount, LastChanged, Name, so they get indices 0, 1 and 2;
            // that index is what GetSearchedProjects receives.
            ComboBoxItem cbi2 = new ComboBoxItem();
            cbi2.Content = (string)System.Windows.Application.Current.FindResource("Clipcount");
            this.OrderBy.Items.Add(cbi2);
            ComboBoxItem cbi3 = new ComboBoxItem();
            cbi3.Content = (string)System.Windows.Application.Current.FindResource("LastChanged");
            this.OrderBy.Items.Add(cbi3);
            ComboBoxItem cbi1 = new ComboBoxItem();
            cbi1.Content = (string)System.Windows.Application.Current.FindResource("Name");
            this.OrderBy.Items.Add(cbi1);

            // The SelectedIndex assignment comes last and wins, so Name (index 2) ends up
            // selected, not LastChanged.
            this.OrderBy.SelectedValue = cbi3;
            this.OrderBy.SelectedIndex = 2;
        }
                
        public void RefreshProjectList()
        {
            // clean up old ui
            List<int> remove = new List<int>();

            int idx = 0;
            foreach (object obj in ListBox.Items)
            {
                remove.Add(idx);
                idx++;
            }

            // Indices are removed highest first, so each RemoveAt leaves the lower indices valid;
            // with 3 items, 2, 1 and 0 are removed in that order.
            remove.Reverse();

            foreach (int i in remove)
            {
                ListBox.Items.RemoveAt(i);
            }

            // and create new ui
            this.ListBoxLoading.Visibility = Visibility.Visible;
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(this.worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.worker_RunWorkerCompleted);

            // The OrderBy index is read here on the UI thread and handed to the worker as its
            // argument.
            worker.RunWorkerAsync(this.OrderBy.SelectedIndex);
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // After a cancellation or an error from DoWork, the list stays empty, the loading
            // indicator stays visible and IsEnabled is left as it was.
            if (!e.Cancelled && e.Error == null)
            {
                this.DoRefreshProjectListInThreadResult(this.projectList);
            }
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            this.projectList = Session.Instance.getProjectsFunctions().GetSearchedProjects((int)e.Argument);
            foreach (Project item in this.projectList)
            {
                // Called for each project on the worker thread, before any of the items reach the
                // UI.
                item.GetParameter();
            }
        }
        private void DoRefreshProjectListInThreadResult(List<Project> items)
        {
            this.ListBoxLoading.Visibility = Visibility.Collapsed;

            foreach (Project item in items)
            {
                ListBoxItem lbi = new ListBoxItem();
                lbi.Content = item;
                lbi.IsSelected = false;
                this.ListBox.Items.Add(lbi);
            }

            // select the projekt...
            object selItm = null;
            if (Session.Instance.GetProject().IsValid())
            {
                // ... that is open, found by its name (the list is sorted by OrderBy, so its id is no index)
                foreach (object obj in this.ListBox.Items)
                {
                    // The loop does not break, so if several names match when case is ignored, the
                    // last match is selected.
                    if (string.Equals(((Project)((ListBoxItem)obj).Content).name, Session.Instance.GetProject().name, StringComparison.OrdinalIgnoreCase))
                        selItm = obj;
                }
            }
            else
            {
                // ... or the first one
                foreach (object obj in this.ListBox.Items)
                {
                    // Items are only added as ListBoxItems above, so the first item passes this
                    // check.
                    if (obj.GetType().IsEnum == false)
                    {
                        selItm = obj;
                        break;
                    }
                }
            }

            if (selItm != null)
            {
                this.ListBox.SelectedItem = selItm;
                this.ListBox.ScrollIntoView(this.ListBox.SelectedItem);
                ((ListBoxItem)this.ListBox.SelectedItem).Focus();
            }
            // Re-enables the control that Delete_Click, OpenProject or the new-project box
            // disabled.
            this.IsEnabled = true;
        }


        private void Delete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Acts only when a selected item holds non-enum content, which is then cast to
            // Project.
            if (this.ListBox.SelectedItem != null && ((ListBoxItem)this.ListBox.SelectedItem).Content.GetType().IsEnum == false)
            {
                this.selPrjItmIdx = this.ListBox.SelectedIndex;
                
                // The cursor is set to the arrow during the delete and restored below.
                Cursor prev = Session.Instance.GetMainWindow().Cursor;
                Session.Instance.GetMainWindow().Cursor = System.Windows.Input.Cursors.Arrow;
                
                // delete the folder
                ((ProjectBase)Session.Instance.getProjectsFunctions().DeleteProject(((Project)((ListBoxItem)this.ListBox.SelectedItem).Content).GetProjectBase()))
                    .DeleteTo(Session.Instance.getApplicationBase().getRealTrashbin());

                // update list
                this.IsEnabled = false;
                // The refresh is asynchronous: the cursor is restored before the new list appears,
                // and the control stays disabled until the worker completes.
                this.RefreshProjectList();


                Session.Instance.GetMainWindow().Cursor = prev;
            }
        }
        
        public void OpenProject(string projectName)
        {
            string title = (string)System.Windows.Application.Current.FindResource("LoadProjectMsg_Title");
            string text = (string)System.Windows.Application.Current.FindResource("LoadProjectMsg") + " " + projectName;
            // Nothing happens unless the dialog returns Confirm.
            if (GuiBasics.Dialog.ShowDialog(title, text) == GuiBasics.Dialog.ButtonType.Confirm)
            {
                this.IsEnabled = false;
                System.Threading.Thread t = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(this.OpenProjectInThread));
                // STA apartment for the opening thread; as a background thread it does not keep
                // the process alive at exit.
                t.SetApartmentState(ApartmentState.STA);
                t.IsBackground = true;
                t.Start(projectName);
            }
        }
        /// <summary>
        /// UI access goes through Dispatcher.Invoke. An exception from opening is logged and the
        /// list is refreshed, which enables it again; the cursor is reset either way.
        /// </summary>
        private void OpenProjectInThread(object projectName)
        {
            this.Dispatcher.Invoke(new System.Threading.ThreadStart(delegate()
            {
                Session.Instance.GetMainWindow().Cursor = System.Windows.Input.Cursors.Arrow;
            }));
            try
            {
                // Stays null if no list item has the name projectName; Path.GetDirectoryName(null)
                // then returns null, and that null goes to OpenProject.
                string xmlFilePath = null;
                this.Dispatcher.Invoke(new ThreadStart(delegate()
                {
                    UcRecordings UCRecordings = Session.Instance.GetMainWindow().UcRecordings;
                	UCRecordings.ReInitGui();
                    // The path is the one of the project named projectName.
                    foreach (object obj in this.ListBox.Items)
                    {
                        Project p = (Project)((ListBoxItem)obj).Content;
                        // As in the selection logic, the last item whose name matches without
                        // regard to case wins.
                        if (string.Equals(p.name, (string)projectName, StringComparison.OrdinalIgnoreCase))
                            xmlFilePath = p.xmlFilePath;
                    }
                }));

                // Runs on this background thread, outside the Dispatcher, so the UI stays
                // responsive while the project opens.
                Session.Instance.OpenProject(Path.GetDirectoryName(xmlFilePath), true);
            }
            catch (Exception ee)
            {
                Log.Error("OpenProject", ee);
                // The list is re-enabled only when this refresh's worker completes.
                this.Dispatcher.Invoke(new ThreadStart(this.RefreshProjectList));
            }
            this.Dispatcher.Invoke(new ThreadStart(delegate()
            {
                Session.Instance.GetMainWindow().Cursor = null;
            }));
            try
            {
                // The delegate is stored as a resource and fetched back by FindResource;
                // ContextIdle lets it run after pending layout and input work.
                this.Resources["OpenProjectDelegate"] = new OpenProjectDelegate(this.OpenProjectInThreadResult);
                this.Dispatcher.Invoke(DispatcherPriority.ContextIdle, (OpenProjectDelegate)this.FindResource("OpenProjectDelegate"), projectName);
            }
            catch (Exception e)
            {
                Log.Error("OpenProjectDelegate", e);
            }
        }
        private void OpenProjectInThreadResult(object obj)
        {
            this.DoOpenProjectInThreadResult(obj);
        }

        private void DoOpenProjectInThreadResult(object obj)
        {
            // With null arguments the handler repeats its check: it calls Open_Click only when a
            // ListBoxItem is selected and the control is enabled.
            this.ListBox_SelectionChanged(null, null);
        }

        private void Open_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Does nothing when nothing is selected.
            if (this.ListBox.SelectedItem is ListBoxItem)
                this.OpenProject(((Project)((ListBoxItem)this.ListBox.SelectedItem).Content).name);
        }

        private void ListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The refresh sets its selection before it sets IsEnabled, so a refresh that started
            // disabled opens nothing through this handler.
            if (this.ListBox.SelectedItem is ListBoxItem)
            {
                if(this.IsEnabled)
                    this.Open_Click(sender, null);
            }
        }
        private void UserControl_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter opens the selection, Delete deletes it, and every other key is ignored.
            switch (e.Key)
            {
                case Key.Enter:
                    this.Open_Click(sender, null);
                    break;
                case Key.Delete:
                    this.Delete_Click(sender, null);
                    break;
            }
        }

        /// <summary>
        /// A new sort order lists the projects again (the constructor's choice waits for the host's
        /// first refresh).
        /// </summary>
        private void OrderBy_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // IsLoaded is false while the constructor changes the selection, so those changes
            // start no refresh.
            if (this.IsLoaded)
                this.RefreshProjectList();
        }
    }
}
