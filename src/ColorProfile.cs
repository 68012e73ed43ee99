/*
 * Finds color profile paths and reads profile tag data through the Windows color management
 * functions in mscms.dll. The path getters and the element getter use the same two-call pattern: a
 * first call with a null buffer reports the size needed, and a second call fills a buffer of that
 * size. GetProfileDescription reads a description element, decodes its big-endian header words,
 * and returns either its ASCII text or a UTF-16 record chosen to match the current culture.
 */
using System;

using System.Runtime.InteropServices;

using System.Text;

using System.Threading;

namespace App.Interop
{
    internal class ColorProfile
    {
        [DllImport("mscms.dll", CharSet = CharSet.Unicode)]
        private static extern bool GetColorDirectory(string machineName, StringBuilder buffer, ref uint size);

        [DllImport("mscms.dll")]
        private static extern bool GetColorProfileElement(IntPtr profile, Tag tag, int offset, ref uint size, byte[] buffer, ref bool reference);

        [DllImport("mscms.dll", CharSet = CharSet.Unicode)]
        private static extern bool GetStandardColorSpaceProfile(string machineName, uint profileId, StringBuilder profileName, out uint size);

        public static string GetSrgbProfilePath()
        {
            return GetStandardProfilePath(1934772034u);
        }

        public static string GetSystemProfilePath()
        {
            return GetStandardProfilePath(1466527264u);
        }

        public static string GetColorDirectoryPath()
        {
            uint size = 0u;
            GetColorDirectory(null, null, ref size);
            // The size comes back in bytes, so halving it gives the capacity in UTF-16 characters.
            StringBuilder buffer = new StringBuilder((int)size / 2);
            GetColorDirectory(null, buffer, ref size);
            return buffer.ToString();
        }

        private static string GetStandardProfilePath(uint profileId)
        {
            uint size = 0u;
            GetStandardColorSpaceProfile(null, profileId, null, out size);
            StringBuilder buffer = new StringBuilder((int)size / 2);
            GetStandardColorSpaceProfile(null, profileId, buffer, out size);
            string path = buffer.ToString();
            // A bare file name is resolved against the system color directory, so callers get a
            // path under that directory.
            if (!System.IO.Path.IsPathRooted(path))
            {
                return System.IO.Path.Combine(GetColorDirectoryPath(), path);
            }
            return path;
        }

        public static byte[] GetProfileElement(IntPtr profile, Tag tag)
        {
            uint size = 0u;
            bool reference = false;
            // This is only a size query, so its return value is not checked; only the size it
            // fills in is used.
            GetColorProfileElement(profile, tag, 0, ref size, null, ref reference);
            byte[] buffer = new byte[(int)size];
            if (GetColorProfileElement(profile, tag, 0, ref size, buffer, ref reference))
            {
                return buffer;
            }
            // A null result means the element could not be read, and GetProfileDescription treats
            // that as a missing element.
            return null;
        }

        public static string GetProfileDescription(IntPtr profile)
        {
            byte[] text = null;
            byte[] code = new byte[2];
            byte[] word = new byte[4];
            byte[] element;
            // Prefers the multi-localized description and falls back to the plain description,
            // returning null when neither can be read.
            if ((element = GetProfileElement(profile, Tag.MultiLocalizedDescription)) == null)
            {
                if ((element = GetProfileElement(profile, Tag.ProfileDescription)) == null)
                {
                    return null;
                }
            }
            // The first four bytes are the element's type signature, stored big-endian. They are
            // reversed on little-endian hosts before the comparison.
            Array.Copy(element, 0, word, 0, 4);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(word);
            }
            if (BitConverter.ToUInt32(word, 0) == (uint)Tag.ProfileDescription)
            {
                // For the plain description type, bytes 8 to 11 hold the ASCII length and the text
                // starts at byte 12.
                Array.Copy(element, 8, word, 0, 4);
                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(word);
                }
                uint length = BitConverter.ToUInt32(word, 0);
                text = new byte[(int)length];
                Array.Copy(element, 12, text, 0, length);
                return Encoding.ASCII.GetString(text);
            }
            if (BitConverter.ToUInt32(word, 0) == 1835824483u)
            {
                // A culture name such as en-US splits into the language "en" and the country "US",
                // which are matched against each record.
                string[] culture = Thread.CurrentThread.CurrentCulture.Name.Split('-');
                Array.Copy(element, 8, word, 0, 4);
                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(word);
                }
                int record;
                // Bytes 8 to 11 give the record count. Each 12-byte record, starting at byte 16,
                // holds a 2-byte language, a 2-byte country, a 4-byte length and a 4-byte offset
                // measured from the start of the element.
                int recordCount = BitConverter.ToInt32(word, 0);
                // Each pass loosens the match: pass 0 needs both language and country, pass 1
                // needs the language only, and pass 2 takes the first record. For example, culture
                // fr-CA with records en-US and fr-FR returns fr-FR on pass 1.
                for (int pass = 0; pass < 3; pass++)
                {
                    for (record = 0; record < recordCount; record++)
                    {
                        Array.Copy(element, 16 + 12 * record, code, 0, 2);
                        string language = Encoding.ASCII.GetString(code);
                        Array.Copy(element, 16 + 12 * record + 2, code, 0, 2);
                        string country = Encoding.ASCII.GetString(code);
                        if (pass == 2 || language.CompareTo(culture[0]) == 0 && (pass > 0 || country.CompareTo(culture[1]) == 0))
                        {
                            Array.Copy(element, 16 + 12 * record + 4, word, 0, 4);
                            if (BitConverter.IsLittleEndian)
                            {
                                Array.Reverse(word);
                            }
                            uint length = BitConverter.ToUInt32(word, 0);
                            Array.Copy(element, 16 + 12 * record + 8, word, 0, 4);
                            if (BitConverter.IsLittleEndian)
                            {
                                Array.Reverse(word);
                            }
                            uint offset = BitConverter.ToUInt32(word, 0);
                            text = new byte[(int)length];
                            Array.Copy(element, offset, text, 0, length);
                            // Localized strings are UTF-16 big-endian, decoded straight from the
                            // offset and length just read.
                            return Encoding.BigEndianUnicode.GetString(text);
                        }
                    }
                }
            }
            // Reached when the type signature matches neither description type, or when the record
            // count is zero or less.
            return null;
        }
    }
}
