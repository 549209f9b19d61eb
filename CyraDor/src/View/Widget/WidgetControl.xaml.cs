/*
 * Handles dragging text or files onto the floating widget and sending them to one of the devices
 * it lists, and also runs the widget's context menu and double-click. On drag enter the data is
 * checked once, and the result is stored in a DragInfo that lasts for that drag only. A rejected
 * drag shows an animated error tip; an accepted one expands the device nodes of lstDevices. A drop
 * on a WidgetDeviceControl records that node through SetDropDeviceNode before OnDrop sends the
 * text or files through the transmission center. A DispatcherTimer delays collapsing the nodes
 * after leaving, and the notify menu item is kept in step with the ShowNotifyWindow setting both
 * ways.
 */
using System.IO;
using System.Windows;
using System;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Threading;
using CyraDor.ViewModel;
using System.Collections.Generic;

namespace CyraDor.View.Widget
{
    /// <summary>
    /// WidgetControl.xaml 的交互逻辑
    /// </summary>
    public partial class WidgetControl
    {

        public WidgetControl()
        {
            InitializeComponent();

            // One-shot delay before the device nodes collapse: DelayCollapsedAllDeviceNode starts
            // it, and expanding again or dropping stops it. A re-entry within 200 ms therefore
            // keeps the nodes open.
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(200);
            timer.Tick += timer_Tick;

            // The subscription keeps the menu check mark in step with changes to the setting made
            // elsewhere while the widget exists.
            AppViewModel.Current.Settings.PropertyChanged += Settings_PropertyChanged;
            // The check mark has the inverse meaning of the setting: checked means the notify
            // window is turned off.
            menu_CloseNotify.IsChecked = !AppViewModel.Current.Settings.ShowNotifyWindow;

        }

        /// <summary>
        /// The menu's Checked and Unchecked handlers write the setting back and save it, so the
        /// check state is assigned only when it disagrees with the new value. For example,
        /// ShowNotifyWindow turning true while the item is checked unchecks it; if the item is
        /// already unchecked, nothing is assigned.
        /// </summary>
        private void Settings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("ShowNotifyWindow"))
            {
                if (AppViewModel.Current.Settings.ShowNotifyWindow)
                {
                    if (menu_CloseNotify.IsChecked == true)
                    {
                        menu_CloseNotify.IsChecked = !AppViewModel.Current.Settings.ShowNotifyWindow;
                    }
                }
                else
                {
                    if (menu_CloseNotify.IsChecked == false)
                    {
                        menu_CloseNotify.IsChecked = !AppViewModel.Current.Settings.ShowNotifyWindow;
                    }
                }

            }
        }

        /// <summary>
        /// Upper bound on dragged text length; a non-blank string of 513 characters is rejected and
        /// one of 512 is accepted.
        /// </summary>
        public const int MaxTextLength = 512;
        private DispatcherTimer timer;
        /// <summary>
        /// Called by a WidgetDeviceControl from its Drop handler, so OnDrop knows which device
        /// received the drop. It is ignored when no drag is in progress.
        /// </summary>
        public void SetDropDeviceNode(WidgetDeviceControl node)
        {
            if (dragInfo != null)
            {
                dragInfo.DropNode = node;
            }
        }

        /// <summary>
        /// Decides once per drag whether the data is accepted and stores the effect in dragInfo.
        /// Every rejection shows the error tip, sets the effect to None and returns early. Checks
        /// run in order: text, then file list, and anything else is refused.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            // A fresh DragInfo replaces any earlier one, so state from a previous drag never
            // carries over.
            dragInfo = new DragInfo();

            //验证拖拽内容
            if (e.Data.GetDataPresent(DataFormats.Text))
            {
                string str = (string)e.Data.GetData(DataFormats.Text);
                // Only non-blank text over the limit is refused; blank text of any length
                // continues to the accept path.
                if (!string.IsNullOrWhiteSpace(str) && str.Length > MaxTextLength)
                {
                    txtErrorTip.Text = "无效的文本信息";
                    ShowErrorTip();
                    e.Effects = DragDropEffects.None;
                    e.Handled = true;

                    dragInfo.Effects = DragDropEffects.None;
                    return;
                }

                // Accepted text takes only the copy effect, if the drag source allows it.
                dragInfo.Effects = e.AllowedEffects & DragDropEffects.Copy;
                dragInfo.Text = str;

                // When the source allows no copy, nothing expands and no tip is shown; the drag is
                // simply refused, and OnDragLeave hides the tip.
                if (dragInfo.Effects != DragDropEffects.None)
                {
                    ExpandAllDeviceNode();
                }
            }
            else if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] strs = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (strs == null || strs.Length <= 0)
                {
                    txtErrorTip.Text = "未包含可传输的文件";
                    ShowErrorTip();
                    e.Effects = DragDropEffects.None;
                    e.Handled = true;

                    dragInfo.Effects = DragDropEffects.None;
                    return;
                }

                // FilesChecker reports two limits. The file-count flag is checked before the size
                // flag, so a drop that breaks both shows only the count message.
                bool hasLimitedFileInfo = false;
                bool hasLimitedFileSize = false;
                FilesChecker.CheckFiles(strs, out hasLimitedFileInfo, out hasLimitedFileSize);
                if (hasLimitedFileInfo)
                {
                    txtErrorTip.Text = "文件太多，无法传输";
                    ShowErrorTip();
                    e.Effects = DragDropEffects.None;
                    e.Handled = true;

                    dragInfo.Effects = DragDropEffects.None;
                    return;
                }
                if (hasLimitedFileSize)
                {
                    txtErrorTip.Text = "文件太大，无法传输";
                    ShowErrorTip();
                    e.Effects = DragDropEffects.None;
                    e.Handled = true;

                    dragInfo.Effects = DragDropEffects.None;
                    return;
                }

                // File.Exists is false for directories and for missing paths, so only existing
                // plain files are kept for sending.
                foreach (string file in strs)
                {
                    if (System.IO.File.Exists(file))
                    {
                        dragInfo.DragFiles.Add(file);
                    }
                }
                // This covers a drop made only of folders or stale paths, which passes the earlier
                // checks but leaves nothing to send.
                if (dragInfo.DragFiles.Count <= 0)
                {
                    txtErrorTip.Text = "未包含可传输的文件";
                    ShowErrorTip();
                    e.Effects = DragDropEffects.None;
                    e.Handled = true;

                    dragInfo.Effects = DragDropEffects.None;
                    return;
                }

                dragInfo.Effects = e.AllowedEffects & DragDropEffects.Copy;
                if (dragInfo.Effects != DragDropEffects.None)
                {
                    ExpandAllDeviceNode();
                }
            }
            else
            {
                txtErrorTip.Text = "未包含可传输的内容";
                ShowErrorTip();
                e.Effects = DragDropEffects.None;
                e.Handled = true;

                dragInfo.Effects = DragDropEffects.None;
                return;
            }
        }

        /// <summary>
        /// Reports the effect fixed in OnDragEnter on every move, so the cursor stays the same for
        /// the whole drag. Marking the event handled stops default processing from changing it.
        /// </summary>
        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            e.Effects = dragInfo.Effects;
            e.Handled = true;
        }

        /// <summary>
        /// An accepted drag collapses the nodes after the timer delay; a rejected one had its error
        /// tip shown, so the tip is hidden instead.
        /// </summary>
        protected override void OnDragLeave(DragEventArgs e)
        {
            base.OnDragLeave(e);
            if (dragInfo.Effects != DragDropEffects.None)
            {
                DelayCollapsedAllDeviceNode();
            }
            else
            {
                HideErrorTip();
            }
            // Clearing the state makes SetDropDeviceNode ignore late calls until the next drag
            // enters.
            dragInfo = null;
        }

        /// <summary>
        /// A drop with no target node collapses everything after the delay. A drop on a node
        /// collapses all the others first and then the dropped node, and sends the stored text or
        /// files to that node's device.
        /// </summary>
        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            if (dragInfo.Effects == DragDropEffects.None)
            {
                HideErrorTip();
                dragInfo = null;
                return;
            }

            // DropNode is set only when the Drop event passed through a WidgetDeviceControl. Drop
            // bubbles, so the child's handler runs before this override.
            if (dragInfo.DropNode != null)
            {
                // Item containers of lstDevices are ContentPresenters, so the node's enclosing
                // presenter is what CollapsedDeviceNodesExcept compares against
                // ContainerFromIndex.
                var contentPresenter = VisualTreeHelperEx.FindParent<ContentPresenter>(dragInfo.DropNode);
                CollapsedDeviceNodesExcept(contentPresenter);

                DeviceVM deviceVM = dragInfo.DropNode.DataContext as DeviceVM;
                if (deviceVM != null)
                {
                    // Text is checked first; OnDragEnter fills either Text or DragFiles, never
                    // both.
                    if (!string.IsNullOrEmpty(dragInfo.Text))
                    {
                        AppViewModel.Current.TransmissionCenter.SendTextAsync(deviceVM.MdDevice, dragInfo.Text);
                    }
                    else if (dragInfo.DragFiles.Count > 0)
                    {
                        CyraDor.Model.StatisticHelper.Instance.AutoStatisticFunc(CyraDor.Model.StatisticAction.DragFileToWidget);
                        AppViewModel.Current.TransmissionCenter.SendFilesAsync(deviceVM.MdDevice, dragInfo.DragFiles);
                    }
                }

            }
            else
            {
                DelayCollapsedAllDeviceNode();
            }

            dragInfo = null;
        }
        /// <summary>
        /// 展示悬浮窗上的设备
        /// </summary>
        private void ExpandAllDeviceNode()
        {
            //如果鼠标重新进入悬浮窗则取消关闭节点的操作
            CancelCollpase();

            // Each container is staggered by 50 ms of its index, with a BackEase overshoot. Item
            // 3, for example, starts at 150 ms and settles at 450 ms.
            for (int i = 0; i < lstDevices.Items.Count; i++)
            {
                FrameworkElement element = (FrameworkElement)lstDevices.ItemContainerGenerator.ContainerFromIndex(i);
                ScaleTransform scaleTransform;
                // A collapsed container gets a new ScaleTransform at zero so it grows from
                // nothing. A visible one reuses its existing transform, which may be mid-shrink.
                if (element.Visibility == Visibility.Collapsed)
                {
                    scaleTransform = new ScaleTransform(0, 0);
                    element.RenderTransform = scaleTransform;
                    element.Visibility = Visibility.Visible;
                }

                DoubleAnimation animation = new DoubleAnimation(1, new Duration(TimeSpan.FromMilliseconds(300)));
                animation.BeginTime = TimeSpan.FromMilliseconds(50 * i);
                animation.EasingFunction = new BackEase();
                element.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, animation);
                element.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, animation);
            }
        }
        /// <summary>
        /// 延迟缩小悬浮窗设备节点
        /// </summary>
        private void DelayCollapsedAllDeviceNode()
        {
            timer.Start();
        }
        /// <summary>
        /// 取消缩小悬浮窗设备节点操作
        /// </summary>
        private void CancelCollpase()
        {
            timer.Stop();
        }

        /// <summary>
        /// Fires once per start because it stops the timer itself.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            timer.Stop();

            for (int i = 0; i < lstDevices.Items.Count; i++)
            {
                FrameworkElement element = (FrameworkElement)lstDevices.ItemContainerGenerator.ContainerFromIndex(i);

                // Shrinking to scale zero hides the nodes visually while their Visibility stays
                // Visible, so the next expansion animates the same transforms back to 1.
                if (element.Visibility == Visibility.Visible)
                {
                    DoubleAnimation animation = new DoubleAnimation(0, new Duration(TimeSpan.FromMilliseconds(300)));
                    animation.BeginTime = TimeSpan.FromMilliseconds(50 * i);
                    element.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, animation);
                    element.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, animation);
                }
            }
        }


        /// <summary>
        /// 缩小除了deviceItem节点外的所有设备节点
        /// </summary>
        /// <param name="deviceItem"></param>
        private void CollapsedDeviceNodesExcept(FrameworkElement deviceItem)
        {
            // Stops a pending delayed collapse so it cannot restart the animations set up below.
            timer.Stop();

            // j counts only the nodes actually animated, so the stagger has no gaps for skipped or
            // hidden items.
            int j = 0;
            for (int i = 0; i < lstDevices.Items.Count; i++)
            {
                FrameworkElement element = (FrameworkElement)lstDevices.ItemContainerGenerator.ContainerFromIndex(i);
                if (!element.Equals(deviceItem) && element.Visibility == Visibility.Visible)
                {
                    DoubleAnimation animation = new DoubleAnimation(0, new Duration(TimeSpan.FromMilliseconds(300)));
                    animation.BeginTime = TimeSpan.FromMilliseconds(50 * j);
                    element.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, animation);
                    element.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, animation);
                    j++;
                }
            }

            DoubleAnimation animationDrop = new DoubleAnimation(0, new Duration(TimeSpan.FromMilliseconds(300)));
            // The dropped node shrinks last, 100 ms after the final stagger slot. With three other
            // visible nodes they start at 0, 50 and 100 ms, and the dropped one starts at 250 ms.
            animationDrop.BeginTime = TimeSpan.FromMilliseconds(50 * j + 100);
            deviceItem.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, animationDrop);
            deviceItem.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, animationDrop);
        }
        /// <summary>
        /// 显示错误提示浮层
        /// </summary>
        private void ShowErrorTip()
        {
            //显示错误tips
            DoubleAnimation animation = new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(0.3)));
            // These animations set only a target value, so they start from the current value, and
            // showing and hiding can reverse each other mid-way.
            transform.BeginAnimation(TranslateTransform.YProperty, animation);

            DoubleAnimation animation2 = new DoubleAnimation(1, new Duration(TimeSpan.FromSeconds(0.2)));
            tip.BeginAnimation(Border.OpacityProperty, animation2);
        }
        /// <summary>
        /// 隐藏错误提示浮层
        /// </summary>
        private void HideErrorTip()
        {
            // The tip slides up 10 units while fading out, the reverse of ShowErrorTip.
            DoubleAnimation animation = new DoubleAnimation(-10, new Duration(TimeSpan.FromSeconds(0.3)));
            transform.BeginAnimation(TranslateTransform.YProperty, animation);
            DoubleAnimation animation2 = new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(0.2)));
            tip.BeginAnimation(Border.OpacityProperty, animation2);
        }

        private void lstDevices_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// A left double-click brings up the first open MainWindow, restoring it from a minimized
        /// state. Any exception is swallowed.
        /// </summary>
        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                try
                {
                    foreach (Window window in System.Windows.Application.Current.Windows)
                    {
                        if (window is MainWindow)
                        {
                            window.Show();
                            window.Activate();
                            window.WindowState = WindowState.Normal;
                            break;
                        }
                    }
                }
                catch
                {
                }
            }
        }

        private void menu_Open_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (Window window in System.Windows.Application.Current.Windows)
                {
                    if (window is MainWindow)
                    {
                        window.Show();
                        window.Activate();
                        window.WindowState = WindowState.Normal;
                        break;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The usage statistic is recorded before any window opens. An already open SettingWindow
        /// is brought forward; otherwise a new one opens as a modal dialog owned by the main
        /// window, and this call blocks until it closes.
        /// </summary>
        private void menu_Setting_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CyraDor.Model.StatisticHelper.Instance.AutoStatisticFunc(CyraDor.Model.StatisticAction.Setting, "悬浮窗");

                bool isFindWindow = false;
                foreach (Window window in System.Windows.Application.Current.Windows)
                {
                    if (window is SettingWindow)
                    {
                        isFindWindow = true;
                        window.Show();
                        window.Activate();
                        break;
                    }
                }
                if (!isFindWindow)
                {
                    new SettingWindow { Owner = System.Windows.Application.Current.MainWindow }.ShowDialog();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Clears the widget setting and saves it at once; the statistic is recorded afterwards.
        /// </summary>
        private void menu_Hidden_Click(object sender, RoutedEventArgs e)
        {
            AppViewModel.Current.Settings.ShowWinget = false;
            AppViewModel.Current.Settings.SaveSetting();

            CyraDor.Model.StatisticHelper.Instance.AutoStatisticFunc(CyraDor.Model.StatisticAction.HiddenWidget, "悬浮窗右键隐藏");
        }

        /// <summary>
        /// Checking the item turns the notify window off and unchecking turns it on, each saved
        /// immediately. Either change can raise Settings_PropertyChanged, which leaves a matching
        /// check state alone.
        /// </summary>
        private void menu_CloseNotify_Checked(object sender, RoutedEventArgs e)
        {
            AppViewModel.Current.Settings.ShowNotifyWindow = false;
            AppViewModel.Current.Settings.SaveSetting();
        }

        private void menu_CloseNotify_Unchecked(object sender, RoutedEventArgs e)
        {
            AppViewModel.Current.Settings.ShowNotifyWindow = true;
            AppViewModel.Current.Settings.SaveSetting();
        }





        /// <summary>
        /// Non-null only between OnDragEnter and the end of that drag.
        /// </summary>
        private DragInfo dragInfo;

        /// <summary>
        /// Per-drag state: the effect decided at entry, either the text or the list of existing
        /// files, and the node the drop landed on.
        /// </summary>
        private class DragInfo
        {
            public DragInfo()
            {
                DragFiles = new List<string>();
            }

            public DragDropEffects Effects { get; set; }

            public string Text { get; set; }
            public List<string> DragFiles { get; set; }
            public WidgetDeviceControl DropNode { get; set; }
        }
    }
}
