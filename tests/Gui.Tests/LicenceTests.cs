using System;
using System.Collections.Generic;
using TORBENIX.Basics;
using TORBENIX.Gui;
using TORBENIX.Stubs.WebServices;
using Xunit;

namespace TORBENIX.Tests
{
    public class LicenceTests
    {
        /// <summary>
        /// The product manager's registration, customer check and demo request all go to the
        /// vendor's service; the stand-in refuses them and the studio stays unregistered.
        /// </summary>
        [Fact]
        public void Licence_RequestsAreRefusedAndTheStudioStaysUnregistered()
        {
            using (var server = new WebServicesServer("v|3\n", new Dictionary<int, int>(), new Uri(new SettingsPreferences().Services.BaseUrl).Port))
            {
                Assert.NotEqual("", PlhSystem.ProductHd3.RegisterWithCustomerId(12345, "SERIAL-12345"));
                Assert.NotEqual(ProductState.Registered, PlhSystem.ProductHd3.LicenseState);
                Assert.False(PlhSystem.ProductHd3.LicenseIsValid);

                Assert.NotEqual("", StaticHelperPlh.CheckCustomerIdAndPassword(12345, "SERIAL-12345"));
                Assert.NotEqual("", new PlhSystem.ProductSd1.DemoRequestCommunication().Send("", "sd1", "Doe", "Jane", "jane@example.org", "Please"));
                Assert.Contains("GetSignedLicence", server.Refused);
                Assert.Contains("RequestCustomer", server.Refused);
            }
        }
    }
}
