/*
 * Converts text to single bytes and back, using one of two fixed tables of character/byte pairs
 * that InitializeCustomEncoding loads into the static codePageList. Values below 128 pass through
 * unchanged in both directions. Higher values are found by a linear scan of the loaded table, and
 * anything with no entry becomes 0x3f ('?'). Because the table is static and shared,
 * InitializeCustomEncoding has to run before any value of 128 or more is converted, and each call
 * replaces the table for every caller.
 */
using System;
using System.Collections.Generic;

namespace Custom.DemoSF
{
    /// <summary>
    /// One pair in the lookup table: a UTF-16 code unit and the single byte it maps to.
    /// CustomEncoding reads the same pair in both directions, matching on either field.
    /// </summary>
    public class CodePageItem
    {
        /// <summary>
        /// Every code in the two tables is below 0x8000, so the signed short stays positive and
        /// compares correctly against the char or int it is matched with.
        /// </summary>
        private short unicodeValue;
        private byte asciiValue;

        public short UnicodeValue
        {
            get { return unicodeValue; }
            set { unicodeValue = value; }
        }

        public byte AsciiValue
        {
            get { return asciiValue; }
            set { asciiValue = value; }
        }

        /// <summary>
        /// Plain holder with no checks; the tables build each entry through this constructor.
        /// </summary>
        public CodePageItem(short unicodeVal, byte asciiVal)
        {
            unicodeValue = unicodeVal;
            asciiValue = asciiVal;
        }
    }

    /// <summary>
    /// All state is static, so every caller converts with whichever table was loaded last.
    /// </summary>
    public static class CustomEncoding
    {
        /// <summary>
        /// Null until InitializeCustomEncoding runs. Both lookups walk this array in order and stop
        /// at the first match, so entry order decides the result.
        /// </summary>
        static CodePageItem[] codePageList;
        /// <summary>
        /// Kept apart from the loaded table: InitializeCustomEncoding neither reads nor writes this
        /// field.
        /// </summary>
        static EncodingTypeEnum encodingType;

        /// <summary>
        /// Setting this property does not change codePageList; only InitializeCustomEncoding
        /// chooses the table used for conversion.
        /// </summary>
        public static EncodingTypeEnum EncodingType
        {
            get { return encodingType; }
            set { encodingType = value;}
        }

        /// <summary>
        /// Builds a new array for the requested type on each call and stores it in the shared
        /// field. A value that matches neither case leaves the earlier table, or null, in place.
        /// </summary>
        public static void InitializeCustomEncoding(EncodingTypeEnum encoding)
        {
            // There is no default branch, so an unmatched value loads nothing.
            switch (encoding)
            {
                case EncodingTypeEnum.Standard:
                    // When a code or a byte appears in more than one entry, the lookup in that
                    // direction returns only the earliest entry. Reordering the entries can
                    // therefore change the output.
                    codePageList = new CodePageItem[] { 
                        new CodePageItem(0x00a0, 0xff), new CodePageItem(0x015f, 0xad), new CodePageItem(0x00a2, 0xbd), new CodePageItem(0x00a3, 0x9c), 
                        new CodePageItem(0x00a4, 0xcf), new CodePageItem(0x00a5, 0xbe), new CodePageItem(0x0162, 0xdd), new CodePageItem(0x00a7, 0xf5), 
                        new CodePageItem(0x00a8, 0xf9), new CodePageItem(0x015e, 0xb8), new CodePageItem(0x011e, 0xa6), new CodePageItem(0x00ab, 0xae), 
                        new CodePageItem(0x00ac, 0xaa), new CodePageItem(0x00ad, 0xf0), new CodePageItem(0x00ae, 0xa9), new CodePageItem(0x0163, 0xee), 
                        new CodePageItem(0x00b0, 0xf8), new CodePageItem(0x00b1, 0xf1), new CodePageItem(0x00b2, 0xfd), new CodePageItem(0x00b3, 0xfc), 
                        new CodePageItem(0x00b4, 0xef), new CodePageItem(0x00b5, 0xe6), new CodePageItem(0x00b6, 0xf4), new CodePageItem(0x00b7, 0xfa), 
                        new CodePageItem(0x00b8, 0xf7), new CodePageItem(0x00b9, 0xfb), new CodePageItem(0x011f, 0xa7), new CodePageItem(0x00bb, 0xaf), 
                        new CodePageItem(0x00bc, 0xac), new CodePageItem(0x00bd, 0xab), new CodePageItem(0x00be, 0xf3), new CodePageItem(0x00bf, 0xa8), 
                        new CodePageItem(0x00c0, 0xb7), new CodePageItem(0x00c1, 0xb5), new CodePageItem(0x00c2, 0xb6), new CodePageItem(0x0103, 0xc7), 
                        new CodePageItem(0x00c4, 0x8e), new CodePageItem(0x00c5, 0x8f), new CodePageItem(0x00c6, 0x92), new CodePageItem(0x00c7, 0x80), 
                        new CodePageItem(0x00c8, 0xd4), new CodePageItem(0x00c9, 0x90), new CodePageItem(0x00ca, 0xd2), new CodePageItem(0x00cb, 0xd3), 
                        new CodePageItem(0x00cc, 0xde), new CodePageItem(0x00cd, 0xd6), new CodePageItem(0x00ce, 0xd7), new CodePageItem(0x00cf, 0xd8), 
                        new CodePageItem(0x00d0, 0xd1), new CodePageItem(0x00d1, 0xa5), new CodePageItem(0x00d2, 0xe3), new CodePageItem(0x00d3, 0xe0), 
                        new CodePageItem(0x00d4, 0xe2), new CodePageItem(0x00d5, 0xe5), new CodePageItem(0x00d6, 0x99), new CodePageItem(0x015e, 0x9e), 
                        new CodePageItem(0x00d8, 0x9d), new CodePageItem(0x00d9, 0xeb), new CodePageItem(0x00da, 0xe9), new CodePageItem(0x00db, 0xea), 
                        new CodePageItem(0x00dc, 0x9a), new CodePageItem(0x00dd, 0xed), new CodePageItem(0x00de, 0xe8), new CodePageItem(0x00df, 0xe1), 
                        new CodePageItem(0x00e0, 0x85), new CodePageItem(0x00e1, 0xa0), new CodePageItem(0x00e2, 0x83), new CodePageItem(0x0102, 0xc6), 
                        new CodePageItem(0x00e4, 0x84), new CodePageItem(0x00e5, 0x86), new CodePageItem(0x00e6, 0x91), new CodePageItem(0x00e7, 0x87), 
                        new CodePageItem(0x00e8, 0x8a), new CodePageItem(0x00e9, 0x82), new CodePageItem(0x00ea, 0x88), new CodePageItem(0x00eb, 0x89), 
                        new CodePageItem(0x00ec, 0x8d), new CodePageItem(0x00ed, 0xa1), new CodePageItem(0x00ee, 0x8c), new CodePageItem(0x00ef, 0x8b), 
                        new CodePageItem(0x00f0, 0xd0), new CodePageItem(0x00f1, 0xa4), new CodePageItem(0x00f2, 0x95), new CodePageItem(0x00f3, 0xa2), 
                        new CodePageItem(0x00f4, 0x93), new CodePageItem(0x00f5, 0xe4), new CodePageItem(0x00f6, 0x94), new CodePageItem(0x00f7, 0xf6), 
                        new CodePageItem(0x00f8, 0x9b), new CodePageItem(0x00f9, 0x97), new CodePageItem(0x00fa, 0xa3), new CodePageItem(0x00fb, 0x96), 
                        new CodePageItem(0x00fc, 0x81), new CodePageItem(0x00fd, 0xec), new CodePageItem(0x00fe, 0xe7), new CodePageItem(0x00ff, 0x98), 
                        new CodePageItem(0x015f, 0x9f), new CodePageItem(0x2017, 0xf2), new CodePageItem(0x20ac, 0xd5), new CodePageItem(0x2500, 0xc4), 
                        new CodePageItem(0x2502, 0xb3), new CodePageItem(0x250c, 0xda), new CodePageItem(0x2510, 0xbf), new CodePageItem(0x2514, 0xc0), 
                        new CodePageItem(0x2518, 0xd9), new CodePageItem(0x251c, 0xc3), new CodePageItem(0x2524, 0xb4), new CodePageItem(0x252c, 0xc2), 
                        new CodePageItem(0x2534, 0xc1), new CodePageItem(0x253c, 0xc5), new CodePageItem(0x2550, 0xcd), new CodePageItem(0x2551, 0xba), 
                        new CodePageItem(0x2554, 0xc9), new CodePageItem(0x2557, 0xbb), new CodePageItem(0x255a, 0xc8), new CodePageItem(0x255d, 0xbc), 
                        new CodePageItem(0x2560, 0xcc), new CodePageItem(0x2563, 0xb9), new CodePageItem(0x2566, 0xcb), new CodePageItem(0x2569, 0xca), 
                        new CodePageItem(0x256c, 0xce), new CodePageItem(0x2580, 0xdf), new CodePageItem(0x2584, 0xdc), new CodePageItem(0x2588, 0xdb), 
                        new CodePageItem(0x00a1, 0xb0), new CodePageItem(0x00d1, 0xb1), new CodePageItem(0x2593, 0xb2), new CodePageItem(0x25a0, 0xfe)
                        };
                    // Without this break control would reach the next case, which C# does not
                    // allow.
                    break;

                case EncodingTypeEnum.EstEurope:
                    // Built the same way as the Standard table. Switching types replaces the whole
                    // array, so no entries from the earlier table remain.
                    codePageList = new CodePageItem[]{
                        new CodePageItem(0x00a0, 0xff), new CodePageItem(0x015f, 0xad), new CodePageItem(0x00a2, 0xbd), new CodePageItem(0x0165, 0x9c), 
                        new CodePageItem(0x00a4, 0xcf), new CodePageItem(0x00a5, 0xbe), new CodePageItem(0x0162, 0xdd), new CodePageItem(0x00a7, 0xf5), 
                        new CodePageItem(0x00a8, 0xf9), new CodePageItem(0x015e, 0xb8), new CodePageItem(0x017d, 0xa6), new CodePageItem(0x00ab, 0xae), 
                        new CodePageItem(0x20ac, 0xaa), new CodePageItem(0x00ad, 0xf0), new CodePageItem(0x00ae, 0xa9), new CodePageItem(0x0163, 0xee), 
                        new CodePageItem(0x00b0, 0xf8), new CodePageItem(0x00b1, 0xf1), new CodePageItem(0x00b2, 0xfd), new CodePageItem(0x00b3, 0xfc), 
                        new CodePageItem(0x00b4, 0xef), new CodePageItem(0x0160, 0xe6), new CodePageItem(0x00b6, 0xf4), new CodePageItem(0x00b7, 0xfa), 
                        new CodePageItem(0x00b8, 0xf7), new CodePageItem(0x00b9, 0xfb), new CodePageItem(0x017e, 0xa7), new CodePageItem(0x00bb, 0xaf), 
                        new CodePageItem(0x010c, 0xac), new CodePageItem(0x00bd, 0xab), new CodePageItem(0x00be, 0xf3), new CodePageItem(0x00bf, 0xa8), 
                        new CodePageItem(0x00c0, 0xb7), new CodePageItem(0x00c1, 0xb5), new CodePageItem(0x00c2, 0xb6), new CodePageItem(0x0103, 0xc7), 
                        new CodePageItem(0x00c4, 0x8e), new CodePageItem(0x00c5, 0x8f), new CodePageItem(0x013a, 0x92), new CodePageItem(0x00c7, 0x80), 
                        new CodePageItem(0x010f, 0xd4), new CodePageItem(0x00c9, 0x90), new CodePageItem(0x010e, 0xd2), new CodePageItem(0x00cb, 0xd3), 
                        new CodePageItem(0x00cc, 0xde), new CodePageItem(0x00cd, 0xd6), new CodePageItem(0x00ce, 0xd7), new CodePageItem(0x00cf, 0xd8), 
                        new CodePageItem(0x00d0, 0xd1), new CodePageItem(0x00d1, 0xb1), new CodePageItem(0x00d2, 0xe3), new CodePageItem(0x00d3, 0xe0), 
                        new CodePageItem(0x00d4, 0xe2), new CodePageItem(0x0148, 0xe5), new CodePageItem(0x00d6, 0x99), new CodePageItem(0x015e, 0x9e), 
                        new CodePageItem(0x00d8, 0x9d), new CodePageItem(0x00d9, 0xeb), new CodePageItem(0x00da, 0xe9), new CodePageItem(0x0155, 0xea), 
                        new CodePageItem(0x00dc, 0x9a), new CodePageItem(0x00dd, 0xed), new CodePageItem(0x0154, 0xe8), new CodePageItem(0x00df, 0xe1), 
                        new CodePageItem(0x00e0, 0x85), new CodePageItem(0x00e1, 0xa0), new CodePageItem(0x00e2, 0x83), new CodePageItem(0x0102, 0xc6), 
                        new CodePageItem(0x00e4, 0x84), new CodePageItem(0x00e5, 0x86), new CodePageItem(0x0139, 0x91), new CodePageItem(0x00e7, 0x87), 
                        new CodePageItem(0x00e8, 0x8a), new CodePageItem(0x00e9, 0x82), new CodePageItem(0x00ea, 0x88), new CodePageItem(0x00eb, 0x89), 
                        new CodePageItem(0x00ec, 0x8d), new CodePageItem(0x00ed, 0xa1), new CodePageItem(0x00ee, 0x8c), new CodePageItem(0x00ef, 0x8b), 
                        new CodePageItem(0x00f0, 0xd0), new CodePageItem(0x00f1, 0xa4), new CodePageItem(0x013d, 0x95), new CodePageItem(0x00f3, 0xa2), 
                        new CodePageItem(0x00f4, 0x93), new CodePageItem(0x00f5, 0xe4), new CodePageItem(0x00f6, 0x94), new CodePageItem(0x00f7, 0xf6), 
                        new CodePageItem(0x0164, 0x9b), new CodePageItem(0x00f9, 0x97), new CodePageItem(0x00fa, 0xa3), new CodePageItem(0x013e, 0x96), 
                        new CodePageItem(0x00fc, 0x81), new CodePageItem(0x00fd, 0xec), new CodePageItem(0x0161, 0xe7), new CodePageItem(0x00ff, 0x98), 
                        new CodePageItem(0x010d, 0x9f), new CodePageItem(0x2017, 0xf2), new CodePageItem(0x0147, 0xd5), new CodePageItem(0x2500, 0xc4), 
                        new CodePageItem(0x2502, 0xb3), new CodePageItem(0x250c, 0xda), new CodePageItem(0x2510, 0xbf), new CodePageItem(0x2514, 0xc0), 
                        new CodePageItem(0x2518, 0xd9), new CodePageItem(0x251c, 0xc3), new CodePageItem(0x2524, 0xb4), new CodePageItem(0x252c, 0xc2), 
                        new CodePageItem(0x2534, 0xc1), new CodePageItem(0x253c, 0xc5), new CodePageItem(0x2550, 0xcd), new CodePageItem(0x2551, 0xba), 
                        new CodePageItem(0x2554, 0xc9), new CodePageItem(0x2557, 0xbb), new CodePageItem(0x255a, 0xc8), new CodePageItem(0x255d, 0xbc), 
                        new CodePageItem(0x2560, 0xcc), new CodePageItem(0x2563, 0xb9), new CodePageItem(0x2566, 0xcb), new CodePageItem(0x2569, 0xca), 
                        new CodePageItem(0x256c, 0xce), new CodePageItem(0x2580, 0xdf), new CodePageItem(0x2584, 0xdc), new CodePageItem(0x2588, 0xdb), 
                        new CodePageItem(0x00a1, 0xb0), new CodePageItem(0x00d1, 0xb1), new CodePageItem(0x2593, 0xb2), new CodePageItem(0x25a0, 0xfe)
                        };
                    break;
            }
        }

        /// <summary>
        /// Each UTF-16 code unit gives exactly one byte, so the result length equals text.Length. A
        /// surrogate pair gives two bytes, and each is looked up on its own. For example, "Hi"
        /// becomes { 0x48, 0x69 }. A character of 128 or more with no table entry becomes 0x3f.
        /// </summary>
        public static byte[] GetBytesFromString(string text)
        {
            // Bytes are collected here and copied into a new array at the end, so the caller gets
            // its own array.
            List<byte> byteList = new List<byte>();

            // Null or empty text skips the loop and returns an empty array, not null.
            if (!String.IsNullOrEmpty(text))
            {
                // Loop thru our string and get the code page byte for each character
                char[] characters = text.ToCharArray();

                // Characters are converted one at a time in order. No table is needed unless a
                // character is 128 or more.
                foreach (char character in characters)
                    byteList.Add(GetAsciiValue(character));
            }

            // Return the collected byte list
            return byteList.ToArray();
        }

        /// <summary>
        /// Single-character form of the same mapping that GetBytesFromString applies to each
        /// character.
        /// </summary>
        public static byte GetByteFromChar(char charVal)
        {
            return GetAsciiValue(charVal);
        }

        /// <summary>
        /// The parameter is an int, but Convert.ToByte throws OverflowException for anything
        /// outside 0–255, so only byte-sized values get through. The result is the UTF-16 code as a
        /// short; for example, 0x41 returns 0x41.
        /// </summary>
        public static short GetIntFromByte(int asciiVal)
        {
            return GetUnicodeValue(Convert.ToByte(asciiVal));
        }

        /// <summary>
        /// Takes an int so a char converts to it implicitly. A char is never negative, so this
        /// branch covers 0–127 only. For example, 'A' (65) returns 65 without reading codePageList.
        /// </summary>
        private static byte GetAsciiValue(int unicodeVal)
        {
            // Check for valid ascii range
            if (unicodeVal < 128)
                return Convert.ToByte(unicodeVal);

            // Here we find the ascii value in the code page list
            foreach (CodePageItem cpItem in codePageList)
            {
                // The short is widened to int before the comparison. A char of 0x8000 or above
                // matches no entry and falls through to 0x3f.
                if (cpItem.UnicodeValue == unicodeVal)
                    return cpItem.AsciiValue;
            }

            // Invalid unicode value passed to function, return "?" value in ascii
            return 0x3f;
        }

        /// <summary>
        /// Reverse of GetAsciiValue: bytes 0–127 come back as the same number. Higher bytes need a
        /// loaded table, because the loop reads codePageList.
        /// </summary>
        private static short GetUnicodeValue(byte asciiVal)
        {
            // Check for valid ascii range
            if (asciiVal < 128)
                return asciiVal;

            // Here we find the ascii value in the code page list
            foreach (CodePageItem cpItem in codePageList)
            {
                // Matches on the byte side of each pair. If several entries share a byte, the
                // earliest one's code is returned, so decoding then encoding may not restore the
                // original character.
                if (cpItem.AsciiValue == asciiVal)
                    return cpItem.UnicodeValue;
            }

            // Invalid ascii value passed to function, return "?" value
            return 0x3f;
        }
    }
}
