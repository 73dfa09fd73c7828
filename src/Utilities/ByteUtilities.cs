/*
 * Static helpers that scan, compare, edit and convert byte buffers in which each byte stands for
 * one character. The Eat methods move a caller's index past runs of wanted bytes and return how
 * many they passed, so a parser can step through a buffer in place. MatchBytes tests for a byte
 * sequence at a position, and the conversions map each byte to the char with the same code and
 * back. The only constructor is private, so the class is used through its static methods.
 */
using System;
using System.Text;

namespace DorriTia.Utilities
{
    public class ByteUtilities
    {
        private ByteUtilities() { }

        public static bool CheckWhiteSpace(byte[] buffer, int startIndex, int count, bool includeCRLF)
        {
            //space = 32, tab = 9

            bool whiteSpace = true;

            // An empty buffer, a negative start or a count below 1 gives false. A range running
            // past the end is cut at the end, and a start at or past the end checks nothing and
            // gives true.
            if (buffer.Length < 1 || startIndex < 0 || count < 1)
                return false;

            int max = startIndex + count;

            for (int i = startIndex; i < max; i++)
            {
                if (i >= buffer.Length)
                    break;

                // Space and tab count as white space, and CR and LF count only when includeCRLF is
                // set. Vertical tab, form feed and every other byte end the check with false.
                switch (buffer[i])
                {
                    case 13: /*CR*/
                    case 10: /*LF*/
                        if (includeCRLF == false)
                            whiteSpace = false;
                        break;
                    case 9: /*TAB*/
                    case 32: /*space*/
                        break;
                    case 11: /*VT*/
                    case 12: /*FF*/
                    default:
                        whiteSpace = false;
                        break;
                }

                //break out if it is not whitespace
                if (whiteSpace == false)
                    break;
            }

            return whiteSpace;
        }

        public static int EatMatchingBytes(byte[] buffer, ref int index, byte[] charset)
        {
            int eatCount = 0;

            // An index outside the buffer eats nothing and is left unchanged. Otherwise the index
            // ends on the first byte not in charset, or at buffer.Length.
            if (index >= 0 && index < buffer.Length)
            {
                bool eating = true;

                do
                {
                    eating = (Array.IndexOf<byte>(charset, buffer[index]) != -1);

                    if (eating)
                    {
                        eatCount++;
                        index++;
                    }
                }
                while (eating && index < buffer.Length);

            }

            return eatCount;
        }

        public static int EatWhiteSpace(byte[] buffer, ref int index, bool includeCRLF)
        {
            int eatCount = 0;

            if (index >= 0 && index < buffer.Length)
            {
                //space = 32, tab = 9

                do
                {
                    // Example: for a buffer of two spaces, CR, LF and then x, starting at index 0
                    // with includeCRLF false, the scan stops at the CR and returns 2 with index 2.
                    // With includeCRLF true it returns 4 with index 4.
                    switch (buffer[index])
                    {
                        case 09: /*TAB*/
                        case 32: /*space*/
                            eatCount++;
                            index++;
                            break;
                        case 13: /*CR*/
                        case 10: /*LF*/
                            if (includeCRLF == true)
                            {
                                eatCount++;
                                index++;
                            }
                            else
                            {
                                return eatCount;
                            }
                            break;
                        case 11: /*VT*/
                        case 12: /*FF*/
                        default:
                            return eatCount;
                    }
                }
                while (index < buffer.Length);

            }
            return eatCount;
        }

        public static bool MatchBytes(byte[] buffer, int index, byte[] findBytes)
        {
            bool success = false;

            // The whole of findBytes must fit inside the buffer starting at index. An empty
            // findBytes matches at any index inside the buffer.
            if (index >= 0 && index < buffer.Length && index + findBytes.Length <= buffer.Length)
            {
                success = true;

                for (int i = 0; i < findBytes.Length; i++)
                {
                    if (buffer[index + i] != findBytes[i])
                    {
                        success = false;
                        break;
                    }
                }
            }

            return success;
        }

        public static byte[] CharArrayToByteArray(char[] source)
        {
            System.Collections.Generic.List<byte> copy = new System.Collections.Generic.List<byte>(source.Length);

            foreach (char c in source)
            {
                // An unchecked cast keeps only the low 8 bits of each char, so chars above 255 do
                // not survive a round trip.
                copy.Add((byte)c);
            }

            return copy.ToArray();
        }

        public static char[] ByteArrayToCharArray(byte[] source)
        {
            System.Collections.Generic.List<char> copy = new System.Collections.Generic.List<char>(source.Length);

            foreach (byte b in source)
            {
                copy.Add((char)b);
            }

            return copy.ToArray();
        }

        public static string ByteArrayToString(byte[] source)
        {
            return CharArrayToString(ByteArrayToCharArray(source));
        }

        public static string ByteArrayToString(byte[] source, int startIndex, int length)
        {
            return CharArrayToString(ByteArrayToCharArray(source), startIndex, length);
        }

        public static string CharArrayToString(char[] source)
        {
            return new string(source);
        }

        public static string CharArrayToString(char[] source, int startIndex, int length)
        {
            // A start outside the array gives an empty string, and a length reaching past the end
            // is cut at the end.
            StringBuilder copy = new StringBuilder(length);

            if (startIndex >= 0 && startIndex < source.Length)
            {
                for (int i = startIndex; i < (startIndex + length); i++)
                {
                    if (i >= source.Length)
                        break;
                    else
                        copy.Append(source[i]);
                }
            }

            return copy.ToString();
        }
        
        public static void ForceLowerCase(ref byte[] buffer, byte[] charsToLowerCase)
        {
            if (charsToLowerCase == null || buffer == null)
                return;

            int index = -1;

            foreach (byte bToLower in charsToLowerCase)
            {
                do 
	            {
                    // Each occurrence of each listed byte gets 32 added, which turns the ASCII
                    // capitals A to Z into their lower-case letters. The search restarts from the
                    // start of the buffer until the byte no longer occurs.
                    index = Array.IndexOf<byte>(buffer, bToLower);
                    if (index != -1)
                        buffer[index] = (byte)(bToLower + 32);
	            } while (index != -1);
            }
        }

        public static void ReplaceBytes(ref byte[] buffer, byte[] findBytes, byte[] replaceBytes)
        {
            int index = -1;
            // Bytes are found in the buffer as it was, so no replaced byte is replaced again.
            byte[] source = (byte[])buffer.Clone();

            // replaceBytes[i] replaces every occurrence of findBytes[i]. The do loop leaves index
            // at -1, so each find byte is searched again from the start.
            for (int i = 0; i < findBytes.Length; i++)
            {
                // Each search starts past the last byte found, so it ends at the buffer's end.
                do
                {
                    index = Array.IndexOf<byte>(source, findBytes[i], index + 1);
                    if (index != -1)
                        buffer[index] = replaceBytes[i];
                } 
                while (index != -1);
            }
        }
    }
}
