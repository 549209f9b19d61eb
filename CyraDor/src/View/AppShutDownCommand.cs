/*
 * Runs the base command's Execute first, then ends the application through
 * Application.Current.Shutdown.
 */
using CyraDor.Model;
using CyraDor.ViewModel;
using System.Windows;

namespace CyraDor.View
{
    class AppShutDownCommand : CommandBase
    {
        protected override void Execute(object parameter)
        {
            base.Execute(parameter);
            Application.Current.Shutdown();
        }
    }
}
