using System.Windows;

namespace CyraDor
{
    /// <summary>
    /// Parameterless callback, so work queued for the interface thread carries no arguments.
    /// </summary>
    public delegate void UIInvoker();
}
