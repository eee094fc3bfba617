/*
 * Checks the static code-page tables of CustomEncoding: after InitializeCustomEncoding picks a
 * table, characters map to that table's bytes in both directions, and a character outside the
 * table becomes '?'.
 */
using Xunit;

namespace Custom.DemoSF.Tests
{
    public class CodePageTests
    {
        [Fact]
        public void EachCodePageMapsItsOwnBytesAndUnknownCharactersToQuestionMark()
        {
            CustomEncoding.InitializeCustomEncoding(EncodingTypeEnum.Standard);
            Assert.Equal(0xd5, CustomEncoding.GetByteFromChar('\u20ac'));
            Assert.Equal(0x20ac, CustomEncoding.GetIntFromByte(0xd5));
            Assert.Equal((byte)'?', CustomEncoding.GetByteFromChar('\u03a9'));
            Assert.Equal(new byte[] { (byte)'A', 0xd5 }, CustomEncoding.GetBytesFromString("A\u20ac"));
            Assert.Equal(new byte[] { (byte)'A', (byte)'?' }, CustomEncoding.GetBytesFromString("A\uffe5"));
            Assert.Equal((byte)'?', CustomEncoding.GetByteFromChar('\uffe5'));

            // Switching tables re-maps the same character, here the euro sign from 0xd5 to 0xaa,
            // so the active table is static state set by the last call.
            CustomEncoding.InitializeCustomEncoding(EncodingTypeEnum.EstEurope);
            Assert.Equal(0xaa, CustomEncoding.GetByteFromChar('\u20ac'));
            Assert.Equal(0x20ac, CustomEncoding.GetIntFromByte(0xaa));
            Assert.Equal((byte)'?', CustomEncoding.GetByteFromChar('\u03a9'));
        }
    }
}
