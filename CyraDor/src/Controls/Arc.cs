/*
 * Draws a circular arc as a WPF shape from a center, a radius, a start angle and a swept angle,
 * with both angles in degrees. The dependency properties only store these inputs. The geometry is
 * rebuilt whenever WPF reads DefiningGeometry, which turns the angles into two points on the
 * circle and joins them with one ArcSegment, or returns a full ellipse when the sweep is a whole
 * non-zero number of turns.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace CyraDor.Controls
{
    public sealed class Arc : Shape
    {
        /// <summary>
        /// Registered with AffectsRender, as are Center, StartAngle and Angle, so a change to any
        /// of them makes WPF render the shape again and ask for a new geometry.
        /// </summary>
        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register("Radius", typeof(double), typeof(Arc), new FrameworkPropertyMetadata(0.0,FrameworkPropertyMetadataOptions.AffectsRender));
     
        public static readonly DependencyProperty CenterProperty =
            DependencyProperty.Register("Center", typeof(Point), typeof(Arc), new FrameworkPropertyMetadata(new Point(),FrameworkPropertyMetadataOptions.AffectsRender));
     
        public static readonly DependencyProperty StartAngleProperty =
            DependencyProperty.Register("StartAngle", typeof(double), typeof(Arc), new FrameworkPropertyMetadata(0.0,FrameworkPropertyMetadataOptions.AffectsRender));
     
        public static readonly DependencyProperty AngleProperty =
            DependencyProperty.Register("Angle", typeof(double), typeof(Arc), new FrameworkPropertyMetadata(0.0,FrameworkPropertyMetadataOptions.AffectsRender));
     
        public static readonly DependencyProperty SweepDirectionProperty =
            DependencyProperty.Register("SweepDirection", typeof(SweepDirection), typeof(Arc), new PropertyMetadata(SweepDirection.Clockwise));
    
        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }
     
        public Point Center
        {
            get { return (Point)GetValue(CenterProperty); }
            set { SetValue(CenterProperty, value); }
        }
     
        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }
     
        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }
     
        public SweepDirection SweepDirection
        {
            get { return (SweepDirection)GetValue(SweepDirectionProperty); }
            set { SetValue(SweepDirectionProperty, value); }
        }
     
        /// <summary>
        /// Points the default style key at the Arc type, so a style keyed to Arc is looked up as
        /// its default style.
        /// </summary>
        static Arc()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Arc), new FrameworkPropertyMetadata(typeof(Arc)));
        }
     
        protected override Geometry DefiningGeometry
        {
            get
            {
                double radius = this.Radius;
                Point center = this.Center;
                // Angles are given in degrees and converted to radians here. Because screen y
                // grows downward, positive angles run clockwise from the 3 o'clock point.
                double startAngle = this.StartAngle * Math.PI/180;
                double endAngle = (this.StartAngle + this.Angle) * Math.PI/180;
                SweepDirection direction = this.SweepDirection;
                // ArcSegment must be told which of the two possible arcs to take. Angle 270 gives
                // 270 > 180, so it takes the large one, while Angle 450 reduces to 90 and takes
                // the small one.
                bool isLargeAngle = Math.Abs(Angle)%360 > 180;
                // Example: center (50,50), radius 50, StartAngle 0 and Angle 90 give a start of
                // (100,50) and an end of (50,100).
                Point start = center + (new Vector(Math.Cos(startAngle), Math.Sin(startAngle))) * radius;
                Point end = center + (new Vector(Math.Cos(endAngle), Math.Sin(endAngle))) * radius;
                                
                // A non-zero multiple of 360 puts start and end on the same point, where an
                // ArcSegment draws nothing, so that case (including -360, since -360 % 360 is 0)
                // becomes a full ellipse. Angle 0 stays in this branch and yields an empty arc.
                if (this.Angle == 0 || this.Angle % 360 != 0)
                {
                    var seg = new List<PathSegment>(1);
                    seg.Add(new ArcSegment(end, new Size(radius, radius), 0, isLargeAngle, direction, true));
                    var fig = new List<PathFigure>(1);
                    var pf =new PathFigure(start, seg, true);
                    pf.IsClosed = false;
                    fig.Add(pf);
     
                    return new PathGeometry(fig, FillRule.EvenOdd, null);
                }
                else
                {
                    return new EllipseGeometry(center, radius, radius);
                }
            }
        }
     
    }
}
