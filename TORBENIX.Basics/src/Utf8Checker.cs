/*
 * Tells whether a file, stream or byte range is well-formed UTF-8. Check opens the file and passes
 * the stream to IsUtf8(Stream), which reads all of it into a buffer. IsUtf8(byte[], int) then
 * walks that buffer, and at each position IsValid checks one encoded character and reports its
 * byte length so the walk can jump to the next. The first invalid sequence ends the walk with
 * false, and empty input yields true. Open and read errors surface as ArgumentOutOfRangeException.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Interop;

namespace TORBENIX.Basics {
    internal class Utf8Checker {
        public bool Check(String fileName) {
            Stream stream = null;
            bool result;

            try {
                stream = File.OpenRead(fileName);
                result = IsUtf8(stream);
            } catch (Exception ex) {
                // Also catches the ArgumentOutOfRangeException from IsUtf8(Stream) and rethrows it
                // as a new one with the file name and the inner message.
                throw new ArgumentOutOfRangeException("Error reading file " + fileName + ": " + ex.Message);
            } finally {
                if (stream != null)
                    stream.Close();
            }

            return result;
        }

        public bool IsUtf8(Stream stream) {
            bool result;

            try {
                // Sized from Length, so the whole content is held in memory at once; a stream
                // without a usable Length ends in the catch below.
                var buffer = new Byte[stream.Length];
                stream.Read(buffer, 0, buffer.Length);
                result = IsUtf8(buffer, buffer.Length);
            } catch (Exception) {
                throw new ArgumentOutOfRangeException();
            }

            return result;
        }

        public static bool IsUtf8(Byte[] buffer, Int32 length) {
            Int32 position = 0;
            Int32 bytes = 0;
            var result = true;

            while (position < length) {
                if (!IsValid(buffer, position, length, ref bytes)) {
                    result = false;
                    break;
                }

                // Advancing by the accepted length keeps position on lead bytes only.
                position += bytes;
            }

            return result;
        }

        /// <summary>
        /// bytes is written only on success; on failure it keeps its previous value and the caller
        /// stops.
        /// </summary>
        public static bool IsValid(Byte[] buffer, Int32 position, Int32 length, ref Int32 bytes) {
            var result = true;

            // A lead byte below 0x80, zero included, is a single ASCII byte.
            if (buffer[position] == 0x00) {
                bytes = 1;
            } else if ((buffer[position] & 0x7F) == buffer[position]) {
                bytes = 1;
            } else
            // ReSharper disable BitwiseOperatorOnEnumWihtoutFlags
            if ((buffer[position] & (Byte)0xE0) == 0xC0) {
                // ReSharper restore BitwiseOperatorOnEnumWihtoutFlags
                if (position >= length - 1) {
                    // A 110xxxxx lead byte needs one more byte before length.
                    result = false;
                } else if ((buffer[position + 1] & (Byte)0xC0) != 0x80) {
                    result = false;
                } else {
                    // ReSharper disable RedundantCast
                    UInt32 num = ((UInt32)(buffer[position] & (Byte)0x1F) << 6) | (UInt32)(buffer[position + 1] & (Byte)0x3F);

                    // Values under 0x80 are overlong: C0 80 decodes to 0 and is rejected.
                    if (num < 0x80) {
                        result = false;
                    } else {
                        bytes = 2;
                    }
                    // ReSharper restore RedundantCast
                }
            } else
            // ReSharper disable BitwiseOperatorOnEnumWihtoutFlags
            if ((buffer[position] & (Byte)0xF0) == 0xE0) {
                // ReSharper restore BitwiseOperatorOnEnumWihtoutFlags
                if (position >= length - 2) {
                    // A 1110xxxx lead byte needs two more bytes before length.
                    result = false;
                } else if ((buffer[position + 1] & (Byte)0xC0) != 0x80 || (buffer[position + 2] & (Byte)0xC0) != 0x80) {
                    result = false;
                } else {
                    // ReSharper disable RedundantCast
                    UInt32 num = ((UInt32)(buffer[position] & (Byte)0xF) << 12) | ((UInt32)(buffer[position + 1] & (Byte)0x3F) << 6) | (UInt32)(buffer[position + 2] & (Byte)0x3F);

                    // Rejects overlong forms below 0x800 and UTF-16 surrogates, since masking with
                    // 0xFFFFF800 maps 0xD800 to 0xDFFF onto 0xD800. So ED A0 80 (0xD800) fails,
                    // while E2 82 AC (0x20AC) passes as 3 bytes.
                    if (num < 0x800 || ((Int32)(num & 0xFFFFF800) == 0xD800)) {
                        result = false;
                    } else {
                        bytes = 3;
                    }
                    // ReSharper restore RedundantCast
                }
            } else
            // ReSharper disable BitwiseOperatorOnEnumWihtoutFlags
            if ((buffer[position] & (Byte)0xF8) == 0xF0) {
                // ReSharper restore BitwiseOperatorOnEnumWihtoutFlags
                if (position >= length - 3) {
                    // A 11110xxx lead byte needs three more bytes before length.
                    result = false;
                } else if ((buffer[position + 1] & (Byte)0xC0) != 0x80 || (buffer[position + 2] & (Byte)0xC0) != 0x80 || (buffer[position + 3] & (Byte)0xC0) != 0x80) {
                    result = false;
                } else {
                    // ReSharper disable RedundantCast
                    UInt32 num = ((UInt32)(buffer[position] & (Byte)0x7) << 18) | ((UInt32)(buffer[position + 1] & (Byte)0x3F) << 12) | ((UInt32)(buffer[position + 2] & (Byte)0x3F) << 6) | (UInt32)(buffer[position + 3] & (Byte)0x3F);

                    // Rejects overlong four-byte forms below 0x10000 and values beyond 0x10FFFF.
                    if (num < 0x10000 || num > 0x10FFFF) {
                        result = false;
                    } else {
                        bytes = 4;
                    }
                    // ReSharper restore RedundantCast
                }
            } else {
                // A continuation byte 10xxxxxx in lead position, or any byte from F8 to FF,
                // matches no pattern and fails.
                result = false;
            }

            return result;
        }
    }
}
