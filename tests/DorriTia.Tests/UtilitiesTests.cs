/*
 * Tests the utility classes: StringUtilities parsing and size text, ByteUtilities scanning and
 * rewriting byte buffers, the StringMatch.BoyerMoore variants returning each match position, and
 * the XML round trip of SerializableDictionary.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using DorriTia.Collections;
using DorriTia.Utilities;
using Xunit;

namespace DorriTia.Tests
{
    public class UtilitiesTests
    {
        private static byte[] Bytes(string text)
        {
            // Each char becomes one byte; every test string here is ASCII.
            return ByteUtilities.CharArrayToByteArray(text.ToCharArray());
        }

        [Fact]
        public void StringUtilitiesParseAndFormat()
        {
            Assert.Equal(12, StringUtilities.StrToInt("12", 7));
            // Text that isn't a number yields the given default.
            Assert.Equal(7, StringUtilities.StrToInt("twelve", 7));
            Assert.Equal("1023 bytes", StringUtilities.FileSizeToString(1023));
            // Up to 1023 bytes shows in bytes; 1025 bytes, about 1.001 KB, shows as 2 KB, so the
            // KB figure is rounded up.
            Assert.Equal("2 KB", StringUtilities.FileSizeToString(1025));
        }

        [Fact]
        public void ByteUtilitiesWalkAndRewriteBuffers()
        {
            byte[] buffer = Bytes(" \t\r\nClass Foo");
            // The first four bytes are space, tab, CR and LF: with true line breaks count as white
            // space, with false they don't.
            Assert.True(ByteUtilities.CheckWhiteSpace(buffer, 0, 4, true));
            Assert.False(ByteUtilities.CheckWhiteSpace(buffer, 0, 4, false));
            int index = 0;
            // EatWhiteSpace returns the bytes skipped and moves index: false skips space and tab
            // and stops at CR, then true skips CR and LF, leaving index 4 at the C of Class.
            Assert.Equal(2, ByteUtilities.EatWhiteSpace(buffer, ref index, false));
            Assert.Equal(2, ByteUtilities.EatWhiteSpace(buffer, ref index, true));
            Assert.Equal(4, index);
            // MatchBytes compares at the given offset, and Foo starts at 10.
            Assert.True(ByteUtilities.MatchBytes(buffer, 10, Bytes("Foo")));
            Assert.False(ByteUtilities.MatchBytes(buffer, 11, Bytes("Foo")));

            // Each byte of the first array is replaced by the byte at the same place in the second
            // wherever it occurs: tab becomes space and F becomes f.
            ByteUtilities.ReplaceBytes(ref buffer, Bytes("\tF"), Bytes(" f"));
            Assert.Equal(" \r\nClass foo", ByteUtilities.ByteArrayToString(buffer, 1, 12));
            // Only the listed bytes are lowered, here C.
            ByteUtilities.ForceLowerCase(ref buffer, Bytes("C"));
            Assert.Equal("class", ByteUtilities.ByteArrayToString(buffer, 4, 5));
            // A byte that maps to itself is passed over, not found again without end.
            System.Threading.Thread replace = new System.Threading.Thread(() => ByteUtilities.ReplaceBytes(ref buffer, Bytes("cf"), Bytes("cF")));
            replace.IsBackground = true;
            replace.Start();
            // The replace runs on a background thread with a 10-second Join, so a replace that
            // never ends fails the test instead of hanging the run; c maps to itself and f becomes
            // F.
            Assert.True(replace.Join(10000));
            Assert.Equal("class Foo", ByteUtilities.ByteArrayToString(buffer, 4, 9));
        }

        [Fact]
        public void StringMatchersFindEveryOccurrence()
        {
            DorriTia.Utilities.StringMatch.BoyerMoore matcher = new DorriTia.Utilities.StringMatch.BoyerMoore("aa");
            // Overlapping matches are all reported: aa occurs at 0, 1 and 2 in aaaa.
            Assert.Equal(new int[] { 0, 1, 2 }, matcher.BoyerMooreMatch("aaaa").ToArray());
            Assert.Equal(new int[] { 0, 1, 2 }, matcher.HorspoolMatch("aaaa").ToArray());
            Assert.Equal(new int[] { 0, 1, 2 }, matcher.TurboBoyerMooreMatch("aaaa").ToArray());
            Assert.Equal(new int[] { 0, 1, 2 }, matcher.ApostolicoGiancarloMatch("aaaa").ToArray());
            // BCLMatch ignores case and resumes after each match, giving 0 and 2 in AAAA.
            Assert.Equal(new int[] { 0, 2 }, matcher.BCLMatch("AAAA").ToArray());

            DorriTia.Utilities.StringMatch.BoyerMoore words = new DorriTia.Utilities.StringMatch.BoyerMoore("abcab");
            string text = "xabcabcabyabcab";
            // abcab occurs at 1 and at 4, the two sharing ab, and again at 10.
            Assert.Equal(new int[] { 1, 4, 10 }, words.BoyerMooreMatch(text).ToArray());
            Assert.Equal(new int[] { 1, 4, 10 }, words.TurboBoyerMooreMatch(text).ToArray());
            Assert.Equal(new int[] { 1, 4, 10 }, words.ApostolicoGiancarloMatch(text).ToArray());

            // Chars above 255, in the pattern and in the text.
            DorriTia.Utilities.StringMatch.BoyerMoore euro = new DorriTia.Utilities.StringMatch.BoyerMoore("\u20ACa");
            // The pattern's euro sign is above 255; the matches at 1 and 3 each pair a euro with
            // the a after it.
            Assert.Equal(new int[] { 1, 3 }, euro.BoyerMooreMatch("\u20AC\u20ACa\u20ACa").ToArray());
        }

        [Fact]
        public void SerializableDictionaryRoundTripsThroughXml()
        {
            SerializableDictionary<string, int> dictionary = new SerializableDictionary<string, int>();
            dictionary.Add("one", 1);
            dictionary.Add("two", 2);
            XmlSerializer serializer = new XmlSerializer(typeof(SerializableDictionary<string, int>));
            StringWriter xml = new StringWriter();
            serializer.Serialize(xml, dictionary);

            // The XML reads back as a Dictionary with the same pairs, and an empty dictionary
            // element gives an empty one.
            Dictionary<string, int> loaded = (Dictionary<string, int>)serializer.Deserialize(new StringReader(xml.ToString()));
            Assert.Equal(dictionary, loaded);
            Assert.Empty((Dictionary<string, int>)serializer.Deserialize(new StringReader("<dictionary />")));
        }
    }
}
