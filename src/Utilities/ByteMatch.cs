using System.Collections.Generic;

namespace DorriTia.Utilities
{
    /// <summary>
    /// Byte array versions of the matchers in StringMatch; each byte maps onto the char with the
    /// same code (0-255), so the string matchers do the work.
    /// </summary>
    public class ByteMatch
    {
        private ByteMatch() { }

        public class BoyerMoore
        {
            private byte[] m_pattern;
            private StringMatch.BoyerMoore m_matcher;

            public BoyerMoore(byte[] pattern)
            {
                m_pattern = pattern;
                m_matcher = new StringMatch.BoyerMoore(ByteUtilities.ByteArrayToString(pattern));
            }

            public byte[] Pattern
            {
                get { return m_pattern; }
            }

            public IEnumerable<int> BoyerMooreMatch(byte[] text)
            {
                return m_matcher.BoyerMooreMatch(ByteUtilities.ByteArrayToString(text));
            }
        }
    }
}
