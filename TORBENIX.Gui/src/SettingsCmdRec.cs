namespace TORBENIX.Gui
{
    /// <summary>
    /// Keys of the recording settings (App.Ext.Settings).
    /// </summary>
    public enum SettingsCmdRec
    {
        /// <summary>Folder of chunked recordings, one sub folder per recording.</summary>
        RecordingsFolder2,
        /// <summary>Folder UPnP downloads are saved to (a leading %Desktop% is expanded).</summary>
        UpnpDownloadFolder
    }
}
