/*
 * Shows a percentage as a ring. A change to Progress animates the Angle of the named Arc element,
 * while every layout pass re-centers that arc and sizes it to fit the control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CyraDor.Controls
{
    public partial class CircleProgressBar : UserControl
    {
        //增加进度条的依赖属性
        public static readonly DependencyProperty ProgressProperty =
           DependencyProperty.Register("Progress", typeof(double), typeof(CircleProgressBar),
                new FrameworkPropertyMetadata(0.0, (sender, e) =>
                 {
                     var s = sender as CircleProgressBar;   
                     s.UpdateProgress();
                 }));
        //增加对进度条对应的值
        public double Progress
        {
            get { return (double)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }
        public CircleProgressBar()
        {
            InitializeComponent();
            this.LayoutUpdated += CircleProgressBar_LayoutUpdated;
        }
        /// <summary>
        /// The radius is half the smaller side, so in a 200 by 120 control the arc gets center
        /// (100,60) and radius 60.
        /// </summary>
        void CircleProgressBar_LayoutUpdated(object sender, EventArgs e)
        {
            arc.Center = new Point(this.ActualWidth / 2, this.ActualHeight / 2);
            arc.Radius = Math.Min(this.ActualWidth, this.ActualHeight) / 2;
        }
        //更新进度  
        protected virtual void UpdateProgress()
        {
            // Maps percent to degrees: 25 gives 90, and 100 gives 360, which Arc draws as a full
            // circle. The animation has no From value, so each change animates from the arc's
            // current angle.
            double targetProgress = Progress * 360 / 100;
            var duration = new Duration(TimeSpan.FromMilliseconds(200));
            var animation = new DoubleAnimation(targetProgress, duration);
            arc.BeginAnimation(Arc.AngleProperty, animation);
        }
    }
}
