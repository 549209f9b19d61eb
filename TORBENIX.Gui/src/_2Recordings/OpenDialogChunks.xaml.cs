/*
 * Lists stored recordings in a window: each subfolder of the RecordingsFolder2 setting that holds
 * more than two files. The entry whose name matches the last played file is preselected.
 * RecInfoHelper scans the folders and builds RecInfo values, which pair a folder name with its
 * file paths. Each one is wrapped in a DefinitionsListChunkItem for the list box. Selecting an
 * entry that has files copies it into usedRecInfo, which the caller reads once OK has closed the
 * window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace TORBENIX.Gui._2Recordings
{
    public partial class OpenDialogChunks : Window
    {
        private static string dlFolder;

        private List<RecInfo> RecList = new List<RecInfo>();
        public RecInfo usedRecInfo;
        
        public OpenDialogChunks()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // An empty or missing folder setting gives an empty list, so the title then ends in "
            // (0)".
            var result = RecInfoHelper.ReadChunkRecs((string)App.Ext.Settings.Search(SettingsCmdRec.RecordingsFolder2));

            Title = (string)App.Ext.Settings.Search(SettingsCmdRec.RecordingsFolder2) + " (" + result.Count + ")";

            RecList.Clear();
            // RecList is replaced by the new list object, so the Clear call beforehand only
            // empties the old list.
            RecList = result;
            
            List<DefinitionsListChunkItem> list = new List<DefinitionsListChunkItem>();
            
            foreach (var info in RecList)
            {
                list.Add(new DefinitionsListChunkItem(info));
            }


            ListBox1.ItemsSource = list;

            ListBox1.SelectedItem = String.Empty;

            // Preselect current chunk/rec
            if (App.Ext.VideoController != null)
            {
                DefinitionsListChunkItem user = null;

                foreach (var item in list)
                {
                    // The first entry whose folder name equals the last played name wins, and the
                    // break ends the search. If nothing matches, user stays null and the selection
                    // is cleared.
                    if (item.RecInfo.Name == App.Ext.LastPlayedFileNameNoExt)
                        user = item;

                    if (user != null)
                        break;
                }

                ListBox1.SelectedItem = user;
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ListBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Entries that are null or have no files are ignored, so usedRecInfo keeps whatever it
            // held before.
            if (((DefinitionsListChunkItem)ListBox1.SelectedItem) == null ||
                ((DefinitionsListChunkItem)ListBox1.SelectedItem).RecInfo.RecFiles == null ||
                ((DefinitionsListChunkItem)ListBox1.SelectedItem).RecInfo.RecFiles.Length == 0)
            {
                return;
            }

            // RecInfo is a struct, so this stores a copy of the selected entry's name and file
            // array reference.
            usedRecInfo = ((DefinitionsListChunkItem)ListBox1.SelectedItem).RecInfo;
        }

    }


    public class  RecInfoHelper
    {
        /// <summary>
        /// Scans only the direct subfolders of rootFolder and counts only files directly inside
        /// them. For example, folder A with 3 files and folder B with 2 files give one RecInfo("A",
        /// A's three paths).
        /// </summary>
        public static List<RecInfo> ReadChunkRecs( string rootFolder)
        {
            List<string> folders = new List<string>();
            List<RecInfo> infos = new List<RecInfo>();

            if (String.IsNullOrWhiteSpace(rootFolder) || !Directory.Exists(rootFolder))
                return infos;

            var tmp = Directory.GetDirectories(rootFolder);

            foreach(var t in tmp)
            {
                if (Directory.GetFiles(t).Length>2)
                    folders.Add(t);
            }


            foreach (var folder in folders)
            {
                // The file list is read from disk again here, so the paths stored reflect the
                // folder at this moment.
                if (Directory.GetFiles(folder).Length>2)
                {
                    infos.Add(new RecInfo(Path.GetFileName(folder), Directory.GetFiles(folder)));
                }
            }

            return infos;
        }

        /// <summary>
        /// Checks the folder but returns an empty list either way.
        /// </summary>
        public static List<RecInfo> ReadUpnpRecs(string rootFolder)
        {
            List<RecInfo> infos = new List<RecInfo>();

            if (String.IsNullOrWhiteSpace(rootFolder) || !Directory.Exists(rootFolder))
                return infos;

            return infos;
        }
    }

    /// <summary>
    /// Name is the bare folder name taken from Path.GetFileName, and RecFiles holds full file
    /// paths.
    /// </summary>
    public struct RecInfo
    {
        public string Name;
        public string[] RecFiles;

        public RecInfo(string name, string[] recFiles)
        {
            Name = name;
            RecFiles = recFiles;
        }
    }
}
