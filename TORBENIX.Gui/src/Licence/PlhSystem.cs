/*
 * Decides each product's licence state from a per-product registry key and the licence library.
 * The state is Registered only when the library reports a verified licence and a stored customer
 * id is above 0. Otherwise it is Trial or NotRegistered, depending on whether the product has a
 * program file and how many trial uses are counted. Registration asks the support service for a
 * signed licence, stores the customer id and serial, and then recomputes the state. Demo requests
 * and customer checks go to the media info service. Each nested product class is a thin facade
 * over its own static LicensedProduct, which caches the state after the first read.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using TORBENIX.Basics;
using TORBENIX.Services;

namespace TORBENIX.Gui
{
    /// <summary>
    /// These are the three outcomes of LicensedProduct.CheckLicenseStateIfNeeded. Only Registered
    /// makes LicenseIsValid true.
    /// </summary>
    public enum ProductState
    {
        NotRegistered,
        Trial,
        Registered
    }

    /// <summary>
    /// The licence layer of the product manager. A licence counts as registered only when the
    /// licence library (Protector.Runtime.NiceLicense) has verified it; registration and demo key
    /// requests go to the vendor's web services (TORBENIX.Services, address from the settings).
    /// What the layer remembers (customer id, serial, demo request flag, proxy, trial uses) lies
    /// in HKCU\SOFTWARE\Zenvobex\TORBENIX-Studio SD\Licence\&lt;product&gt;.
    /// </summary>
    public static class PlhSystem
    {
        /// <summary>Raised after a registration changed a product's licence state.</summary>
        public static event EventHandler LicenseStateChanged;

        public static class Product
        {
            /// <summary>
            /// The service base URL is concatenated as it stands, with no separator added, so it
            /// must end where "shop" can follow directly.
            /// </summary>
            public static string GetShopUrl()
            {
                return new SettingsPreferences().Services.BaseUrl + "shop";
            }

            /// <summary>
            /// For example, GetUrlForId(3) gives the base URL followed by "product?id=3".
            /// </summary>
            public static string GetUrlForId(int id)
            {
                return new SettingsPreferences().Services.BaseUrl + "product?id=" + id;
            }
        }

        public static class ProductHd3
        {
            /// <summary>
            /// Product "hd3", id 1, with no program file. It therefore always counts as installed,
            /// and without a verified licence its state is Trial, never NotRegistered.
            /// </summary>
            internal static readonly LicensedProduct P = new LicensedProduct("hd3", 1, null);
            public static bool IsInstalled { get { return P.IsInstalled; } }
            public static ProductState LicenseState { get { return P.LicenseState; } }
            public static LicenseStatusInfo LicenseStatus { get { return P.LicenseStatus; } }
            public static bool LicenseIsValid { get { return P.LicenseIsValid; } }
            /// <summary>
            /// Reads and writes the DemoRequest registry value. Setting null deletes the value
            /// instead of storing an empty string.
            /// </summary>
            public static string IniDoesAlreadyHaveRequest { get { return P.Get("DemoRequest"); } set { P.Set("DemoRequest", value); } }
            public static void CheckLicenseStateIfNeeded() { P.CheckLicenseStateIfNeeded(); }
            public static void GenerateMailPasswordsFromPassword(string password) { P.GenerateMailPasswordsFromPassword(password); }
            /// <summary>
            /// Recomputes the cached state before raising LicenseStateChanged, so handlers read the
            /// new state. The event fires even when the state did not change.
            /// </summary>
            public static void InvokeLicenseStateChangedEventByRefresh() { P.CheckLicenseStateIfNeeded(); OnLicenseStateChanged(); }
            public static int GetRegisteredCustomerId() { return P.GetRegisteredCustomerId(); }
            /// <summary>
            /// customerId is cast to int inside LicensedProduct. In the default unchecked context,
            /// ids above int.MaxValue become negative.
            /// </summary>
            public static string RegisterWithCustomerId(uint customerId, string password) { return P.RegisterWithCustomerId(customerId, password); }
            public static StringCollection GetIniHttpProxies() { return P.GetIniHttpProxies(); }
            /// <summary>
            /// This is static on LicensedProduct and does not touch this product's registry key. It
            /// only reports the system proxy.
            /// </summary>
            public static List<string> GetProxySettingsAutodetectDefault() { return LicensedProduct.GetProxySettingsAutodetectDefault(); }
            public static void SaveIniHttpProxies(string address, string port, string user, string password, bool use) { P.SaveIniHttpProxies(address, port, user, password, use); }
            public static void SetProxy() { P.SetProxy(); }

            public class DemoRequestCommunication
            {
                /// <summary>
                /// Everything except url is passed on to the product's SendDemoRequest. The target
                /// service is chosen there.
                /// </summary>
                public string Send(string url, string product, string name, string forename, string mail, string content)
                {
                    return P.SendDemoRequest(product, name, forename, mail, content);
                }
            }
        }

        public static class ProductSd1
        {
            /// <summary>
            /// Product "sd1", id 2, also has no program file, so the same always-installed and
            /// Trial-without-licence rules as hd3 apply. Its facade offers no proxy calls.
            /// </summary>
            internal static readonly LicensedProduct P = new LicensedProduct("sd1", 2, null);
            public static bool IsInstalled { get { return P.IsInstalled; } }
            public static ProductState LicenseState { get { return P.LicenseState; } }
            public static LicenseStatusInfo LicenseStatus { get { return P.LicenseStatus; } }
            public static bool LicenseIsValid { get { return P.LicenseIsValid; } }
            public static string IniDoesAlreadyHaveRequest { get { return P.Get("DemoRequest"); } set { P.Set("DemoRequest", value); } }
            public static void CheckLicenseStateIfNeeded() { P.CheckLicenseStateIfNeeded(); }
            public static void GenerateMailPasswordsFromPassword(string password) { P.GenerateMailPasswordsFromPassword(password); }
            public static void InvokeLicenseStateChangedEventByRefresh() { P.CheckLicenseStateIfNeeded(); OnLicenseStateChanged(); }
            public static int GetRegisteredCustomerId() { return P.GetRegisteredCustomerId(); }
            public static string RegisterWithCustomerId(uint customerId, string password) { return P.RegisterWithCustomerId(customerId, password); }

            public class DemoRequestCommunication
            {
                public string Send(string url, string product, string name, string forename, string mail, string content)
                {
                    return P.SendDemoRequest(product, name, forename, mail, content);
                }
            }
        }

        /// <summary>TrueCover: installed when its program lies beside the studio.</summary>
        public static class ProductTC
        {
            /// <summary>
            /// Because this product has a program file, it is Trial only while fewer than TrialUses
            /// uses are counted. It becomes NotRegistered at 5 unless a verified licence and
            /// customer id exist.
            /// </summary>
            internal static readonly LicensedProduct P = new LicensedProduct("tc", 3, "TrueCover.exe");
            public static bool IsInstalled { get { return P.IsInstalled; } }
            public static ProductState LicenseState { get { return P.LicenseState; } }
            public static LicenseStatusInfo LicenseStatus { get { return P.LicenseStatus; } }
            /// <summary>
            /// Returns the stored TrialCount registry value, or 0 when that value is missing or not
            /// a number.
            /// </summary>
            public static int GetTrialCount() { return P.GetTrialCount(); }
            public static int IdProd { get { return P.IdProd; } }
        }

        /// <summary>Compress: installed when Compress32.exe lies beside the studio.</summary>
        public static class ProductComp2
        {
            /// <summary>
            /// Product "comp2", id 4. It follows the same trial-count rule as the other products
            /// that have a program file.
            /// </summary>
            internal static readonly LicensedProduct P = new LicensedProduct("comp2", 4, "Compress32.exe");
            public static bool IsInstalled { get { return P.IsInstalled; } }
            public static ProductState LicenseState { get { return P.LicenseState; } }
            public static LicenseStatusInfo LicenseStatus { get { return P.LicenseStatus; } }
            public static int GetTrialCount() { return P.GetTrialCount(); }
            public static int IdProd { get { return P.IdProd; } }
        }

        /// <summary>Recode: installed when its program lies beside the studio.</summary>
        public static class ProductR
        {
            /// <summary>
            /// Product "r", id 5. It follows the same trial-count rule as the other products that
            /// have a program file.
            /// </summary>
            internal static readonly LicensedProduct P = new LicensedProduct("r", 5, "Recode.exe");
            public static bool IsInstalled { get { return P.IsInstalled; } }
            public static ProductState LicenseState { get { return P.LicenseState; } }
            public static LicenseStatusInfo LicenseStatus { get { return P.LicenseStatus; } }
            public static int GetTrialCount() { return P.GetTrialCount(); }
            public static int IdProd { get { return P.IdProd; } }
        }

        /// <summary>
        /// Copies the handler into a local before the null check, so a handler removed between the
        /// check and the call cannot cause a null call. The sender is null because the event is
        /// static.
        /// </summary>
        private static void OnLicenseStateChanged()
        {
            EventHandler handler = LicenseStateChanged;
            if (handler != null)
                handler(null, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A snapshot built by LicensedProduct.LicenseStatus. TesterCustomerId holds the stored
    /// customer id, or 0 when none is stored.
    /// </summary>
    public class LicenseStatusInfo
    {
        public bool IsTesterVersion;
        public int TesterCustomerId;
        public int UsesLeft;
        public string SerialNumber;
    }

    /// <summary>
    /// One product's licence data and its calls to the vendor's services.
    /// </summary>
    internal class LicensedProduct
    {
        /// <summary>Uses of a use-counted product before it must be registered.</summary>
        public const int TrialUses = 5;

        /// <summary>
        /// Each product's values live under this path plus the product name in HKEY_CURRENT_USER,
        /// for example ...\Licence\hd3.
        /// </summary>
        private const string KeyRoot = @"SOFTWARE\Zenvobex\TORBENIX-Studio SD\Licence\";
        private readonly string _name;
        private readonly string _programFile;
        /// <summary>
        /// Holds the state cached by CheckLicenseStateIfNeeded. It is meaningful only once
        /// _stateRead is true.
        /// </summary>
        private ProductState _state;
        /// <summary>
        /// Stays false until the first check. LicenseState uses it to compute the state lazily,
        /// only once.
        /// </summary>
        private bool _stateRead;

        /// <summary>
        /// The numeric product id that is sent to both web services along with the name.
        /// </summary>
        public int IdProd { get; private set; }

        public LicensedProduct(string name, int idProd, string programFile)
        {
            _name = name;
            IdProd = idProd;
            _programFile = programFile;
        }

        /// <summary>The studio's own products always are; the others when their program is there.</summary>
        public bool IsInstalled
        {
            // A relative program file name is resolved against the application's base directory,
            // not the current working directory.
            get { return _programFile == null || File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _programFile)); }
        }

        public ProductState LicenseState
        {
            get
            {
                // Only the first read triggers a check. Later reads return the cached value until
                // CheckLicenseStateIfNeeded is called again, for example by a registration.
                if (!_stateRead)
                    CheckLicenseStateIfNeeded();
                return _state;
            }
        }

        /// <summary>Registered only with a verified licence; else trial while trial uses are left.</summary>
        public bool LicenseIsValid
        {
            get { return LicenseState == ProductState.Registered; }
        }

        public LicenseStatusInfo LicenseStatus
        {
            get
            {
                // UsesLeft is clamped at 0. For example, a trial count of 2 leaves 3 uses, and a
                // count of 7 gives max(0, 5 - 7) = 0. IsTesterVersion is always false here.
                return new LicenseStatusInfo
                {
                    IsTesterVersion = false,
                    TesterCustomerId = GetRegisteredCustomerId(),
                    UsesLeft = Math.Max(0, TrialUses - GetTrialCount()),
                    SerialNumber = Get("Serial") ?? ""
                };
            }
        }

        public void CheckLicenseStateIfNeeded()
        {
            // The order matters: a verified licence plus a stored id wins over any trial count.
            // For example, a program-file product with TrialCount "5" and no licence becomes
            // NotRegistered, because 5 < 5 is false.
            if (Protector.Runtime.NiceLicense.IsVerified && GetRegisteredCustomerId() > 0)
                _state = ProductState.Registered;
            else if (_programFile == null || GetTrialCount() < TrialUses)
                _state = ProductState.Trial;
            else
                _state = ProductState.NotRegistered;
            _stateRead = true;
        }

        public int GetTrialCount()
        {
            int count;
            // A missing or non-numeric registry value counts as 0 uses.
            return int.TryParse(Get("TrialCount"), out count) ? count : 0;
        }

        public int GetRegisteredCustomerId()
        {
            int id;
            // A missing or non-numeric CustomerId gives 0, which CheckLicenseStateIfNeeded treats
            // as not registered.
            return int.TryParse(Get("CustomerId"), out id) ? id : 0;
        }

        /// <summary>Keeps a hash of the serial (the password of the customer's mails).</summary>
        public void GenerateMailPasswordsFromPassword(string password)
        {
            // Hashes the UTF-8 bytes of the password, treating null as an empty string.
            // BitConverter yields upper-case hex pairs joined by dashes; once the dashes are
            // removed, the stored value is 64 hex characters.
            using (SHA256 sha = SHA256.Create())
                Set("MailPassword", BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? ""))).Replace("-", ""));
        }

        /// <summary>
        /// Asks the support service for the signed licence of the customer; "" only when a licence
        /// came back and the licence library verified it, else the reason.
        /// </summary>
        public string RegisterWithCustomerId(uint customerId, string password)
        {
            TORBENIX.Services.Support.ResponseInfo error;
            // The same password fills both credential arguments of the service call.
            string licence = SupportWs.GetSignedLicence(_name, IdProd, (int)customerId, password, password, out error);
            // An empty or missing licence returns the service's errorData when it has one,
            // otherwise a fixed message. Nothing is stored in that case.
            if (string.IsNullOrEmpty(licence))
                return error != null && !string.IsNullOrEmpty(error.errorData) ? error.errorData : "No licence received.";
            // The id and serial are stored before the state is recomputed. They therefore stay
            // stored even when verification then fails.
            Set("CustomerId", customerId.ToString());
            Set("Serial", password);
            CheckLicenseStateIfNeeded();
            // The caller treats "" as success. Any other text is a reason to show.
            return _state == ProductState.Registered ? "" : "The licence could not be verified.";
        }

        /// <summary>
        /// Sends a demo key request through the media info service; "" when it was taken.
        /// </summary>
        public string SendDemoRequest(string product, string name, string forename, string mail, string content)
        {
            // Level 0 is below 1000, so WriteLogEntry logs this at Info level.
            StaticHelperPlh.WriteLogEntry("Demo request " + product + " for " + forename + " " + name + " <" + mail + ">", 0);
            // The service call receives only the product, its id, 0 and the machine name.
            TORBENIX.Services.MediaInfo.UserResponse response = MediaInfoWs.RequestDemo(product, IdProd, 0, Environment.MachineName);
            if (response == null)
                return "No answer from the service.";
            // A non-zero response code returns the service's message, or "Error " plus the code
            // when no message is given. A missing ResponseInfo counts as success.
            if (response.ResponseInfo != null && response.ResponseInfo.responseCode != 0)
                return response.ResponseInfo.responseMsg ?? ("Error " + response.ResponseInfo.responseCode);
            return "";
        }

        /// <summary>Saved manual proxy: address, port, user, password, "1"/"0"; empty when none.</summary>
        public StringCollection GetIniHttpProxies()
        {
            var list = new StringCollection();
            string stored = Get("Proxy");
            if (!string.IsNullOrEmpty(stored))
            {
                // A field that itself contains '|' produces more than five parts, so the list
                // comes back empty.
                string[] parts = stored.Split('|');
                if (parts.Length == 5)
                    list.AddRange(parts);
            }
            return list;
        }

        /// <summary>The system's proxy for the service address, as the five proxy fields.</summary>
        public static List<string> GetProxySettingsAutodetectDefault()
        {
            // The defaults are empty address, port, user and password, with use off ("0").
            var list = new List<string> { "", "", "", "", "0" };
            try
            {
                Uri target = new Uri(new SettingsPreferences().Services.BaseUrl);
                Uri proxy = WebRequest.GetSystemWebProxy().GetProxy(target);
                // GetProxy returns the target address itself when no proxy applies, so only a
                // different URI is copied in, with use turned on.
                if (proxy != null && proxy != target)
                {
                    list[0] = proxy.Host;
                    list[1] = proxy.Port.ToString();
                    list[4] = "1";
                }
            }
            catch (Exception e)
            {
                // Level 1000 makes WriteLogEntry log an Error. On failure the default list is
                // still returned.
                StaticHelperPlh.WriteLogEntry("Proxy autodetect: " + e.Message, 1000);
            }
            return list;
        }

        /// <summary>Empty fields with use off mean auto-detect: the manual proxy is forgotten.</summary>
        public void SaveIniHttpProxies(string address, string port, string user, string password, bool use)
        {
            // Passing null to Set deletes the stored Proxy value instead of saving empty fields.
            if (!use && string.IsNullOrEmpty(address) && string.IsNullOrEmpty(port))
                Set("Proxy", null);
            else
                Set("Proxy", string.Join("|", address, port, user, password, use ? "1" : "0"));
        }

        /// <summary>Web calls go through the saved manual proxy, else the system's.</summary>
        public void SetProxy()
        {
            StringCollection p = GetIniHttpProxies();
            int port;
            // The manual proxy is used only when all five fields exist, use is "1" and the port
            // parses as a number. For example, a port of "abc" falls back to the system proxy.
            if (p.Count == 5 && p[4] == "1" && int.TryParse(p[1], out port))
            {
                var proxy = new WebProxy(p[0], port);
                // Credentials are attached only when a user name is stored. The password may then
                // be empty.
                if (!string.IsNullOrEmpty(p[2]))
                    proxy.Credentials = new NetworkCredential(p[2], p[3]);
                // WebRequest.DefaultWebProxy is process-wide, so this affects every later
                // WebRequest, not just this product's calls.
                WebRequest.DefaultWebProxy = proxy;
            }
            else
            {
                WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
            }
        }

        public string Get(string value)
        {
            // OpenSubKey returns null when the product's key does not exist yet. A value that is
            // not a string also reads as null.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyRoot + _name))
                return key == null ? null : key.GetValue(value) as string;
        }

        public void Set(string value, string data)
        {
            // CreateSubKey opens the key or creates it. Passing false to DeleteValue means
            // deleting a value that is not there does not throw.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyRoot + _name))
            {
                if (data == null)
                    key.DeleteValue(value, false);
                else
                    key.SetValue(value, data);
            }
        }
    }

    public static class StaticHelperPlh
    {
        public static void WriteLogEntry(string text, int level)
        {
            // Levels at or above 1000 are logged as Error. All lower levels, including 0, are
            // logged as Info.
            TORBENIX.Basics.Log.Write(level >= 1000 ? TORBENIX.Basics.Log.Level.Error : TORBENIX.Basics.Log.Level.Info, text);
        }

        /// <summary>
        /// Asks the media info service for the customer; "" when it knows the id with this password.
        /// </summary>
        public static string CheckCustomerIdAndPassword(int customerId, string password)
        {
            // The product "studio" and the id 1 are fixed here, whichever product asked.
            TORBENIX.Services.MediaInfo.UserResponse response = MediaInfoWs.RequestCustomer("studio", 1, Environment.MachineName, 0, customerId, password);
            if (response == null)
                return "No answer from the service.";
            if (response.ResponseInfo != null && response.ResponseInfo.responseCode != 0)
                return response.ResponseInfo.responseMsg ?? ("Error " + response.ResponseInfo.responseCode);
            // Even a reply without an error code counts only when it names the same customer id.
            // Otherwise it returns "Unknown customer.".
            return response.customer_ID == customerId ? "" : "Unknown customer.";
        }

        public static bool IsMailAdressValid(string mail)
        {
            try
            {
                return !string.IsNullOrWhiteSpace(mail) && new System.Net.Mail.MailAddress(mail).Address == mail;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
