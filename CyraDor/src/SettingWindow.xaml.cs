/*
 * Edits the shared application settings held in AppViewModel.Current.Settings. The constructor
 * copies each setting into its controls and subscribes to the settings' PropertyChanged so later
 * outside changes refresh those controls. User edits only set the isChanged flag; nothing is
 * written until OK, which copies the controls back, saves, and records statistics. Closing with
 * unsaved edits asks for confirmation through NotifyWinow. The subscription is removed when the
 * window closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using CyraDor.ViewModel;
using System.ComponentModel;

namespace CyraDor
{
    /// <summary>
    /// SettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SettingWindow : Window
    {
        /// <summary>
        /// 设置是否已更改
        /// </summary>
        bool isChanged = false;


        public SettingWindow()
        {
            InitializeComponent();
            this.chkAutoRun.IsChecked = AppViewModel.Current.Settings.AutoRun;
            txtDownLoadPath.Text = AppViewModel.Current.Settings.DownLoadPath;
            // Each boolean setting drives a pair of radio buttons, so the second button of the
            // pair is always set to the inverse value.
            rdbMinNotifyIcon.IsChecked = AppViewModel.Current.Settings.MinToNotifyIcon;
            rbtExit.IsChecked = !AppViewModel.Current.Settings.MinToNotifyIcon;

            rdbDoNotify.IsChecked = AppViewModel.Current.Settings.ShowNotifyWindow;
            rbtDoNotNotify.IsChecked = !AppViewModel.Current.Settings.ShowNotifyWindow;

            rdbShowWidget.IsChecked = AppViewModel.Current.Settings.ShowWinget;
            rbtNoWidget.IsChecked = !AppViewModel.Current.Settings.ShowWinget;

            AppViewModel.Current.Settings.PropertyChanged += new PropertyChangedEventHandler(Settings_PropertyChanged);
        }

        /// <summary>
        /// Copies only the changed property back into its controls and ignores other names; an
        /// outside change overwrites any unsaved edit to that control.
        /// </summary>
        void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("AutoRun"))
            {
                chkAutoRun.IsChecked = AppViewModel.Current.Settings.AutoRun;
                return;
            }

            if (e.PropertyName.Equals("DownLoadPath"))
            {
                txtDownLoadPath.Text = AppViewModel.Current.Settings.DownLoadPath;
                return;
            }
            if (e.PropertyName.Equals("MinToNotifyIcon"))
            {
                rdbMinNotifyIcon.IsChecked = AppViewModel.Current.Settings.MinToNotifyIcon;
                rbtExit.IsChecked = !AppViewModel.Current.Settings.MinToNotifyIcon;

                return;
            }

            if (e.PropertyName.Equals("ShowNotifyWindow"))
            {
                rdbDoNotify.IsChecked = AppViewModel.Current.Settings.ShowNotifyWindow;
                rbtDoNotNotify.IsChecked = !AppViewModel.Current.Settings.ShowNotifyWindow;

                return;
            }

            if (e.PropertyName.Equals("ShowWinget"))
            {
                rdbShowWidget.IsChecked = AppViewModel.Current.Settings.ShowWinget;
                rbtNoWidget.IsChecked = !AppViewModel.Current.Settings.ShowWinget;

                return;
            }

        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (isChanged)
            {
                // A null IsChecked (an indeterminate box) is saved as false, as are the radio
                // values below.
                AppViewModel.Current.Settings.AutoRun = chkAutoRun.IsChecked.HasValue ? chkAutoRun.IsChecked.Value : false;
                AppViewModel.Current.Settings.DownLoadPath = txtDownLoadPath.Text;
                AppViewModel.Current.Settings.MinToNotifyIcon = rdbMinNotifyIcon.IsChecked.HasValue?rdbMinNotifyIcon.IsChecked.Value:false;
                AppViewModel.Current.Settings.ShowNotifyWindow = rdbDoNotify.IsChecked.HasValue?rdbDoNotify.IsChecked.Value:false;
                AppViewModel.Current.Settings.ShowWinget = rdbShowWidget.IsChecked.HasValue?rdbShowWidget.IsChecked.Value:false;
                AppViewModel.Current.Settings.SaveSetting();
                // Cleared before Close so OnClosing does not ask about discarding changes that
                // were just saved.
                isChanged = false;
                // The statistics below follow the current control state, not whether that setting
                // itself changed, so with autorun already off, saving only a new path still
                // reports CloseAutoRun.
                if (this.chkAutoRun.IsChecked.HasValue)
                {
                    if(!this.chkAutoRun.IsChecked.Value)
                    {
                        Model.StatisticHelper.Instance.AutoStatisticFunc(Model.StatisticAction.CloseAutoRun, "");
                    }
                }
                if (this.rdbMinNotifyIcon.IsChecked.HasValue)
                {
                    if (!this.rdbMinNotifyIcon.IsChecked.Value)
                    {
                        Model.StatisticHelper.Instance.AutoStatisticFunc(Model.StatisticAction.DirectExist, "");
                    }
                }

                if (this.rbtNoWidget.IsChecked.HasValue)
                {
                    if (this.rbtNoWidget.IsChecked.Value)
                    {
                        Model.StatisticHelper.Instance.AutoStatisticFunc(Model.StatisticAction.HiddenWidget, "设置界面内隐藏");
                    }
                }
                if (this.rbtDoNotNotify.IsChecked.HasValue)
                {
                    if (this.rbtDoNotNotify.IsChecked.Value)
                    {
                        Model.StatisticHelper.Instance.AutoStatisticFunc(Model.StatisticAction.CloseMirrorNotify, "设置界面内更改");
                    }
                }
            }
            // Without any changes, OK closes without writing or saving anything.
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnDownLoadPath_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            // Cancelling the folder picker leaves both the path and the change flag untouched.
            if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                isChanged = true;
                txtDownLoadPath.Text = folderDialog.SelectedPath;
                Model.StatisticHelper.Instance.AutoStatisticFunc(Model.StatisticAction.ChangeReceivePath, "");
            }

        }

        private void Setting_Checked(object sender, RoutedEventArgs e)
        {
            //设置发生了更改
            isChanged = true;
        }

        private void Setting_Unchecked(object sender, RoutedEventArgs e)
        {
            //设置发生了更改
            isChanged = true;
        }

        protected override void OnClosed(EventArgs e)
        {
            // C# delegate equality matches on target and method, so this new delegate removes the
            // one added in the constructor; otherwise the long-lived settings object would keep
            // this closed window alive and keep updating it.
            AppViewModel.Current.Settings.PropertyChanged -= new PropertyChangedEventHandler(Settings_PropertyChanged);
            base.OnClosed(e);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            bool isClose = true;
            if (isChanged)
            {
                // Owner ties the modal prompt to this window; its message asks whether to leave
                // without saving.
                NotifyWinow notify = new NotifyWinow() { NotifyString = "设置已修改，确定不保存设置吗？", Owner = this };
                // Confirming returns true and lets the close go ahead, discarding the edits;
                // Cancel or dismissing the prompt gives false, and the close is cancelled.
                if (!notify.ShowDialog().GetValueOrDefault())
                {
                    isClose = false;
                }
            }

            if (!isClose)
            {
                e.Cancel = true;
            }

            base.OnClosing(e);
        }

        /// <summary>
        /// Setting IsChecked in the constructor can raise the Checked and Unchecked handlers and
        /// mark the form as changed, so the flag is cleared once loading finishes and only user
        /// edits count.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            isChanged = false;
        }
    }
}
