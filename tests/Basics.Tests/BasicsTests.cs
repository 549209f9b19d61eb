/*
 * Tests the basic helpers: logging to a file and to the ShowMessage event, language code lookups,
 * two CRC-32 variants, file name and folder checks, UTF-8 validation and a bounded queue. LogTests
 * and UtilTests read LogFolder.Dir in their constructors, and its static initializer moves
 * Folders.Log into a temporary folder before any test can write a log line. Log and UserSetting
 * are shared static state. For that reason, event handlers are removed and settings are reset in
 * finally blocks, so no test leaves changes behind for the next one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TORBENIX.Basics;
using TORBENIX.Tests;
using Xunit;

namespace Basics.Tests
{
    /// <summary>Points the log of the whole test run at a temporary folder before anything logs.</summary>
    static class LogFolder
    {
        /// <summary>
        /// A static readonly field runs Init once, the first time LogFolder is touched. Every later
        /// read returns the same folder.
        /// </summary>
        public static readonly string Dir = Init();

        static string Init()
        {
            string dir = TestUtil.NewTempDir();
            Folders.Log = dir;
            return Folders.Log;
        }
    }

    public class LogTests
    {
        /// <summary>
        /// Reading the field forces the static initializer, so the log is moved before the test
        /// body runs.
        /// </summary>
        public LogTests() { var unused = LogFolder.Dir; }

        static string ReadLog()
        {
            // The logger may still hold the file open, so the stream has to share read, write and
            // delete access or opening it could fail.
            using (var fs = new FileStream(Folders.Log + FileNames.LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (var reader = new StreamReader(fs))
                return reader.ReadToEnd();
        }

        [Fact]
        public void WriteAndProgressGoToTheLogFileAndShowMessage()
        {
            var shown = new List<LogMessageEventArgs>();
            EventHandler<LogMessageEventArgs> handler = (s, e) => shown.Add(e);
            // Subscribed before Setup so that any event raised while logging is captured. The
            // finally block unsubscribes even if a call throws, because Log is static and a
            // handler left behind would collect other tests' messages.
            Log.ShowMessage += handler;
            try
            {
                Log.Setup();
                Log.Write(Log.Level.Info, "recording {0} imported", "news.ts");
                using (Log.Indenter())
                    Log.Write(Log.Level.Warning, "inner step");
                // Both the outer exception and its inner IOException are logged, each with a
                // "Message: " line.
                Log.Write(new InvalidOperationException("cut failed", new IOException("disk full")));
                Log.Progress(2001, Log.Level.Message, "export {0}%", 50);
            }
            finally
            {
                Log.ShowMessage -= handler;
            }

            Assert.StartsWith(LogFolder.Dir, Folders.Log);
            string text = ReadLog();
            Assert.Contains("recording news.ts imported", text);
            Assert.Contains("    inner step", text);
            Assert.Contains("Message: cut failed", text);
            Assert.Contains("Message: disk full", text);

            // Only the Progress call raised ShowMessage; none of the Write calls did. The event
            // carries Progress's id and level.
            LogMessageEventArgs e1 = Assert.Single(shown);
            Assert.Equal(2001, e1.Id);
            Assert.Equal(Log.Level.Message, e1.Level);
        }

        [Fact]
        public void ProgressOfATokenCarriesTheWarningRange()
        {
            var shown = new List<LogMessageEventArgs>();
            EventHandler<LogMessageEventArgs> handler = (s, e) => shown.Add(e);
            Log.ShowMessage += handler;
            try
            {
                // The token overload picks the id and level by itself. WarningToken.Unknown yields
                // id 1000 and level Warning, and the file name appears in the message.
                Log.Progress(WarningToken.Unknown, "news.ts");
            }
            finally
            {
                Log.ShowMessage -= handler;
            }
            LogMessageEventArgs e1 = Assert.Single(shown);
            Assert.Equal(1000, e1.Id);
            Assert.Equal(Log.Level.Warning, e1.Level);
            Assert.Contains("news.ts", e1.Message);
        }
    }

    public class LanguageTests
    {
        [Fact]
        public void TwoLetterCodesMapToIso639_2AndBack()
        {
            Assert.Equal("ger", LanguageManager.GetIso639_2("DE"));
            Assert.Equal("eng", LanguageManager.GetIso639_2("en"));
            Assert.Equal("jpn", LanguageManager.GetIso639_2("ja"));
            // An unknown two-letter code maps to "und" instead of failing.
            Assert.Equal("und", LanguageManager.GetIso639_2("xx"));

            // Both ISO 639-2 forms, "deu" and "ger", resolve to "de", and case is ignored. An
            // unknown name returns null.
            Assert.Equal("de", LanguageManager.FindByShortName("deu").Code);
            Assert.Equal("de", LanguageManager.FindByShortName("GER").Code);
            Assert.Null(LanguageManager.FindByShortName("qqq"));
            Assert.Equal("cs", LanguageManager.FindByShortName("ces").Code);
            Assert.Equal("jv", LanguageManager.FindByShortName("jav").Code);
            Assert.Null(LanguageManager.FindByCode("UND"));
        }
    }

    public class CrcTests
    {
        [Fact]
        public void ComputeCrcIsMpeg2Crc32OverTheGivenRange()
        {
            byte[] data = Encoding.ASCII.GetBytes("xx123456789");
            // Argument order is data, end offset, start offset, so this covers bytes 2 to 11,
            // which is "123456789". 0x0376E6E7 is the published CRC-32/MPEG-2 check value for that
            // string.
            Assert.Equal(0x0376E6E7u, CRC.ComputeCrc(data, data.Length, 2));
            // End equals start, so no bytes are processed and the initial register comes back
            // unchanged. This shows there is no final inversion.
            Assert.Equal(0xFFFFFFFFu, CRC.ComputeCrc(data, 2, 2));

            // A PSI section carries its CRC at the end: running over section and CRC gives 0.
            byte[] section = Encoding.ASCII.GetBytes("123456789").Concat(new byte[] { 0x03, 0x76, 0xE6, 0xE7 }).ToArray();
            // The check value is appended most significant byte first, so running the CRC over the
            // 13 bytes leaves 0.
            Assert.Equal(0u, CRC.ComputeCrc(section, section.Length, 0));
        }

        [Fact]
        public void StringCrc32IsTheStandardCrc32()
        {
            // 0xCBF43926 is the standard CRC-32 check value for "123456789".
            Assert.Equal(0xCBF43926u, Util.GetStringCRC32("123456789"));
            // each call starts a new checksum
            Assert.Equal(0xCBF43926u, Util.GetStringCRC32("123456789"));
        }

        [Fact]
        public void FileCrc32TakesAnyValueAndTheWholeFile()
        {
            string dir = TestUtil.NewTempDir();
            string one = Path.Combine(dir, "a");
            File.WriteAllText(one, "a");
            // one byte: its CRC-32, above int's range
            Assert.Equal(unchecked((int)0xE8B7BE43), Util.GetFileCRC32(one));
            // a change after the first block read (256 KB) changes the checksum
            string big = Path.Combine(dir, "big");
            // 300000 bytes is more than one 256 KB (262144-byte) block, so the last byte lies in
            // the second read.
            var data = new byte[300000];
            File.WriteAllBytes(big, data);
            int before = Util.GetFileCRC32(big);
            data[data.Length - 1] = 1;
            File.WriteAllBytes(big, data);
            // Only the final byte changed, so a different result proves the whole file was read,
            // not just its first block.
            Assert.NotEqual(before, Util.GetFileCRC32(big));
        }
    }

    public class UtilTests
    {
        public UtilTests() { var unused = LogFolder.Dir; }

        [Fact]
        public void ServerVersionIsNewerOnlyWhenItIsHigher()
        {
            // Versions are compared part by part, not as strings. 2.1.0 is newer than 2.0.1, and
            // equal versions do not count as newer.
            Assert.True(Util.IsServerVersionNewer("2.0.1", "2.1.0"));
            Assert.True(Util.IsServerVersionNewer("2.1.5.10", "2.1.5.11"));
            Assert.False(Util.IsServerVersionNewer("2.1.0", "2.0.1"));
            Assert.False(Util.IsServerVersionNewer("3.0.0.0", "3.0.0.0"));
        }

        [Fact]
        public void NextFreeFilenameSkipsExistingFiles()
        {
            string dir = TestUtil.NewTempDir();
            string name = Path.Combine(dir, "news_1.ts");
            string first = Util.GetNextFreeFilename(name);
            // The name is built from the given one with extension .m2t, whatever the input's
            // extension.
            Assert.Equal(".m2t", Path.GetExtension(first));
            Assert.StartsWith(Path.Combine(dir, "news_"), first);

            File.WriteAllText(first, "");
            // Once the first proposed file exists, a second call has to return a different name
            // that does not exist yet.
            string second = Util.GetNextFreeFilename(name);
            Assert.NotEqual(first, second);
            Assert.False(File.Exists(second));
        }

        [Fact]
        public void CleanFileNameStringKeepsLettersDigitsAndDashes()
        {
            // Spaces, "!" and "?" are dropped and the dash stays. CleanInputString also drops the
            // tab and the umlaut.
            Assert.Equal("Tatort-Folge12", Util.CleanFileNameString("Tatort - Folge 12!?"));
            Assert.Equal("abc", Util.CleanInputString("a\tb\u00e4c"));
        }

        [Fact]
        public void ExportFileNameChecksNameEveryProblem()
        {
            // An empty list means no problems. Each problem adds one entry numbered "1: ", "2: "
            // in order.
            Assert.Empty(Util.CheckExportFileName("Tatort Folge", Util.ExportType.DEVICE));

            List<string> shortName = Util.CheckExportFileName("a?", Util.ExportType.DEVICE);
            // "a?" is both too short and contains an illegal character, which is quoted at the end
            // of its message.
            Assert.Equal(new[] { "1: " + GuiLabels.CheckExportFileName_TooShort, "2: " + GuiLabels.CheckExportFileName_IllegalChars + " '?'" }, shortName);

            // a space and a dash are illegal on disc exports only
            Assert.Empty(Util.CheckExportFileName("Tatort-Folge 1a", Util.ExportType.M2TS));
            Assert.Equal(2, Util.CheckExportFileName("Tatort-Folge 1a", Util.ExportType.HDDISK).Count);

            // 101 characters is long enough to produce the "chopped" message.
            string longName = new string('x', 101);
            List<string> tooLong = Util.CheckExportFileName(longName, Util.ExportType.DEVICE);
            Assert.Contains(tooLong, m => m.Contains(GuiLabels.CheckExportFileName_Chopped));
            // Called without an export type, a name like "12 Tatort 3" gets the "too common"
            // message.
            Assert.Contains(Util.CheckExportFileName("12 Tatort 3"), m => m.Contains(GuiLabels.CheckExportFileName_TooCommon));
        }

        [Fact]
        public void FolderSettingIsCorrectOnlyForExistingWritableFolders()
        {
            string dir = TestUtil.NewTempDir();
            // UserSetting is a single shared instance, so the finally block sets both paths back
            // to null for later tests.
            UserSetting setting = UserSetting.GetInstance();
            try
            {
                setting.ExportOutputPath = dir;
                setting.ExportMpgDoubleOutputPath = dir;
                // Both paths point to an existing, writable folder.
                Assert.True(Util.CheckFolderSetting());

                setting.ExportMpgDoubleOutputPath = Path.Combine(dir, "missing");
                Assert.False(Util.CheckFolderSetting());

                // With the double output path set to null, only the main path is tested, and a
                // missing main folder still fails.
                setting.ExportMpgDoubleOutputPath = null;
                setting.ExportOutputPath = Path.Combine(dir, "missing");
                Assert.False(Util.CheckFolderSetting());
            }
            finally
            {
                setting.ExportOutputPath = null;
                setting.ExportMpgDoubleOutputPath = null;
            }
        }
    }

    public class Utf8CheckerTests
    {
        [Fact]
        public void ValidUtf8FilesPassAndBrokenOnesFail()
        {
            string dir = TestUtil.NewTempDir();
            string good = Path.Combine(dir, "good.srt");
            // Written without a BOM, with characters that need two-, three- and four-byte UTF-8
            // sequences.
            File.WriteAllText(good, "Grüße aus Łódź, あいう, Ā, \U0001F600", new UTF8Encoding(false));
            Assert.True(new Utf8Checker().Check(good));

            string bad = Path.Combine(dir, "bad.srt");
            // In this single-byte code page, ü and ß each become one byte above 0x7F with no
            // continuation bytes, which is not valid UTF-8.
            File.WriteAllBytes(bad, Encoding.GetEncoding(28591).GetBytes("Grüße"));
            Assert.False(new Utf8Checker().Check(bad));

            // A missing file throws ArgumentOutOfRangeException rather than returning false.
            Assert.Throws<ArgumentOutOfRangeException>(() => new Utf8Checker().Check(Path.Combine(dir, "missing.srt")));
        }

        [Fact]
        public void OverlongSurrogateAndTruncatedSequencesAreRejected()
        {
            // In order: overlong two-byte NUL, overlong three-byte, encoded surrogate U+D800,
            // overlong four-byte, beyond U+10FFFF, and a three-byte sequence cut off after two
            // bytes.
            Assert.False(Utf8Checker.IsUtf8(new byte[] { 0xC0, 0x80 }, 2));
            Assert.False(Utf8Checker.IsUtf8(new byte[] { 0xE0, 0x9F, 0xBF }, 3));
            Assert.False(Utf8Checker.IsUtf8(new byte[] { 0xED, 0xA0, 0x80 }, 3));
            Assert.False(Utf8Checker.IsUtf8(new byte[] { 0xF0, 0x8F, 0xBF, 0xBF }, 4));
            Assert.False(Utf8Checker.IsUtf8(new byte[] { 0xF4, 0x90, 0x80, 0x80 }, 4));
            Assert.False(Utf8Checker.IsUtf8(new byte[] { 0x41, 0xE3, 0x81 }, 3));
            // U+10FFFF, the highest valid code point, still passes.
            Assert.True(Utf8Checker.IsUtf8(new byte[] { 0xF4, 0x8F, 0xBF, 0xBF }, 4));
        }
    }

    public class FixedSizedQueueTests
    {
        [Fact]
        public void QueueKeepsTheNewestItemsUpToItsLimit()
        {
            // With Limit 3, each Enqueue past the limit drops the oldest item. After 1 to 5, only
            // 3, 4 and 5 remain.
            var q = new FixedSizedQueue<int> { Limit = 3 };
            for (int i = 1; i <= 5; i++)
                q.Enqueue(i);
            Assert.Equal(new[] { 3, 4, 5 }, q.ToArray());
        }
    }
}
