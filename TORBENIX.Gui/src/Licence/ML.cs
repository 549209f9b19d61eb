/*
 * Holds the product manager's fixed texts as static read-only properties. Each property returns a
 * constant string. The only text built at run time is the uses-left sentence.
 */
namespace TORBENIX.Gui
{
    /// <summary>
    /// Texts of the product manager.
    /// </summary>
    public static class ML
    {
        public static string An_issue_has_occurred__We_are_sorry_for_the_trouble_ { get { return "An issue has occurred. We are sorry for the trouble."; } }
        /// <summary>
        /// This pair returns the same button text in German (_de) and English (_en). Nothing in
        /// this class chooses between them, so the caller picks the property for its language.
        /// </summary>
        public static string Btn_Have_a_serial_number___de { get { return "Haben Sie eine Seriennummer?"; } }
        public static string Btn_Have_a_serial_number___en { get { return "Have a serial number?"; } }
        public static string Could_not_connect_to_server__Please_try_again_later_ { get { return "Could not connect to server. Please try again later!"; } }
        public static string Customer_Account_ID { get { return "Customer Account ID"; } }
        public static string Customer_Account_ID_or_Serial_Number_incorrect { get { return "Customer Account ID or Serial Number incorrect"; } }
        public static string Key { get { return "Key"; } }
        public static string Please_let_us_know_if_you_have_problems_ { get { return "Please let us know if you have problems using your software!"; } }
        public static string Process_status_Processing___ { get { return "Process status: Processing..."; } }
        public static string Product_Manager { get { return "Product Manager"; } }
        public static string Product_Website { get { return "Product Website"; } }
        public static string Product_in_tester_mode { get { return "Product in tester mode"; } }
        public static string Product_in_trial_mode { get { return "Product in trial mode"; } }
        /// <summary>
        /// The number of free hours is part of the fixed text. No value in this class feeds it.
        /// </summary>
        public static string Product_in_trial_mode__You_can_use_the_product_free_for_5_hours { get { return "Product in trial mode. You can use the product free for 5 hours."; } }
        public static string Product_not_registered { get { return "Product not registered"; } }
        public static string Product_registered { get { return "Product registered"; } }
        public static string Registration_not_successful_Please_check_your_data { get { return "Registration not successful. Please check your data."; } }
        public static string Registration_successful__Thank_you_ { get { return "Registration successful. Thank you!"; } }
        public static string Your_request_was_successfully_stored___You_should_receive_an_activation_key_shortly_ { get { return "Your request was successfully stored. You should receive an activation key shortly."; } }
        public static string entered { get { return "entered"; } }
        /// <summary>
        /// The returned sentence starts with a capital letter even though the property name starts
        /// in lower case. Callers get only the returned text.
        /// </summary>
        public static string the_next_time____you_start_the_Studio_application_you_can_use_the_file_import_feature { get { return "The next time you start the Studio application you can use the file import feature."; } }

        /// <summary>
        /// usesLeft is inserted as given, with no clamping or plural handling. For example, 3 gives
        /// "You can use the product free for 3 uses." LicenseStatusInfo.UsesLeft, as built by
        /// LicensedProduct, is already at least 0.
        /// </summary>
        public static string You_can_use_the_product_free_for_n_uses(int usesLeft)
        {
            return string.Format("You can use the product free for {0} uses.", usesLeft);
        }
    }
}
