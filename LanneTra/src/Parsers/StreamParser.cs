/*
 * Decodes a packed buffer of typed values into a list of FakeStream objects. ParseStreamBuffer
 * walks the buffer one record at a time. Each record holds a 32-bit format id, a 32-bit length and
 * that many value bytes, followed by name/value attribute strings that end at an empty name.
 * BuildValue turns the value bytes into a boxed .NET value according to the format id, and
 * ConvertToData assembles integers from little-endian bytes. A record whose format is not handled
 * is logged and still added, with a null value.
 */
using System;
using System.IO;
using System.Text;
using LanneTra.NativeWrappers;
using System.ComponentModel;
using LanneTra.Model;
using LanneTra.Helpers;
using System.Diagnostics;

using UtilsLib.Generic;

namespace LanneTra.Parsers {
    public class StreamParser {
        public static DisposableList<IStreamValue> ParseStreamBuffer(byte[] buffer) {
            // Returned to the caller with every parsed record in buffer order.
            DisposableList<IStreamValue> streams = new DisposableList<IStreamValue>();
            using (MemoryStream memoryStream = new MemoryStream(buffer)) {
                using (BinaryReader binaryStream = new BinaryReader(memoryStream)) {
                    // The loop runs until PeekChar reports no more input; each pass consumes
                    // exactly one record.
                    while (binaryStream.PeekChar() != -1) {
                        FakeStream fakeStream = new FakeStream();
                        fakeStream.formatId = (LanneTra.NativeWrappers.StreamFormatType)binaryStream.ReadInt32();
                        // The length counts value bytes only; for a length of 4 the next four
                        // bytes are the value, and the attribute strings start right after them.
                        int length = binaryStream.ReadInt32();
                        Byte[] valueBuffer = binaryStream.ReadBytes(length);
                        // A failed build only writes a trace warning; fakeStream.value is left
                        // null and parsing continues with the attributes.
                        if (!BuildValue(new ByteArrayReader(valueBuffer), fakeStream.formatId, out fakeStream.value)) {
                            Trace.WriteLine(string.Format("Failed to read FakeStream value formatId = \"{0}\"", fakeStream.formatId), LanneTra.Model.Model.MainModel.ResourceManager.GetHeader("CommonLog.Category.Warning"));
                        }
                        // Attributes are read as name and value pairs until a name decodes to an
                        // empty string, which also happens for any name length of 0, 1 or 2.
                        while (true) {
                            string attrName = ReadWString(binaryStream);
                            if (attrName == "") {
                                break;
                            }
                            string attrValue = ReadWString(binaryStream);
                            fakeStream.AddAttribute(attrName, attrValue);
                        }
                        streams.Add(fakeStream);
                    }
                }
            }
            return streams;
        }
        /// <summary>
        /// Reads a 32-bit byte count followed by that many bytes of UTF-16LE text whose last two
        /// bytes are a terminating null. For a length of 10 it reads ten bytes and decodes the
        /// first eight as four characters. A length of 2 or less gives an empty string, although 1
        /// or 2 bytes are still consumed.
        /// </summary>
        public static string ReadWString(BinaryReader reader) {
            int length = reader.ReadInt32();
            if (length > 0) {
                byte[] temp = reader.ReadBytes(length);
                if (length > 2)
                    return Encoding.Unicode.GetString(temp, 0, length - 2);
            }
            return "";
        }
        /// <summary>
        /// Returns false only for format ids it does not handle, and sets value to null in that
        /// case. A fixed-size number whose byte count does not match its type throws
        /// P2CNativeException instead. The text formats store whatever reader.ReadToEnd returns,
        /// binary data becomes a MemoryStream over the bytes read, and dates are 8-byte Windows
        /// file times read as UTC.
        /// </summary>
        public static bool BuildValue(IBufferReader reader, StreamFormatType formatId, out object value) {
            switch (formatId) {
                case StreamFormatType.enNativeBool: {
                    byte[] buffer = reader.ReadBuffer(128, 1);
                    // The buffer must hold exactly one byte; any nonzero byte gives true.
                    if (buffer.Length != 1)
                        throw new P2CNativeException(string.Format("Stream has wrong length"));
                    value = ConvertToData(buffer, 1) > 0;
                }
                break;
                case StreamFormatType.enNativeInt8: {
                    byte[] buffer = reader.ReadBuffer(128, 1);
                    if (buffer.Length != 1)
                        throw new P2CNativeException(string.Format("Stream has wrong length"));
                    // The byte is reinterpreted as signed, so 0xFF becomes -1.
                    value = (sbyte)ConvertToData(buffer, 1);
                }
                break;
                case StreamFormatType.enNativeInt16: {
                    byte[] buffer = reader.ReadBuffer(128, 1);
                    if (buffer.Length != 2)
                        throw new P2CNativeException(string.Format("Stream has wrong length"));
                    // The two bytes are combined low byte first and then truncated to Int16; bytes
                    // 0xFE, 0xFF give 0xFFFE, which becomes -2.
                    value = (Int16)ConvertToData(buffer, 2);
                }
                break;
                case StreamFormatType.enNativeInt32: {
                    byte[] buffer = reader.ReadBuffer(128, 1);
                    if (buffer.Length != 4)
                        throw new P2CNativeException(string.Format("Stream has wrong length"));
                    value = (Int32)ConvertToData(buffer, 4);
                }
                break;
                case StreamFormatType.enNativeInt64: {
                    Byte[] buffer = reader.ReadBuffer(128, 1);
                    if (buffer.Length != 8)
                        throw new P2CNativeException(string.Format("Stream has wrong length"));
                    // Eight bytes fill the whole Int64, so the top byte sets the sign directly.
                    value = ConvertToData(buffer, 8);
                }
                break;
                case StreamFormatType.enNativeUInt8: {
                    byte[] buffer = reader.ReadBuffer(128, 1);
                    if (buffer.Length != 1)
                        throw new P2CNativeException(string.Format("Stream has wrong length"));
                    value = (byte)ConvertToData(buffer, 1);
                }
                break;
                case StreamFormatType.enNativeUInt16: {
                    byte[] buffer = reader.ReadBuffer(128, 1);
                    if (buffer.Length != 2)
                        throw new P2CNativeException(string.Format("Stream has wrong length"));
                    value = (UInt16)ConvertToData(buffer, 2);
                }
                break;
                case StreamFormatType.enNativeUInt32: {
                    byte[] buffer = reader.ReadBuffer(128, 1);
                    if (buffer.Length != 4)
                        throw new P2CNativeException(string.Format("Stream has wrong length"));
                    value = (UInt32)ConvertToData(buffer, 4);
                }
                break;
                case StreamFormatType.enNativeUInt64: {
                    byte[] buffer = reader.ReadBuffer(128, 1);
                    if (buffer.Length != 8)
                        throw new P2CNativeException(string.Format("Stream has wrong length"));
                    // The cast keeps the bits, so a value read as negative in Int64 comes back as
                    // the matching UInt64 above Int64.MaxValue.
                    value = (UInt64)ConvertToData(buffer, 8);
                }
                break;
                case StreamFormatType.enNativeUTF16: {
                    value = reader.ReadToEnd();
                }
                break;
                case StreamFormatType.enNativeIcuString: {
                    value = reader.ReadToEnd();
                }
                break;
                case StreamFormatType.enNativeDate: {
                    byte[] buffer = reader.ReadBuffer(128, 1);
                    if (buffer.Length != 8)
                        throw new P2CNativeException(string.Format("Stream has wrong length"));

                    Int64 dateVal = ConvertToData(buffer, 8);

                    try {

                        // FromFileTimeUtc throws for negative or out-of-range values. The value
                        // then falls back to a DateTimeCaster built from two DateTime.MinValue
                        // arguments and a warning is traced, so a bad date does not stop parsing.
                        DateTime date = DateTime.FromFileTimeUtc(dateVal);
                        value = new DateTimeCaster(date);
                    } catch (Exception e) {
                        value = new DateTimeCaster(DateTime.MinValue, DateTime.MinValue);
                        Trace.WriteLine(new Exception(string.Format("Date value not valid {0}", dateVal), e), LanneTra.Model.Model.MainModel.ResourceManager.GetHeader("CommonLog.Category.Warning"));
                    }
                }
                break;
                case StreamFormatType.enNativeBinary: {
                    byte[] buffer = reader.ReadBuffer(1024, 1);
                    value = new MemoryStream(buffer);
                    break;
                }
                default: {
                    value = null;
                    return false;
                }

            }
            return true;
        }

        /// <summary>
        /// Builds a little-endian integer from the first count bytes: byte i is shifted left by 8*i
        /// bits and OR-ed in. For bytes 0x34, 0x12 and a count of 2 the result is 0x1234. The
        /// buffer must hold at least count bytes.
        /// </summary>
        private static Int64 ConvertToData(byte[] buffer, int count) {
            Int64 retVal = 0;
            int shift = 0;
            for (int i = 0; i < count; i++) {
                Int64 val = 0;
                Int64 b = (Int64)buffer[i];
                if (shift > 0) {
                    val = b << shift;
                } else {
                    val = b;
                }
                retVal |= val;
                shift += 8;
            }
            return retVal;
        }

    }
}
