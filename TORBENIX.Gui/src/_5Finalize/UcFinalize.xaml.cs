/*
 * WPF user control for the finalize step. Construction builds the XAML-defined layout and then
 * prepares the export page. It holds a writer, a dispatcher timer and brushes, and defines an
 * export conflict record that pairs a severity with its message text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

using TORBENIX.Controls;
using TORBENIX.Projects;
using TORBENIX.Function;
using TORBENIX.GlobalEvents;
using Settings = TORBENIX.Projects.Settings;
using TORBENIX.Gui;
using static TORBENIX.Basics.Util;
using TORBENIX.Tools.Dialogs;
using TORBENIX.Gui.Templates.Dialogs;
using TORBENIX.Authoring.WriterInterface;

namespace TORBENIX.Gui._5Finalize
{
    /// <summary>
    /// Logic for UcFinalize.xaml
    /// </summary>
    public partial class UcFinalize : UserControl
    {
        #region Fields

        private WriterBase _writer;
        /// <summary>
        /// A DispatcherTimer raises its Tick on the dispatcher thread, so handlers can touch
        /// controls directly.
        /// </summary>
        private DispatcherTimer _writerTimer;
        private string _lastTechnisatExportPath;
        private Brush exportPage_BorderBrush;
        private Brush exportPage_Background;
        public Button CurStartBtnForEnterKey;

        #endregion

        #region Construction

        public UcFinalize()
        {
            InitializeComponent();
            // InitializeComponent runs first so the XAML-defined elements exist before further
            // setup.
            SetupExportPage();
        }

        #endregion

        #region Tools Function

        #region Check Export

        /// <summary>
        /// As a value type, a default instance has Type Information and Text null.
        /// </summary>
        public struct ExportConflict
        {
            /// <summary>
            /// 0= Information
            /// 1= Warning
            /// 2= Error
            /// </summary>
            public ExportConflictTypes Type;
            public string Text;
        }

        /// <summary>
        /// Members take implicit values 0, 1 and 2 in declaration order, matching the numbering in
        /// the Type comment.
        /// </summary>
        public enum ExportConflictTypes
        {
            Information,
            Warning,
            Error
        }

        #endregion

        #endregion
    }
}
