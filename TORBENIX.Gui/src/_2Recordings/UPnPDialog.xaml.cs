/*
 * Discovers UPnP media servers that offer a ContentDirectory service, lists them in a combo box,
 * and browses the chosen server into a tree of folders and media items. UPnPSmartControlPoint
 * raises device added and removed events, and these handlers marshal onto the UI thread with
 * Dispatcher.Invoke to keep devList and the combo items in step. Selecting a server runs
 * DisplayUpnp, which browses object "0". ParseData then cuts each container or item out of the
 * returned DIDL-Lite text, reads it with GetItemInfoFromXml and recurses into containers through
 * BrowseSub. Clicking a playable entry fills the target name, and OK hands an UpnpRecInfo to the
 * video controller's download callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;

using OpenSource.UPnP;
using System.Net;

using TORBENIX.Basics;

// serviceType="urn:schemas-upnp-org:service:ContentDirectory:1" 
// serviceId="urn:upnp-org:serviceId:ContentDirectory" 


namespace TORBENIX.Gui._2Recordings
{
    public partial class OpenDialogUpnp : Window
    {

        /// <summary>
        /// Groups the attributes of one res element: duration text, byte size, URL and
        /// protocolInfo.
        /// </summary>
        public struct UpnpRes
        {
            public string duration, url, protocolInfo;
            public long size;

            public UpnpRes(string _duration, long _size, string _url, string _protocolInfo)
            {
                duration = _duration;
                size = _size;
                url = _url;
                protocolInfo = _protocolInfo;
            }
        }

        /// <summary>
        /// Metadata for one DIDL-Lite entry as filled by the XML readers. A null duration means no
        /// usable res or duration element was found, and the selection and playback handlers use
        /// that to ignore the entry. descUrl holds the upnp:longDescription text.
        /// </summary>
        public struct MetaUpnpItem
        {
            public string id, title, duration;
            public long size;
            public string url, protocolInfo;
            public string descUrl;

            public MetaUpnpItem(string _id, string _title, string _duration, long _size, string _url, string _protocolInfo, string _descUrl)
            {

                id = _id;
                title = _title;
                duration = _duration;
                size = _size;
                url = _url;
                protocolInfo = _protocolInfo;
                descUrl = _descUrl;
            }
        }

        private bool testMode, devDiscoveryDone;
        private MetaUpnpItem usedMetaUpnpItem;
        /// <summary>
        /// Non-container entries with a non-zero size collected during a browse. DisplayUpnp starts
        /// a fresh list for each server.
        /// </summary>
        private List<MetaUpnpItem> _infos;
        /// <summary>
        /// Written at the end of each ParseData as four seconds before now, and reset to
        /// DateTime.MinValue when the filter is toggled.
        /// </summary>
        private DateTime _lastUpdate;
        private UPnPService contentDirectoryService;
        private WebClient browseWebClient;
        private List<System.Windows.Media.Imaging.BitmapSource> bitmaps;
        private List<UPnPDevice> devList;



        /// <summary>
        /// Static, so the download folder is shared by all instances of this window. It is used as
        /// a path prefix for the destination file name.
        /// </summary>
        private static string dlFolder;

        /// <summary>
        /// Rebuilt with a single entry on OK and passed to the video controller.
        /// </summary>
        public List<UpnpRecInfo> RecList;
        protected UPnPSmartControlPoint scp;

        /// <summary>
        /// UDN of the server currently shown. HandleRemovedDevice compares against it to decide
        /// whether the tree must change.
        /// </summary>
        private string usedUdn;

        private Style sizeFont;
        /// <summary>
        /// Filter string for sub-container browses. It starts as null and is switched by
        /// UpnpFilter_MouseDown, while the root browse from DisplayUpnp always uses an empty
        /// filter.
        /// </summary>
        private string usedFilter;

        ////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////

        public OpenDialogUpnp()
        {
            InitializeComponent();

            // Settings can be absent, in which case dlFolder falls back below.
            if (App.Ext.Settings != null)
            {
                dlFolder = (String)App.Ext.Settings.Search(SettingsCmdRec.UpnpDownloadFolder);
            }
            // Falls back to "Desktop" when the setting or the settings are absent.
            if (dlFolder == null) { dlFolder = "Desktop"; }

            testMode = false;

            devList = new List<UPnPDevice>();
            devDiscoveryDone = false;
            bitmaps = new List<System.Windows.Media.Imaging.BitmapSource>();

            // The cast unboxes directly, so the stored setting must be a boxed Int32 or an
            // InvalidCastException follows.
            Int32 sizeFontSize = (Int32)(App.Ext.SettingFile.Search("sizeFontSize", App.Ext.SettingCat.Customization));
            sizeFont = new Style();
            sizeFont.Setters.Add(new Setter(TextBlock.FontSizeProperty, (double)sizeFontSize));

            // Creates the control point and subscribes its handlers, so devices can start arriving
            // from here on.
            UpnpControlpoint();
        }

        void mouseHand(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }
        void mouseDown(object sender, RoutedEventArgs e)
        {
            Cursor = Cursors.Hand;
        }

        void UpnpControlpoint()
        {
            scp = new UPnPSmartControlPoint();

            scp.OnAddedDevice += HandleAddedDevice;
            scp.OnRemovedDevice += HandleRemovedDevice;

            devDiscoveryDone = true;
        }

        ////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////

        private void RBN_RefreshDevList_Click(object sender, RoutedEventArgs e)
        {
            // Checked means the refresh is stopped: the button is reset and disabled and the
            // server box is enabled again. Unchecked shows the wait cursor, disables the server
            // box and shows the progress grid if no server is listed yet.
            if ((bool)RBN_RefreshDevList.IsChecked)
            {
                RBN_RefreshDevList.IsChecked = false;
                RBN_RefreshDevList.IsEnabled = false;

                try
                {
                    // Any exception from cancelling is ignored by the empty catch.
                    browseWebClient.CancelAsync();
                }
                catch { };

                this.Cursor = Cursors.Arrow;
                CB_ServerNames.IsEnabled = true;
                devDiscoveryDone = true;
            }
            else
            {
                this.Cursor = Cursors.Wait;
                CB_ServerNames.IsEnabled = false;
                if(CB_ServerNames.Items.Count==0) {
                    this.Grid1.Visibility = System.Windows.Visibility.Visible;
                }

                devDiscoveryDone = false;
            }
        }
 
        ////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////

        private void CB_ServerNames_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The guard covers an empty combo and a cleared selection, both of which happen while
            // HandleRemovedDevice removes entries.
            if (CB_ServerNames.Items.Count > 0 && CB_ServerNames.SelectedItem != null)
            {
                var item = (OpenDialogUpnpDevListItem)CB_ServerNames.SelectedItem;
                OpenDialogUpnpDevListItem c = item;
                // Tag holds the UPnPDevice stored by HandleAddedDevice.
                UPnPDevice dev = (UPnPDevice)c.Tag;
                usedUdn = dev.UniqueDeviceName;

                DisplayUpnp(usedUdn);
            }
        }

        /// <summary>
        /// Looks the UDN up in devList, and an unknown UDN changes nothing. For the match it clears
        /// the info fields, picks the ContentDirectory service, and builds the whole tree
        /// synchronously into dataroot before binding it. It then hides the progress grid, and
        /// hides Grid5 if the root produced no nodes.
        /// </summary>
        void DisplayUpnp(string udn)
        {
            foreach (UPnPDevice dev in devList)
            {
                if (dev.UniqueDeviceName == udn)
                {
                    BValue.Text = "";
                    B_URL.Text = "";

                    Grid5.Visibility = System.Windows.Visibility.Visible;

                    // If no service ID matches either prefix, this stays null. InvokeSyncEx in
                    // Browse then throws inside its try, and the tree stays empty.
                    contentDirectoryService = null;

                    foreach (UPnPService contentservice in dev.Services)
                    {
                        if (contentservice.ServiceID.StartsWith("urn:upnp-org:serviceId:ContentDirectory") ||
                            contentservice.ServiceID.StartsWith("urn:schemas-upnp-org:serviceId:ContentDirectory"))
                        {
                            contentDirectoryService = contentservice;
                            break;
                        }
                    }
                    TreeView1.ItemsSource = null;
                    if (dev.PresentationURL != null && dev.PresentationURL.ToString() != "")
                    {
                        B_URL.Text = dev.PresentationURL.ToString();
                    }

                    List<MyTreeViewItem> dataroot = new List<MyTreeViewItem>();

                    _infos = new List<MetaUpnpItem>();

                    // The root browse uses object ID "0", an empty filter and depth 0. Deeper
                    // levels come from ParseData.
                    Browse(true, "", "0", 0, dataroot);
                    TreeView1.ItemsSource = dataroot;
                    this.Grid1.Visibility = System.Windows.Visibility.Collapsed;

                    if (dataroot.Count == 0)
                    {
                        Grid5.Visibility = System.Windows.Visibility.Hidden;
                    }

                    break;
                }
            }
        }


        //////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Parses a SOAP envelope for metadata and returns a list of UPnP bookmark information
        /// </summary>
        /// <param name="Envelope">SOAP envelope (main data)</param>
        /// <returns></returns>
        /// 
        private static List<KeyValuePair<string, string>> ParseMetaData(string Envelope)
        {
            // Walks a DIDL-Lite document and, for each item, adds a pair with the upnp:astrackurl
            // text as key and the dc:title text as value. Any exception is logged and the pairs
            // gathered so far are returned.
            List<KeyValuePair<string, string>> bookmarks = new List<KeyValuePair<string, string>>();
            try
            {
                System.Globalization.CultureInfo invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
                using (System.IO.MemoryStream buf = new System.IO.MemoryStream(System.Text.UTF8Encoding.Default.GetBytes(Envelope)))
                {
                    XmlTextReader reader = new XmlTextReader(buf);
                    // A null resolver stops external DTDs and entities from being fetched.
                    reader.XmlResolver = null;
                    // With namespace handling off, prefixed names such as "dc:title" are matched
                    // as literal strings.
                    reader.Namespaces = false;
                    reader.MoveToContent();
                    do
                    {
                        if (reader.Name.Equals("DIDL-Lite") && reader.IsStartElement()) // Metadata
                        {
                            string title = "";
                            string desc = "";
                            string reference = "";

                            do
                            {
                                reader.Read();
                                switch (reader.Name)
                                {
                                    case "dc:title":
                                        title = reader.ReadString();
                                        break;
                                    case "upnp:longDescription":
                                        desc = reader.ReadString();
                                        break;
                                    case "upnp:astrackurl":
                                        reference = reader.ReadString();
                                        break;
                                }

                            } while (!(reader.Name.Equals("item") && !reader.IsStartElement()));

                            bookmarks.Add(new KeyValuePair<string, string>(reference, title));

                        }
                    } while (reader.Read());

                }

            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }

            return bookmarks;
        }

        private string WildcardToRegex(string pattern)
        {
            // Turns a wildcard pattern into an anchored regex by escaping it and then restoring *
            // and ?. For example, "*.mp4" becomes "^.*\.mp4$" and "a?b" becomes "^a.b$".
            return "^" + System.Text.RegularExpressions.Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$";
        }

        private MetaUpnpItem GetItemInfoFromXml(string xml)
        {
	        // A struct with empty id and descUrl and null title, url and duration is returned
	        // whenever the XML is not in the expected form.
	        MetaUpnpItem upnpObject = new MetaUpnpItem() { id = "", descUrl= "" };

	        XmlDocument doc = new XmlDocument();
	        doc.XmlResolver = null;
	        doc.LoadXml(xml);
	        XmlNodeList nl = doc.GetElementsByTagName("DIDL-Lite");

	        // Exactly one DIDL-Lite element is required, and it must be in the DIDL-Lite namespace
	        // with an item as its first child.
	        if (nl.Count!=1)
		        return upnpObject;

	        for(int a=0; a<nl.Count; a++)
	        {
                if (nl[a].NamespaceURI != "urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/")
                    continue;


		        XmlNode xn=nl[a];
		        if(xn.ChildNodes==null||xn.ChildNodes.Count<1) continue;

                if (xn.ChildNodes[0].Name=="item")
		        {
			        xn=xn.ChildNodes[0];
		        }
		        else
		        {
			        continue;
		        }

               XmlNode id1 = xn.Attributes.GetNamedItem("id");
		        try
		        {
			        if(id1!=null)
				        upnpObject.id = id1.Value;
		        } catch (Exception) { }
                upnpObject.descUrl = "";
		
		        for(int i=0; i<xn.ChildNodes.Count; i++)
		        {
			        if(xn.ChildNodes[i].Name=="dc:title") 
			        {
                        upnpObject.title = xn.ChildNodes[i].InnerText;
			        }
			        if(xn.ChildNodes[i].Name=="res")
			        {
				        // Only the first res that has a resolution attribute is used. Later res
				        // elements are skipped once url is set, and res elements without
				        // resolution never count.
				        if(!string.IsNullOrEmpty(upnpObject.url)) continue;
				        if(xn.ChildNodes[i].Attributes.GetNamedItem("resolution")==null) continue;
				        upnpObject.duration = xn.ChildNodes[i].Attributes.GetNamedItem("duration").Value;
                        Int64 result;
				        // A size that fails to parse leaves size at 0. That hides the playback
				        // button and keeps the entry out of _infos.
				        if(Int64.TryParse(xn.ChildNodes[i].Attributes.GetNamedItem("size").Value, out result))
				        {
					        upnpObject.size = result;
				        }
				        upnpObject.url = xn.ChildNodes[i].InnerText;
				        upnpObject.protocolInfo = xn.ChildNodes[i].Attributes.GetNamedItem("protocolInfo").Value;
			        }
			        // Children are applied in document order, so an upnp:album after dc:title
			        // replaces the title. Likewise, a plain duration element replaces the res
			        // duration.
			        if(xn.ChildNodes[i].Name=="upnp:album")
                    {
                        upnpObject.title = xn.ChildNodes[i].InnerText;
                    }
                    if (xn.ChildNodes[i].Name == "duration")
                    {
                        upnpObject.duration = xn.ChildNodes[i].InnerText;
                    }
                    if (xn.ChildNodes[i].Name == "upnp:longDescription")
                    {
                       upnpObject.descUrl = xn.ChildNodes[i].InnerText;
                    }

		        }
	        }
	        return upnpObject;
        }

        /// <summary>
        /// Top-level browse. DisplayResults resets the progress UI, and any exception is swallowed,
        /// so the tree keeps whatever nodes were added before the failure. ParseData reads the
        /// response text (Result) from args[6].
        /// </summary>
        void Browse(bool DisplayResults, string filter, string targetID, int recursionDepth, List<MyTreeViewItem> displayChild)
        {
            try
            {
                // Progress UI is reset only for the top-level call. The recursive calls go through
                // BrowseSub.
                if (DisplayResults)
                {
                    this.Grid1.Visibility = System.Windows.Visibility.Visible;
                    this.Activate();

                    ProgressBar1.Value = 0;
                    TB_Progress.Text = @"Browsing... Please wait...";
                    TB_Progress.Visibility = System.Windows.Visibility.Visible;
                    bitmaps.Clear();
                }

                // Ten slots: six in-arguments followed by the four out-arguments that InvokeSyncEx
                // fills.
                object[] args = new object[10];
                args[0] = targetID;                    //ObjectID - 0 is root.
                args[1] = "BrowseDirectChildren";      //BrowseFlag: the object's children.
                args[2] = filter;         //filter.
                args[3] = 0;                           //Starting Index, Leave this to 0, and slide in the method.
                args[4] = 0;                           //RequestedCount: 0 is all.
                args[5] = "";                          //Sorting.
                string noReturn;                       //Browse has no return value; usedFilter stays.

                // Synchronous SOAP call, so the UI thread waits for the whole recursive walk.
                contentDirectoryService.InvokeSyncEx("Browse", args, out noReturn);

                // Out arguments follow the six in arguments: Result, NumberReturned, TotalMatches, UpdateID.
                ParseData((string)args[6], targetID, recursionDepth, displayChild);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same request as Browse but with no try and no progress UI. An exception here propagates
        /// through ParseData up to the top-level Browse's catch, which ends the entire walk and
        /// keeps the nodes already added.
        /// </summary>
        void BrowseSub(string filter, string targetID, int recursionDepth, List<MyTreeViewItem> displayChild)
        {
            object[] args = new object[10];
            args[0] = targetID;                    //ObjectID - 0 is root.
            args[1] = "BrowseDirectChildren";      //BrowseFlag: the object's children.
            args[2] = filter;         //filter.
            args[3] = 0;                           //Starting Index, Leave this to 0, and slide in the method.
            args[4] = 0;                           //RequestedCount: 0 is all.
            args[5] = "";                          //Sorting.
            string noReturn;

            contentDirectoryService.InvokeSyncEx("Browse", args, out noReturn);

            ParseData((string)args[6], targetID, recursionDepth, displayChild);
            
        }

        /// <summary>
        /// Scans the Result text as a string instead of parsing it as XML. Each pass takes the next
        /// "&lt;container" from cur, or "&lt;item" if there is none, up to the matching closing
        /// tag, and adds one tree node for it.
        /// </summary>
        void ParseData(string indata, string previousTargetID, int recursionDepth, List<MyTreeViewItem> displayChild)
        {
            int cur = 0;
            // A null Result (no out value) yields no nodes.
            if (indata == null) { return; }
            while (true)
            {
                int a = indata.IndexOf("<container", cur);
                bool container = true;
                if (a < 0)
                {
                    a = indata.IndexOf("<item", cur);
                    container = false;
                    if (a < 0)
                        break;
                }

                int b1 = indata.IndexOf(">", a);

                // For a self-closing start tag, the "/" is excluded from the tag text.
                if (indata.IndexOf("/>", a) == b1 - 1)
                {
                    b1--;
                }

                int b = indata.IndexOf("</container", cur);
                if (b < 0)
                {
                    b = indata.IndexOf("</item", cur);
                }
                if (b < 0)
                {
                    break;
                }
                int obj = 0;
                // Moves the search position past the closing tag text found above.
                cur = b + 10;
                string ObjectID = indata.Substring(a, b1 - a);

                // Almost every start tag is longer than 6 characters, so the whole element text up
                // to its closing tag is used for the attribute regex.
                if (ObjectID.Length > 6)
                {
                    ObjectID = indata.Substring(a, b - a);
                }

                MatchCollection mc = Regex.Matches(ObjectID, "((?<Key>.*?)=\".*?\")+");

                string targetID = "";

                if (mc.Count == 0)
                {
                    continue;
                }
                int ref1 = 0;
                if (mc[0].Groups["Key"].Value == "refID")
                {
                    ref1 = 1;
                }
                // targetID is cut from the first key="value" match, from just after its first ="
                // with trailing quotes trimmed. When the first match's key is exactly refID, the
                // second match is used instead.
                targetID = mc[ref1].Value.Substring(mc[ref1].Value.IndexOf("=") + 2).TrimEnd('"');

                if (obj == 0)
                {
                    // The element is parsed as the item of a DIDL-Lite document (a container as an item too).
                    string tag = container ? "<container" : "<item";
                    // Wraps the element body as an <item> inside a DIDL-Lite root that declares
                    // the default, dc, upnp and dlna namespaces, so GetItemInfoFromXml finds one
                    // DIDL-Lite in the expected namespace. For example, '<container id="7">…'
                    // becomes '<item id="7">…</item>'.
                    string xml = "<DIDL-Lite xmlns=\"urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\" xmlns:upnp=\"urn:schemas-upnp-org:metadata-1-0/upnp/\" xmlns:dlna=\"urn:schemas-dlna-org:metadata-1-0/\">"
                        + "<item" + indata.Substring(a + tag.Length, b - a - tag.Length) + "</item></DIDL-Lite>";
                    MetaUpnpItem item = GetItemInfoFromXml(xml);
                    string title = item.title;
                    // "#,#" adds group separators for the current culture, so 1234567 becomes
                    // "1,234,567" in en-US. The text is appended only when size is non-zero.
                    string size = item.size.ToString("#,#", System.Globalization.CultureInfo.CurrentCulture);
                    if (item.size != 0)
                    {
                        title = title + " (" + size + " bytes)";
                    }

                    MyTreeViewItem child = new MyTreeViewItem();
                    child.Id = targetID;
                    child.Name = title;
                    child.Icon = null;
                    child.IsFolder = container;
                    child.IsExpanded = false;
                    child.Meta = item;
                    child.Device = previousTargetID;
                    // Playback shows only for a non-empty url, a non-zero size and a title ending
                    // in "mp4". The check is case-sensitive, so "Show.mp4" shows and "Show.MP4"
                    // does not.
                    child.PlaybackVisibility = (item.url == "" || item.size == 0 || !item.title.EndsWith("mp4")) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;

                    if (!container && item.size != 0)
                    {
                        this._infos.Add(item);
                    }

                    displayChild.Add(child);

                    // The root parse runs at depth 0, and containers recurse while depth is below
                    // 3. That gives at most four levels of nodes, and containers found at depth 3
                    // stay unexpanded. Sub-browses use usedFilter, not the root's empty filter.
                    if (child.IsFolder && recursionDepth < 3)
                    {
                        BrowseSub(usedFilter, targetID, recursionDepth + 1, child.SubItems);
                    }
                }

            }
            _lastUpdate = DateTime.Now.Subtract(new TimeSpan(0, 0, 4));
        }

        /// <summary>
        /// Depth-first, pre-order search by Id that returns the first match or null. Visiting nodes
        /// creates their empty SubItems lists through the lazy getter.
        /// </summary>
        MyTreeViewItem FindTag(List<MyTreeViewItem> data, string tag)
        {
            int a;
            MyTreeViewItem ret = null;
            for (a = 0; a < data.Count; a++)
            {
                if (tag == data[a].Id)
                {
                    return data[a];
                }
                ret = FindTag(data[a].SubItems, tag);
                if (ret != null)
                    return ret;
            }
            return ret;
        }

        #region Other

        private void TreeView1_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            if (TreeView1.SelectedItem == null) { return; }
            // Folders and entries without a usable res have a null duration and leave the buttons
            // and selection as they were.
            if (((MyTreeViewItem)TreeView1.SelectedItem).Meta.duration == null) { return; }

            PlaybackUpnpVideo.IsEnabled = true;
            DownloadVideo.IsEnabled = true;
            usedMetaUpnpItem = ((MyTreeViewItem)TreeView1.SelectedItem).Meta;
            // Meta returns a struct copy, so trimming here leaves the tree node unchanged. For
            // example, "0:45:12.500" becomes "0:45:12".
            if (usedMetaUpnpItem.duration.Contains("."))
            {
                usedMetaUpnpItem.duration = usedMetaUpnpItem.duration.Substring(0, usedMetaUpnpItem.duration.IndexOf("."));
            }
            StatusText.Text = "";
        }

        protected void HandleAddedDevice(UPnPSmartControlPoint sender, UPnPDevice device)
        {
            // The control point raises this event off the UI thread, and Invoke runs the body on
            // the UI thread while the caller waits.
            Dispatcher.Invoke(new Action(() =>
            {
                foreach (UPnPService service in device.Services)
                {
                    if (service.ServiceID.StartsWith("urn:upnp-org:serviceId:ContentDirectory") ||
                        service.ServiceID.StartsWith("urn:schemas-upnp-org:serviceId:ContentDirectory"))
                    {
                        try
                        {
                            // A device is added once for each service that matches either
                            // ContentDirectory prefix.
                            devList.Add(device);

                            OpenDialogUpnpDevListItem ati = new OpenDialogUpnpDevListItem() { Tag = device };
                            ati.DeviceName.Content = device.FriendlyName;
                            if (device.Icon != null)
                            {
                                ati.Icon1.Source = TORBENIX.Basics.ImageHelper.ConvertGdiBitmapToWpfBitmap((System.Drawing.Bitmap)device.Icon);
                            }

                            CB_ServerNames.Items.Add(ati);

                            System.Windows.Media.Animation.Storyboard sb1 = (System.Windows.Media.Animation.Storyboard)this.FindResource("comboBlink");
                            sb1.Begin(CB_ServerNames);

                            // The first server to arrive is auto-selected. That raises
                            // SelectionChanged and runs a full browse inside this callback.
                            if (CB_ServerNames.SelectedIndex == -1) 
                            {
                                CB_ServerNames.SelectedIndex = 0; 
                            }
            
                            Grid1.IsEnabled = true;
                            Grid5.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        catch (Exception ex)
                        {
                            Log.Write(Log.Level.S1, "UPnP: CreateDev ex");
                            Log.Write(ex);
                        }
                    }
                }
            }));
        }

        protected void HandleCreate(UPnPDevice device, Uri URL)
        {
            
        }
        
        protected void HandleRemovedDevice(UPnPSmartControlPoint sender, UPnPDevice device)
        {
            // Marshalled to the UI thread like HandleAddedDevice, and any exception is logged.
            Dispatcher.Invoke(new Action(() =>
            {
                try
                {

                if (devList.Contains(device))
                    devList.Remove(device);

                OpenDialogUpnpDevListItem obj1 = null;
                foreach (OpenDialogUpnpDevListItem c in CB_ServerNames.Items)
                {
                    // Compares references, so only the entry created for this exact device object
                    // matches.
                    if (c.Tag == (object)device)
                        obj1 = c;
                }

                if (obj1 != null)
                {
                    CB_ServerNames.Items.Remove(obj1);
                    // If the shown server disappears, the first remaining server is selected,
                    // which browses it again. With none left, the tree is cleared and Grid5 is
                    // shown.
                    if (usedUdn == device.UniqueDeviceName)
                    {
                        if (CB_ServerNames.Items.Count > 0)
                        {
                            CB_ServerNames.SelectedIndex = 0;
                        }
                        else
                        {
                            TreeView1.ItemsSource = null;
                            Grid1.IsEnabled = false;
                            Grid5.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                }

                }
                catch (Exception ex)
                {
                    Log.Write(Log.Level.S1, "UPnP: RemoveDevice ex");
                    Log.Write(ex);
                }
            }));

        }
        #endregion

        #region Download Upnp Video

        private void B_CancelSave_Click(object sender, RoutedEventArgs e)
        { 
            // Stops discovery before closing so no more device events reach this window.
            scp.Stop(); 
            this.Close(); 
        }

        private void B_OkSave_Click(object sender, RoutedEventArgs e)
        {
            // If dlFolder starts with "%Desktop%", the destination is dlFolder combined with the
            // typed name and then environment-expanded. Otherwise it is the path
            // TB_TargetFilename_LostFocus wrote into the copy box, which is the case for the
            // "Desktop" fallback. URL and size come from the last selected entry and stay null and
            // 0 if none was selected.
            UpnpRecInfo _upnpInfo = new UpnpRecInfo(TB_TargetFilename.Text, usedMetaUpnpItem.url, ((dlFolder.Trim().StartsWith("%Desktop%")) ? System.Environment.ExpandEnvironmentVariables(TORBENIX.Basics.Util.Ut.Combine(dlFolder, TB_TargetFilename.Text)) : TB_TargetFilename_Copy.Text), usedMetaUpnpItem.size);
            RecList = new List<UpnpRecInfo>();
            RecList.Add(_upnpInfo);
            
            App.Ext.VideoController.CallbackDownloadUpnpVideo(RecList);

            this.Close();
        }

        private void tbTitle_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // allow dragging with left mouse button

            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove only works while the left button is down, which the check above
                // guarantees.
                this.DragMove();
            }
        }

        private void PlaybackVisibility_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The clicked element's DataContext is the tree node it was templated for.
            var meta = ((System.Windows.FrameworkElement)sender).DataContext as MyTreeViewItem;

            if (meta.Meta.duration == null) { return; }

            TB_TargetFilename.Text = meta.Meta.title;
            // Drops the last extension: "Show.mp4" becomes "Show" and "a.b.mp4" becomes "a.b". A
            // name like ".mp4" has its dot at 0 and stays unchanged.
            int ndx=TB_TargetFilename.Text.LastIndexOf(".");
            if (ndx > 0)
            {
                TB_TargetFilename.Text = TB_TargetFilename.Text.Substring(0, ndx);

            }
        }

        /// <summary>
        /// Static reader with the same field rules as GetItemInfoFromXml. Differences: it stops on
        /// an empty DIDL-Lite, still reads the DIDL-Lite node itself when the first child is not an
        /// item, and returns after the first DIDL-Lite in the expected namespace.
        /// </summary>
        public static MetaUpnpItem GetGetItemInfoFromXml(string Itemid, string xml)
        {
            MetaUpnpItem upnpObject = new MetaUpnpItem() { id = "", descUrl = "" };

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            XmlNodeList nl = doc.GetElementsByTagName("DIDL-Lite");

            if (nl.Count != 1)
                return upnpObject;

            for (int i=0; i<nl.Count; i++)
            {
                if (nl[i].NamespaceURI != "urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/")
                    continue;

                XmlNode xn = nl[i];
                if (xn.ChildNodes == null || xn.ChildNodes.Count < 1) break;

                if (xn.ChildNodes[0].Name == "item")
                {
                    xn = xn.ChildNodes[0];
                }

                XmlNode id1 = xn.Attributes.GetNamedItem("id");

                try
                {
                    if (id1 != null)
                        upnpObject.id = id1.Value;
                }
                catch (Exception) { }

                upnpObject.descUrl = "";

                for (int a = 0; a < xn.ChildNodes.Count; a++)
                {
                    if (xn.ChildNodes[a].Name == "dc:title")
                        upnpObject.title = xn.ChildNodes[a].InnerText;

                    if (xn.ChildNodes[a].Name == "res")
                    {
                        if (!string.IsNullOrEmpty(upnpObject.url)) continue;
                        if (xn.ChildNodes[a].Attributes.GetNamedItem("resolution") == null) continue;
                        upnpObject.duration = xn.ChildNodes[a].Attributes.GetNamedItem("duration").Value;
                        Int64 result;
                        if (Int64.TryParse(xn.ChildNodes[a].Attributes.GetNamedItem("size").Value, out result))
                        {
                            upnpObject.size = result;
                        }
                        upnpObject.url = xn.ChildNodes[a].InnerText;
                        upnpObject.protocolInfo = xn.ChildNodes[a].Attributes.GetNamedItem("protocolInfo").Value;
                    }
                    if (xn.ChildNodes[a].Name == "upnp:album")
                    {
                        upnpObject.title = xn.ChildNodes[a].InnerText;
                    }
                    if (xn.ChildNodes[a].Name == "duration")
                    {
                        upnpObject.duration = xn.ChildNodes[a].InnerText;
                    }
                    if (xn.ChildNodes[a].Name == "upnp:longDescription")
                    {
                        upnpObject.descUrl = xn.ChildNodes[a].InnerText;
                    }
                }
                return upnpObject;
            }
            return upnpObject;
        }

        #endregion

        private void UpnpFilter_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Toggles between the short filter and the long property list, and the first click
            // sets the short one because the field starts as null. Only later sub-container
            // browses use it.
            if (usedFilter != @"@childCount,@restricted")
            {
                usedFilter = @"@childCount,@restricted";
            }
            else
            {
                usedFilter = @"@childCount,@restricted,dc:title,upnp:genre,upnp:artist,upnp:actor,dc:subject,dc:description,dc:date,dc:publisher,dc:rating,upnp:longDescription,upnp:astrackurl,dlna:profileID,dlna:indicator,dlna:recordedDayOfWeek,dlna:programTitle,dlna:programTitle,upnp:albumArtURI,upnp:channelName,upnp:channelNr,upnp:scheduledEndTime,upnp:scheduledStartTime,upnp:seriesTitle,upnp:storageMedium,upnp:avclevel,upnp:avcprofile,getmetadata:status,getmetadata:imageurl,getcaptions:status,getcaptions:captionformat,getcaptions:captionurl,getvideoinfo:status,getvideoinfo:width,getvideoinfo:height,container-update:scheduled_rec,res:size,res:duration,res-getthumbnail:size,res-getthumbnail:duration,res-getthumbnail:width,res-getthumbnail:height,res-getthumbnail:coloring,res-getthumbnail:protocolinfo,res-getthumbnail:variant,dlna:dlnaManaged,dlna:lineup2Managed,dlna:titleManaged,dlna:isrecordM,icon:uri";
            }
            _lastUpdate = DateTime.MinValue;
        }

        private void TB_TargetFilename_LostFocus(object sender, RoutedEventArgs e)
        {
            string filename = TB_TargetFilename.Text;
            // No separator is inserted, so dlFolder must end with one. For example, "%TEMP%\" plus
            // "Show" expands to the temp folder path followed by "Show".
            string fullFilename = dlFolder + filename;
            fullFilename = System.Environment.ExpandEnvironmentVariables(fullFilename);
            TB_TargetFilename_Copy.Text = fullFilename;
        }
    }

    /// <summary>
    /// One node of the server tree bound to TreeView1. ParseData sets Id, Name, IsFolder, Meta,
    /// Device (the parent's object ID) and PlaybackVisibility.
    /// </summary>
    public class MyTreeViewItem
    {
        public System.Windows.Media.Imaging.BitmapSource Icon { get; set; }
        public string Id { get; set; }
        public System.Windows.Visibility PlaybackVisibility { get; set; }
        public bool IsFolder { get; set; }
        public string Device { get; set; }
        public string Size { get; set; }
        public long SizeL { get; set; }

        public OpenDialogUpnp.MetaUpnpItem Meta { get; set; }
        public string Name { get; set; }
        public bool IsExpanded { get; set; }
        List<MyTreeViewItem> _subItems;
        public List<MyTreeViewItem> SubItems
        {
            get
            {
                // Created on first access, so the getter never returns null and ParseData and
                // FindTag can use SubItems without checks.
                if (this._subItems == null)
                    this._subItems = new List<MyTreeViewItem>();
                return this._subItems;
            }
            private set { this._subItems = value; }
        }
    }

    /// <summary>
    /// One download request: display name, source URL, destination path and expected byte size.
    /// </summary>
    public class UpnpRecInfo
    {
        public string Name;
        public string Url;
        public string DestFilename;
        public long TargetSize;

        public UpnpRecInfo()
        { }

        public UpnpRecInfo(string name, string url, string destFilename, long targetSize)
        {
            Name = name;
            Url = url;
            DestFilename = destFilename;
            TargetSize = targetSize;
        }
    }
}
