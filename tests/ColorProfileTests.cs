/*
 * Tests the ColorProfile helpers against minimal profiles built in memory. Profile lays out a tag
 * table and its data, Desc and Mluc build the two description formats, and Read hands each reader
 * a pinned address. InCulture switches the thread culture so the localized lookup can be checked
 * for each language.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Xunit;

namespace App.Interop.Tests
{
    public class ColorProfileTests
    {
        [Fact]
        public void StandardProfilesStandInTheColourDirectory()
        {
            string directory = ColorProfile.GetColorDirectoryPath();
            Assert.True(Path.IsPathRooted(directory));
            // The sRGB and system profile paths are both expected to name the same file in the
            // colour directory.
            Assert.Equal(Path.Combine(directory, "sRGB Color Space Profile.icm"), ColorProfile.GetSrgbProfilePath());
            Assert.Equal(Path.Combine(directory, "sRGB Color Space Profile.icm"), ColorProfile.GetSystemProfilePath());
        }

        [Fact]
        public void ElementIsTheTagsBytesAndNullWhenAbsent()
        {
            byte[] desc = Desc("Display");
            byte[] profile = Profile(Tuple.Create(Tag.BlueColorant, new byte[] { 1, 2, 3, 4 }), Tuple.Create(Tag.ProfileDescription, desc));
            Assert.Equal(desc, Read(profile, handle => ColorProfile.GetProfileElement(handle, Tag.ProfileDescription)));
            Assert.Null(Read(profile, handle => ColorProfile.GetProfileElement(handle, Tag.Copyright)));
        }

        [Fact]
        public void DescriptionComesFromDescOrFromMlucUnderDscm()
        {
            byte[] desc = Desc("Plain display");
            Assert.Equal("Plain display", Describe(Profile(Tuple.Create(Tag.ProfileDescription, desc))));
            byte[] both = Profile(Tuple.Create(Tag.ProfileDescription, desc), Tuple.Create(Tag.MultiLocalizedDescription, Mluc("enUS", "Localized display")));
            // With both tags present, the localized element is expected to take precedence over
            // the plain description.
            Assert.Equal("Localized display", InCulture("en-US", () => Describe(both)));
            Assert.Null(Describe(Profile(Tuple.Create(Tag.BlueColorant, new byte[] { 1, 2, 3, 4 }))));
        }

        [Theory]
        [InlineData("en-US", "Color display")]
        [InlineData("en-AU", "Colour display")]
        [InlineData("fr-FR", "Farbanzeige")]
        public void MlucRecordIsChosenByTheCurrentCulture(string culture, string expected)
        {
            byte[] profile = Profile(Tuple.Create(Tag.MultiLocalizedDescription, Mluc("deDE", "Farbanzeige", "enGB", "Colour display", "enUS", "Color display")));
            // en-AU is expected to fall back to the enGB record, and fr-FR, which matches no
            // record, to the first one, German.
            Assert.Equal(expected, InCulture(culture, () => Describe(profile)));
        }

        private static string Describe(byte[] profile)
        {
            return Read(profile, ColorProfile.GetProfileDescription);
        }

        /// <summary>
        /// Pins the array so its address stays fixed while the reader dereferences it, and frees
        /// the pin even if the reader throws.
        /// </summary>
        private static T Read<T>(byte[] profile, Func<IntPtr, T> read)
        {
            GCHandle pin = GCHandle.Alloc(profile, GCHandleType.Pinned);
            try
            {
                return read(pin.AddrOfPinnedObject());
            }
            finally
            {
                pin.Free();
            }
        }

        /// <summary>
        /// Restores the previous culture in finally so that later tests on this thread are
        /// unaffected.
        /// </summary>
        private static T InCulture<T>(string name, Func<T> read)
        {
            CultureInfo previous = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
            try
            {
                return read();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = previous;
            }
        }

        /// <summary>
        /// Profiles store integers with the most significant byte first, so 156 gives 0, 0, 0, 156.
        /// </summary>
        private static byte[] BigEndian(uint value)
        {
            return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        /// <summary>
        /// Lays out a zeroed 128-byte header, a 4-byte tag count and a 12-byte entry for each tag
        /// (signature, offset, size), then appends the data in order. With two tags the data starts
        /// at 132 + 24 = 156.
        /// </summary>
        private static byte[] Profile(params Tuple<Tag, byte[]>[] tags)
        {
            int offset = 132 + 12 * tags.Length;
            var table = new byte[128].Concat(BigEndian((uint)tags.Length));
            foreach (var tag in tags)
            {
                table = table.Concat(BigEndian((uint)tag.Item1)).Concat(BigEndian((uint)offset)).Concat(BigEndian((uint)tag.Item2.Length));
                offset += tag.Item2.Length;
            }
            return table.Concat(tags.SelectMany(tag => tag.Item2)).ToArray();
        }

        /// <summary>
        /// Builds a description element from the type signature, four zero bytes, the character
        /// count and the ASCII text with no terminator, so "Display" gives 19 bytes.
        /// </summary>
        private static byte[] Desc(string text)
        {
            return BigEndian(0x64657363u).Concat(new byte[4]).Concat(BigEndian((uint)text.Length)).Concat(Encoding.ASCII.GetBytes(text)).ToArray();
        }

        /// <summary>
        /// Arguments alternate a four-character code with its text. A header of signature, four
        /// zero bytes, record count and record size 12 is followed by records holding each code,
        /// its byte length and its offset from the element start. The texts follow as UTF-16
        /// big-endian, so with three records the first starts at 16 + 36 = 52.
        /// </summary>
        private static byte[] Mluc(params string[] codesAndTexts)
        {
            int records = codesAndTexts.Length / 2;
            var head = BigEndian(0x6D6C7563u).Concat(new byte[4]).Concat(BigEndian((uint)records)).Concat(BigEndian(12u));
            var texts = Enumerable.Empty<byte>();
            int offset = 16 + 12 * records;
            for (int record = 0; record < records; record++)
            {
                byte[] text = Encoding.BigEndianUnicode.GetBytes(codesAndTexts[2 * record + 1]);
                head = head.Concat(Encoding.ASCII.GetBytes(codesAndTexts[2 * record])).Concat(BigEndian((uint)text.Length)).Concat(BigEndian((uint)offset));
                texts = texts.Concat(text);
                offset += text.Length;
            }
            return head.Concat(texts).ToArray();
        }
    }
}
