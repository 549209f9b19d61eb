/*
 * Plain data class for one quick export preset. It has no logic of its own, so its values are
 * exactly what the caller or the serializer sets.
 */
using System;
using System.Runtime.CompilerServices;

namespace TORBENIX.Function
{
    public class QuickExportSetting
    {
        public string NameExport { get; set; }
        public string NameDescription { get; set; }
        public string Type { get; set; }
        public Int32 DeviceId { get; set; }
        public bool UseCompressSd { get; set; }
        public bool UseCompressHd { get; set; }
        public bool MpegPsAsMp4Only { get; set; }
        public bool UseTrueCover { get; set; }
        public long SplitSize { get; set; }
        public string Writer { get; set; }   
        public bool WriteDisk { get; set; }      
        public bool CreateIso { get; set; }
		/// <summary>
		/// This is a string, not a RecodeProfileSetting object, so the preset refers to its recode
		/// profile only by this text.
		/// </summary>
		public string RecodeProf { get; set; }
    }

}
