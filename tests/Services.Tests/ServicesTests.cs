/*
 * ServerFixture starts one WebServicesServer for the whole test class, serving a small device
 * catalogue on the port of the configured service base URL. It also points ProgramData at a
 * temporary folder so the local catalogue is read and written there. ServicesTests shares that
 * server and folder across all its tests. The tests cover catalogue updates, report and statistics
 * delivery, the trial-gated status query, refused licence and customer requests, and a separately
 * started WebServices.exe. Server lists, DeviceInfoService and AppSettings are static or shared,
 * so tests measure against counts taken at their own start rather than absolute values.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TORBENIX.Basics;
using TORBENIX.Services;
using TORBENIX.Services.Support;
using TORBENIX.Stubs.WebServices;
using Xunit;

namespace TORBENIX.Tests
{
    /// <summary>
    /// The stand-in server on 127.0.0.1 that the test's configuration file points the settings at, started once
    /// for all tests.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        /// <summary>
        /// A version 3 catalogue with handling 7 for manufacturer 3, receivers 10 and 11 (11 names
        /// handling 99, which is not listed), a g line, and camera 20 with extension .mts. The
        /// update test asserts exactly these values.
        /// </summary>
        const string Catalogue = "v|3\nstr\n7|Handling X|3|Maker Y\nrec\ng|1|Group|0|none|none|none\n10|Receiver A|1|.ts|none|7|none\n11|Receiver B|0|none|none|99|none\ncam\n20|Camera C|1|.mts|none|none|none\n";
        public readonly WebServicesServer Server;
        public readonly string Dir = TestUtil.NewTempDir();

        public ServerFixture()
        {
            // The port comes from the same settings the clients read, so every client built from
            // those settings reaches this server.
            Server = new WebServicesServer(Catalogue, null, new Uri(new SettingsPreferences().Services.BaseUrl).Port);
            // This is set before any test runs, so the service resolves its catalogue path under
            // Dir; LocalCatalogue rebuilds that same path.
            Environment.SetEnvironmentVariable("ProgramData", Path.Combine(Dir, "pd"));
            GlobalDef.devicePath = "TORBENIX";
        }

        public void Dispose()
        {
            Server.Dispose();
            // The recursive delete also removes the pd folder holding the catalogue written by the
            // tests.
            Directory.Delete(Dir, true);
        }
    }

    /// <summary>
    /// The studio's web service clients (TORBENIX.Services) against the stand-in server.
    /// </summary>
    public class ServicesTests : IClassFixture<ServerFixture>
    {
        readonly WebServicesServer server;
        readonly string dir;

        public ServicesTests(ServerFixture fixture)
        {
            server = fixture.Server;
            dir = fixture.Dir;
        }

        string LocalCatalogue
        {
            // This must match the path DeviceInfoService uses, made from the redirected
            // ProgramData and the devicePath set in the fixture; otherwise the version 1 load
            // check fails.
            get { return Path.Combine(dir, "pd") + "\\TORBENIX\\Device.cfc"; }
        }

        [Fact]
        public void DeviceCatalogueIsUpdatedFromTheServerOnlyWhenNewer()
        {
            Directory.CreateDirectory(Path.Combine(dir, "pd") + "\\TORBENIX");
            // A local version 1 file proves that LoadDeviceData reads the local catalogue and
            // gives UpdateDeviceData an older version to replace.
            File.WriteAllText(LocalCatalogue, string.Join(Environment.NewLine, "v|1", "str", "5|Old handling|4|Old maker", "rec", "1|Old receiver|0|none|none|5|none", ""));
            DeviceInfoService.LoadDeviceData();
            Assert.Equal(1, DeviceInfoService.CurrentDeviceVersion);

            // LoadDeviceData runs again after the update because the assertions read the reloaded
            // tables, not the download.
            DeviceInfoService.UpdateDeviceData();
            DeviceInfoService.LoadDeviceData();

            Assert.Equal(3, DeviceInfoService.CurrentDeviceVersion);
            DataTable devices = DeviceInfoService.DevicesTable;
            Assert.Equal(new[] { 10, 11, 20 }, devices.Rows.Cast<DataRow>().Select(r => (int)r["ID"]).OrderBy(i => i));   // the g line is no device
            Assert.Equal("3", devices.Select("ID = 10")[0]["Manufacturer"]);   // handling 7 came with the catalogue
            Assert.Equal(DBNull.Value, devices.Select("ID = 11")[0]["Manufacturer"]);   // handling 99 is unknown
            Assert.Equal("Maker Y", DeviceInfoService.ManufacturerTable.Rows.Find(3)["Name"]);
            Assert.Equal("Handling X", DeviceInfoService.HandlingTable.Rows.Find(7)["Name"]);
            Assert.Equal(DeviceInfoService.Device.eCategory.Cam, DeviceInfoService.Devices[20].Category);
            Assert.Equal(".mts", DeviceInfoService.Devices[20].FileExtension);

            // A second update against the same server version must leave the file byte-identical,
            // showing that only a newer version replaces it.
            string stored = File.ReadAllText(LocalCatalogue);
            DeviceInfoService.UpdateDeviceData();
            Assert.Equal(stored, File.ReadAllText(LocalCatalogue));
        }

        [Fact]
        public void ReportAndStatisticsReachTheServer()
        {
            StringResponse answer = SupportWs.SendReport(null, "Subject", "Report text", ReportFormat.Text, ReportTo.TORBENIX_Tool, 2, "user@example.org", ReportType.Question, "log");
            // The reply is compared with the server's running report count, so reports sent by
            // earlier tests don't matter.
            Assert.Equal(server.Reports.Count.ToString(), answer.Value);
            Assert.Equal("Report text", server.Reports.Last().Elements().First(e => e.Name.LocalName == "text").Value);

            // exportType is static state that SendStatsOnExport includes in what it sends; the
            // assertion finds ExpM2TS among the received values.
            StatsHelper.exportType = StatsHelper.ExportType.ExpM2TS;
            StatsHelper.SendStatsOnExport();
            Assert.Contains("ExpM2TS", server.Stats.Last().Descendants().Select(e => e.Value));
        }

        [Fact]
        public void ServerStartedInTheBackgroundAnswersUpdateInfoFromTheVersionsItIsGiven()
        {
            // as the README starts it from a script: mono bin/WebServices.exe port ... &, no terminal on standard input
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(TestUtil.Bin, "WebServices.exe") + "\" 0 42=560 43=571")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            using (Process process = Process.Start(info))
            {
                try
                {
                    // With standard input closed the server has no terminal, as when started in
                    // the background; it must keep running anyway.
                    process.StandardInput.Close();
                    // the client's support address at the started server; StaticService reads its settings before the first
                    // SOAP client is made, as under Mono the settings section is no longer found after that
                    string url = StaticService.GetSupportUrl().Replace(server.BaseUrl, process.StandardOutput.ReadLine());
                    // False means the process was still running after one second without input.
                    Assert.False(process.WaitForExit(1000));
                    using (var service = new SupportService { Url = url })
                        Assert.Equal(560, service.GetUpdateInfo(new GetUpdateInfoRequest { product_ID = 42, language = LanguageCode.en }).Items[0].ResponseCode);
                }
                finally
                {
                    // Killing in finally keeps the process from outliving a failed assertion.
                    if (!process.HasExited) process.Kill();
                }
            }
        }

        [Fact]
        public void StatusIsAskedOnlyWithinTheTrial()
        {
            // With zero trial days GetStatus must disable the service and mark the licence expired
            // without a server answer, so Response stays null.
            AppSettings.UserData.TrialDaysRemaining = 0;
            WebServiceStatus expired = ServicesHelper.GetStatus();
            Assert.True(expired.DisableService);
            Assert.Null(expired.Response);
            Assert.True(AppSettings.UserData.LicenceExpired);

            // Setting AppOnline to 0 while SystemOnline stays 1 shows that each value is copied
            // from the server's answer into ApplicationDef.
            server.AppOnline = 0;
            AppSettings.UserData.TrialDaysRemaining = 5;
            WebServiceStatus status = ServicesHelper.GetStatus();
            Assert.False(status.DisableService);
            Assert.False(AppSettings.UserData.LicenceExpired);
            Assert.Equal(1, ApplicationDef.Webservice_SystemOnline);
            Assert.Equal(0, ApplicationDef.Webservice_AppOnline);
            // LastSupportUrl shows which endpoint the status query used.
            Assert.Equal(server.BaseUrl + "support/v05/Support.php", ServicesHelper.LastSupportUrl);
        }

        [Fact]
        public void LicenceAndCustomerRequestsAreRefusedAndTheRefusalIsReported()
        {
            // Refused accumulates across the class's tests, so only entries added after this count
            // are compared.
            int refusedBefore = server.Refused.Count;
            ResponseInfo error;
            Assert.Null(SupportWs.GetSignedLicence(null, 1, 2, "pw", "serial", out error));
            Assert.False(ServicesHelper.CheckResponseInfo(error, "Studio", false));
            Assert.False(ServicesHelper.CheckResponseInfo(error, false));   // the same error again is still an error
            Assert.Equal(WebServicesServer.RefusedText, ServicesHelper.GetErrorMessage(error));

            Assert.Null(SupportWs.GetLicence(null, 1, 2, "pw").Single().Licence);
            Assert.Null(SupportWs.GetOfflineLicenceKey(null, 1, 2, "pw", "serial", true).Value);
            Assert.False(ServicesHelper.CheckResponseInfo(SupportWs.SelectLicence(null, 1, 2, "pw", "pc", 3, 4), false));
            Assert.False(ServicesHelper.CheckResponseInfo(SupportWs.RequestCustomerPassword(null, 1, "a@example.org"), false));

            Assert.Null(MediaInfoWs.RequestDemo(null, 1, 1, "pc"));
            Assert.Null(MediaInfoWs.CheckCustomerLogon(null, 1, "pc", 3, 2, "pw"));
            TORBENIX.Services.MediaInfo.UserResponse customer = MediaInfoWs.RequestCustomer(null, 1, "pc", 3, 2, "pw");
            Assert.False(ServicesHelper.CheckResponseInfo(customer.ResponseInfo, false));
            Assert.Equal(WebServicesServer.RefusedText, ServicesHelper.GetErrorMessage(customer.ResponseInfo));

            // RequestDemo and CheckCustomerLogon both arrive as GetUserResponse, so that name
            // appears twice, in call order.
            Assert.Equal(new[] { "GetSignedLicence", "GetLicence", "GetOfflineLicenceKey", "SelectLicence", "RequestCustomerPassword", "GetUserResponse", "GetUserResponse", "RequestCustomer" }, server.Refused.Skip(refusedBefore));
        }
    }
}
