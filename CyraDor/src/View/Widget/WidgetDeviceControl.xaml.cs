/*
 * Marks a single device node in the widget as the current drop target: entering shows the
 * drag-over icon and slides in a tip, while leaving or dropping hides them again. On drop, the
 * node finds its enclosing WidgetControl in the visual tree and registers itself with it. The
 * parent's OnDrop then sends to this node's device.
 */
using System.Windows;
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace CyraDor.View.Widget
{
    /// <summary>
    /// WidgetDeviceControl.xaml 的交互逻辑
    /// </summary>
    public partial class WidgetDeviceControl
    {
        public WidgetDeviceControl()
        {
            InitializeComponent();
        }

        private void UserControl_DragEnter(object sender, DragEventArgs e)
        {
            iconDragOver.Visibility = Visibility.Visible;
            ShowTip();
        }

        private void UserControl_DragLeave(object sender, DragEventArgs e)
        {
            iconDragOver.Visibility = Visibility.Collapsed;
            HideTip();
        }

        /// <summary>
        /// Drop bubbles from this node up to WidgetControl, so registering here sets the target
        /// before the parent's OnDrop reads it.
        /// </summary>
        private void UserControl_Drop(object sender, DragEventArgs e)
        {
            iconDragOver.Visibility = Visibility.Collapsed;
            HideTip();
            WidgetControl widgetControl = VisualTreeHelperEx.FindParent<WidgetControl>(this);
            if (widgetControl != null)
            {
                widgetControl.SetDropDeviceNode(this);
            }
        }
        /// <summary>
        /// 显示放在节点上的提示信息
        /// </summary>
        private void ShowTip()
        {
            //显示解放文件提示
            DoubleAnimation animation = new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(0.3)));
            transform.BeginAnimation(TranslateTransform.YProperty, animation);

            DoubleAnimation animation2 = new DoubleAnimation(1, new Duration(TimeSpan.FromSeconds(0.2)));
            tip.BeginAnimation(Border.OpacityProperty, animation2);
        }
        /// <summary>
        /// 隐藏放在节点上的提示信息
        /// </summary>
        private void HideTip()
        {
            // The tip drops 10 units while fading, the reverse of ShowTip's slide up to zero.
            DoubleAnimation animation = new DoubleAnimation(10, new Duration(TimeSpan.FromSeconds(0.3)));
            transform.BeginAnimation(TranslateTransform.YProperty, animation);
            DoubleAnimation animation2 = new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(0.2)));
            tip.BeginAnimation(Border.OpacityProperty, animation2);
        }
    }
}
