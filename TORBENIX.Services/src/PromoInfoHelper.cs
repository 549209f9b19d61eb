/*
 * Reads locally installed promotion XML, which holds one encoded entry per reseller, and reports
 * data sizes to the support service through RequestOemInfo. LocalPromoXml reads the file under the
 * application's data\OemData folder. PromoInfoLocal deserializes that file and finds a reseller's
 * entry, whose XmlPlainText gives the decoded text. GetPromoInfo picks the reseller's text when
 * PromoTableReseller and PromoRowReseller are both set, otherwise a PromoInfo.xml under the
 * licences path, and copies it to the temp folder. Errors are logged, reported to support or
 * shown, and not rethrown.
 */
using TORBENIX.Basics;
using System;
using System.Xml.Serialization;
using System.Windows;
using System.Data;
using MediaInfo = TORBENIX.Services.MediaInfo;

using System.Collections.Generic;
using System.IO;

namespace TORBENIX.Services
{
  public static class PromoInfoHelper
  {
    public static string CompanyName { get; private set; }
    public static string Text { get; private set; }
    public static string WebLink { get; private set; }
    public static string StoreLink { get; private set; }
    public static string LogoLink { get; private set; }
    public static string LogoBase64 { get; private set; }
    public static string AdProgressDemoLink { get; private set; }
    public static string AdProgressFullLink { get; private set; }
    public static int ExtendedValidity { get; private set; }

    static PromoInfoHelper()
    {
      ExtendedValidity = MediaInfo.ExtendedValidity.Day;
    }

    public static DataTable PromoTableReseller {
      get { return promoTableReseller; }
      set { promoTableReseller = value; }
    }
    static DataTable promoTableReseller;

    public static DataRow PromoRowReseller {
      get { return promoRowReseller; }
      set { promoRowReseller = value; }
    }
    static DataRow promoRowReseller;

    public static DataTable PromoTableProduct {
      get { return promoTableProduct; }
      set { promoTableProduct = value; }
    }
    static DataTable promoTableProduct;

    public static DataRow PromoRowProduct {
      get { return promoRowProduct; }
      set { promoRowProduct = value; }
    }
    static DataRow promoRowProduct;


    /// <summary>
    /// Copies the chosen promotion text to PromoInfo.xml in the temp folder, creating the folder
    /// first and replacing any earlier copy. Failures are logged and reported, not thrown.
    /// </summary>
    private static void StorePromoInfo(string xml)
    {
      string text = Path.GetTempPath() + "\\PromoInfo.xml";
      try
      {
        Support.LoggingService.LogText("SAVING PROMOINFO XML: " + text);
        Basics.Device.MakeSureFileDirectorysExists(text);
        File.WriteAllText(text, xml);
      }
      catch (Exception ex)
      {
        Support.LoggingService.LogAppStop(ex.ToString());
        SupportWs.SendReport(null, "Error writing PromoInfo.xml ", "Exception:\n" + ex.ToString(), Support.ReportFormat.Text, Support.ReportTo.TORBENIX_Tool, 2, AppSettings.UserData.CustEmail, Support.ReportType.Question, "PromoInfo.xml");
      }
    }

    ///<summary>
    /// Reads the locally installed promotion data, or null if there is none
    /// </summary>
    /// <returns></returns>
    internal static string LocalPromoXml
    {
      get
      {
        string commonAppDataPath = "data";
        string path = string.Format("{0}\\{1}", commonAppDataPath, "OemData\\PromoInfo.xml");
        // Combining with BaseDirectory ties the path to the application folder, whatever the
        // current directory is.
        string text = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);

        if (File.Exists(text))
        {
          return File.ReadAllText(text);
        }
        else
        {
          return null;
        }
      }
    }

    /// <summary>
    /// Reports the local file size to the service when OEM data updates are allowed, then
    /// deserializes the file. GetPromoInfo is reached only when something in the try block throws,
    /// because the try block ends with return.
    /// </summary>
    internal static void LoadPromoInfo()
    {
      PromoInfoLocal promoInfoLocal = null;

      try
      {
        string xml = LocalPromoXml;

        if(GlobalDef.AllowOemDataUpdate) {
          // A missing file is reported with length 0 and reseller ID 1.
          RequestOemInfo(Support.FunctionType.UpdateOemData, (xml != null) ? xml.Length : 0, Convert.ToInt32(LanguageTool.CurrentLanguageIndex), 1);
        }

        if (xml != null)
        {
          XmlSerializer xmlSerializer = new XmlSerializer(typeof(PromoInfoLocal));
          promoInfoLocal = (PromoInfoLocal)xmlSerializer.Deserialize(new StringReader(xml));
        }
        return;
      }
      catch (Exception ex)
      {
        ErrorMessage.Show("MediaInfoHandler", ex, ErrorMessage.flagCommon.Message, null, true);
      }

      GetPromoInfo();
    }

    /// <summary>
    /// Runs only while the reseller table or row is unset. It reports the length of the whole local
    /// file with reseller ID 1, then the decoded length of the first entry with that entry's
    /// ResellerId.
    /// </summary>
    public static void UpdateLocalData()
    {
      try
      {
        // Allow only when reseller id is not found locally
        if (PromoTableReseller == null || PromoRowReseller == null)
        {

          string path = string.Format("{0}\\{1}", "OemData", "PromoInfo.xml");
          // This relative path resolves against the process's current directory. A missing file
          // throws and lands in the outer catch.
          string xml = File.ReadAllText(path);
          RequestOemInfo(Support.FunctionType.UpdateOemData, xml.Length, Convert.ToInt32(LanguageTool.CurrentLanguageIndex), 1);

          if (xml != null)
          {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(PromoInfoLocal));
            PromoInfoLocal promoInfoLocal = (PromoInfoLocal)xmlSerializer.Deserialize(new StringReader(xml));
            if (promoInfoLocal.Items.Count > 0)
            {
              // Only the first entry is used. A failure while decoding or reporting it is reported
              // and shown without stopping the method.
              PromoInfoLocalItem promoInfoLocalItem = promoInfoLocal.Items[0];
              try
              {
                string xmlPlainText = promoInfoLocalItem.XmlPlainText;
                int resellerId = promoInfoLocalItem.ResellerId;
                RequestOemInfo(Support.FunctionType.UpdateOemData, xmlPlainText.Length, Convert.ToInt32(LanguageTool.CurrentLanguageIndex), resellerId);
              }
              catch (Exception ex)
              {
                Support.LoggingService.LogAppStop(ex.ToString());
                SupportWs.SendReport(null, "Error updating OemData", "Exception:\n" + ex.ToString(), Support.ReportFormat.Text, Support.ReportTo.TORBENIX_Tool, 2, AppSettings.UserData.CustEmail, Support.ReportType.Question, "OemData");
                ErrorMessage.Show("Promo data", ex, ErrorMessage.flagCommon.Info, null, true);
              }
            }
          }
        }

      }
      catch (Exception ex)
      {
        ErrorMessage.Show("MediaInfoHandler", ex, ErrorMessage.flagCommon.Message, null, true);
      }


    }

    /// <summary>
    /// When table and row are set, returns the reseller's decoded text, even if that lookup gives
    /// null. Only without them does it fall back to the file under the licences path.
    /// </summary>
    private static string LoadResellerPromoXml()
    {
      string result;
      try
      {
        if (PromoTableReseller != null && PromoRowReseller != null)
        {
          // Column 0 of the reseller row is cast to int as the reseller ID. Any other type throws,
          // and the method returns null after reporting.
          result = PromoInfoLocal.GetOemData((int)PromoRowReseller[0]);
          return result;
        }
      }
      catch (Exception ex)
      {
        Support.LoggingService.LogAppStop(ex.ToString());
        SupportWs.SendReport(null, "Error loading local PromoInfo ", "Exception:\n" + ex.ToString(), Support.ReportFormat.Text, Support.ReportTo.TORBENIX_Tool, 2, AppSettings.UserData.CustEmail, Support.ReportType.Question, "OemData");
        ErrorMessage.Show("Promo data", ex, ErrorMessage.flagCommon.Message, null, true);
        result = null;
        return result;
      }
      string text = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, GlobalDef.LicencesPath, "PromoInfo.xml");
      if (File.Exists(text))
      {
        result = File.ReadAllText(text);
      }
      else
      {
        result = null;
      }
      return result;
    }

    /// <summary>
    /// When promotion text is found, its length is reported with reseller ID -1 and the text is
    /// copied to the temp folder. Nothing is done when none is found.
    /// </summary>
    public static void GetPromoInfo()
    {
      try
      {
        string xml = LoadResellerPromoXml();
        if (xml != null)
        {
          RequestOemInfo(Support.FunctionType.UpdateOemData, xml.Length, Convert.ToInt32(LanguageTool.CurrentLanguageIndex), -1);
          StorePromoInfo(xml);
        }
      }
      catch (Exception ex)
      {
        Support.LoggingService.LogAppStop(ex.ToString());
        ErrorMessage.Show("Promo data", ex, ErrorMessage.flagCommon.Info, null, true);
      }

    }

    /// <summary>
    /// Logs the parameters around one GetOemInfo call, passing resellerId as the OEM ID and
    /// dataLength as the call count. SupportWs.GetOemInfo catches its own exceptions, so the
    /// service call does not throw out of here.
    /// </summary>
    private static void RequestOemInfo(Support.FunctionType function, int dataLength, int languageIndex, int resellerId)
    {
      Support.LoggingService.LogText("SERVICE BEGIN: Function" + function);
      Support.LoggingService.LogText("Service Param 1: " + dataLength);
      Support.LoggingService.LogText("Service Param 2: " + languageIndex);
      Support.LoggingService.LogText("Service Param 3: " + resellerId);
      SupportWs.GetOemInfo(null, resellerId, function, 0, 0, 0, dataLength);
      Support.LoggingService.LogText("SERVICE END");
    }

    /// <summary>
    /// Serialized shape of the local promotion file: a list of per-reseller items.
    /// </summary>
    public class PromoInfoLocal
    {
      public List<PromoInfoLocalItem> Items { get; set; }

      /// <summary>
      /// Reads and deserializes the local file again on every call. Returns the decoded text of the
      /// first item whose ResellerId matches, or null when there is no file, no match or an error.
      /// </summary>
      public static string GetOemData(int resellerId)
      {
        string result;
        try
        {
          string xml = PromoInfoHelper.LocalPromoXml;
          if (xml != null)
          {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(PromoInfoLocal));
            PromoInfoLocal promoInfoLocal = (PromoInfoLocal)xmlSerializer.Deserialize(new StringReader(xml));
            PromoInfoLocalItem promoInfoLocalItem = promoInfoLocal.Items.Find(item => item.ResellerId == resellerId);
            if (promoInfoLocalItem != null)
            {
              result = promoInfoLocalItem.XmlPlainText;
              return result;
            }
          }
        }
        catch (Exception ex)
        {
          Support.LoggingService.LogAppStop(ex.ToString());
          SupportWs.SendReport(null, "Error loading local PromoInfo ", "Exception:\n" + ex.ToString(), Support.ReportFormat.Text, Support.ReportTo.TORBENIX_Tool, 2, AppSettings.UserData.CustEmail, Support.ReportType.Question, "OemData");
          ErrorMessage.Show("Promo data", ex, ErrorMessage.flagCommon.Message, null, true);
        }
        result = null;
        return result;
      }
    }

    public class PromoInfoLocalItem
    {
      public int ResellerId { get; set; }
      public string Xml { get; set; }
      /// <summary>
      /// XmlIgnore keeps the serializer away from this computed read-only property, so only
      /// ResellerId and Xml are read from the file.
      /// </summary>
      [XmlIgnore]
      public string XmlPlainText
      {
        get
        {
          return XorCoding.Decode(Xml);
        }
      }
    }
  }
}
