/*
 * Lays out children around an ellipse centered in the panel. Each child is measured at its natural
 * size. ArrangeOverride then steps an angle from StartAngle by AngleStep degrees and centers each
 * child on the ellipse point for that angle. Changing either property re-runs arrange.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace CyraDor.Controls
{
    public class RadialPanel : Panel
    {
        public static readonly DependencyProperty StartAngleProperty =
DependencyProperty.Register("StartAngle",
typeof(double),
typeof(RadialPanel),
new FrameworkPropertyMetadata(180.0,FrameworkPropertyMetadataOptions.AffectsArrange));

        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        public static readonly DependencyProperty AngleStepProperty =
DependencyProperty.Register("AngleStep",
typeof(double),
typeof(RadialPanel),
new FrameworkPropertyMetadata(45.0,FrameworkPropertyMetadataOptions.AffectsArrange));

        public double AngleStep
        {
            get { return (double)GetValue(AngleStepProperty); }
            set { SetValue(AngleStepProperty, value); }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Unbounded measure gives each child its natural DesiredSize, which arrange uses to
            // center it on its point.
            foreach (UIElement child in this.Children) child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return base.MeasureOverride(availableSize);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (this.Children.Count == 0) return finalSize;

            // The first child sits at StartAngle minus AngleStep: with the defaults 180 and 45 it
            // lands at 135 degrees, the next at 180, and so on.
            double curAngle = (StartAngle - AngleStep) * Math.PI / 180;
            double angleStep = AngleStep * Math.PI / 180;
            
            // Only as many children as fit in one full turn are arranged, for example 360/45 = 8;
            // extra children get no arrange pass.
            int count = Math.Min(this.Children.Count, (int)(360/AngleStep));
            // The radii are a fraction of the panel size, so a 240 by 120 panel gives radii 100
            // and 50.
            double a = finalSize.Width / 2.4;
            double b = finalSize.Height / 2.4;
            
            for (int i = 0; i < count; i++)
            {
                var child = Children[i];
                Point child_offset = new Point(Math.Cos(curAngle) * a, Math.Sin(curAngle) * b);
                Point child_location = new Point(finalSize.Width / 2 + child_offset.X - child.DesiredSize.Width / 2, finalSize.Height / 2 + child_offset.Y - child.DesiredSize.Height / 2);
                child.Arrange(new Rect(child_location.X, child_location.Y, child.DesiredSize.Width, child.DesiredSize.Height));
                
                curAngle += angleStep;
            }

            return finalSize;
        }
    }
}
