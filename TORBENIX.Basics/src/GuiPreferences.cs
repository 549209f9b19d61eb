/*
 * Holds application-wide GUI preferences on top of Preferences as settable auto-properties
 * defaulting to zero or false, plus three three-valued mode enums.
 */
using log4net;
using PvLogiciels.dotNetProtector.Runtime;
using System.Reflection;

namespace TORBENIX.Basics
{
   /// preferences for GUI and general settings that affect the entire application
   [Obfuscation(Exclude = true, ApplyToMembers = true)]
   public class GuiPreferences : Preferences
   {
      /// <summary>
      /// Readonly, so each instance keeps the one GuiSection created here.
      /// </summary>
      private readonly GuiSection Section = new GuiSection();

      [DotNetProtector(DotNetProtectorAttribute.DNP_CODE_CONTROL_FLOW)]
      public GuiPreferences()
      {
      }

      public int AmountOfCustomerMsgs { get; set; } = 0;

      public bool CompressSdDisc { get; set; } = false;

      public bool ShowAdvancedSettings {get; set;} = false;

      public bool DontShowMoveLicenceMsg {get; set;} = false;

      public bool SlowWs { get; set; } = false;

      public bool ShowProductManangerWnd {get; set;} = false;

      /// <summary>
      /// Members get implicit values 0, 1 and 2, so a default-initialized variable of this type is
      /// Never.
      /// </summary>
      public enum AskTypeOne
      {
         Never,
         Ask,
         Always
      }
      public enum AutoAdScanMode
      {
         Never,
         Ask,
         Always
      }
      /// <summary>
      /// The middle value here is Automatic rather than Ask.
      /// </summary>
      public enum CompressHdOptimizerMode
      {
         Never,
         Automatic,
         Always
      }
   }
}
