/*
 * Loops a rotation animation from the RotateStoryboard resource while Animating is true. Setting
 * Animating calls StartRotate through the property callback. Each time the storyboard completes,
 * the handler clears the rotating flag and starts it again if Animating is still true, so turning
 * Animating off lets the current run finish and ends the loop there.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CyraDor.Controls
{
    /// <summary>
    /// CircleWaitingControl.xaml 的交互逻辑
    /// </summary>
    public partial class CircleWaitingControl : UserControl
    {
        public CircleWaitingControl()
        {
            InitializeComponent();
            // The XAML resources must define RotateStoryboard as a Storyboard; otherwise the cast
            // yields null and the next line throws.
            storyboard = this.Resources["RotateStoryboard"] as Storyboard;
            storyboard.Completed += storyboard_Completed;
        }

        #region Animating

        public static readonly DependencyProperty AnimatingProperty =
            DependencyProperty.Register("Animating", typeof(bool), typeof(CircleWaitingControl), new FrameworkPropertyMetadata(false,(sender,e)=>
        {
            CircleWaitingControl ctrl=sender as CircleWaitingControl;
            if (ctrl.Animating)
            {
                ctrl.StartRotate();
            }
            else
            {
                ctrl.StopRotate();
            }
                }));

        public bool Animating
        {
            get { return (bool)GetValue(AnimatingProperty); }
            set { SetValue(AnimatingProperty, value); }
        }

        #endregion Animating

         private  bool rotating = false;

         private Storyboard storyboard;

         private void StartRotate()
         {
             // Blocks a second Begin while a run is in flight, for example when Animating goes off
             // and back on before Completed fires.
             if (rotating) return;

             rotating = true;

             storyboard.Begin();
         }

         void storyboard_Completed(object sender, EventArgs e)
         {
             rotating = false;
             if (Animating)
             {
                 StartRotate();
             }
         }


         private void StopRotate()
         {

         }
    }
}
