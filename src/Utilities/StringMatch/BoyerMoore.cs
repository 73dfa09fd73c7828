/*
 * Finds the start positions of one fixed pattern in a text using several Boyer–Moore variants,
 * which compare the pattern right to left against a sliding window. The constructor builds three
 * tables once: a bad-character shift indexed by char code, a suffix-length array, and a
 * good-suffix shift built from that array. The searches only read these tables, except
 * Apostolico–Giancarlo, which keeps its own per-call table. Each search is a lazy iterator, so no
 * text is scanned until its result is enumerated.
 */
using System;
using System.Collections.Generic;

namespace DorriTia.Utilities.StringMatch
{
    /// <summary>
    /// A class that is a wrapper around the Boyer-Moore search algorithms to find occurences of a string in another string
    /// </summary>
    /// <example>
    /// foreach (int index in new BoyerMoore(pattern).BoyerMooreMatch(myText))
    /// {
    ///     //Parse information found at myText[index]
    /// }
    /// </example>
    public class BoyerMoore
    {
        private int[] m_badCharacterShift;
        private int[] m_goodSuffixShift;
        private int[] m_suffixes;
        private string m_pattern;

        #region Public properties
        public string Pattern
        {
            get { return string.Copy(m_pattern); }
        }
        #endregion

        public BoyerMoore(string pattern)
        {
            m_pattern = pattern;
            m_badCharacterShift = this.BuildBadCharacterShift(pattern);
            m_suffixes = this.FindSuffixes(pattern);
            m_goodSuffixShift = this.BuildGoodSuffixShift(pattern, m_suffixes);
        }

        private int[] BuildBadCharacterShift(string pattern)
        {
            // The table has an entry for every char value, so any pattern or text char can be
            // looked up.
            int[] badCharShift = new int[char.MaxValue + 1];
            
            //default shift is the pattern length
            for (int i = 0; i < badCharShift.Length; i++)
            {
                badCharShift[i] = pattern.Length;
            }

            // Example for abcab: the last pattern char is left out, so a gets 1 (from index 3), b
            // gets 3, c gets 2 and every other char gets 5.
            for (int i = 0; i < (pattern.Length - 1); i++)
            {
                badCharShift[pattern[i]] = pattern.Length - i - 1;
            }

            return badCharShift;
        }

        /// <summary>
        /// suff[i] is the length of the longest substring ending at i that is also a suffix of the
        /// pattern. f and g bound the last such match, so values inside it are copied from the
        /// matching position instead of compared again. For abcab this gives 0, 2, 0, 0, 5.
        /// </summary>
        private int[] FindSuffixes(string pattern)
        {
            //use same notation as book....
	        int f=0, g;
	        int m = pattern.Length;
	        int[] suff = new int[pattern.Length + 1];

	        suff[m-1] = m;
	        g = m-1;

	        for (int i=m-2; i>=0; --i) 
	        {
		        if (i > g && suff[i+m-1-f] < i-g)
			        suff[i] = suff[i+m-1-f];
		        else 
		        {
			        if (i<g) 
			            g=i;
			        f=i;
                    while (g >= 0 && pattern[g] == pattern[g + m - 1 - f])
                        --g;
			        suff[i]=f-g;
		        }
	        }

            return suff;
        }

        /// <summary>
        /// goodSuffixShift[i] is the shift after a mismatch at i once pattern[i+1..] has matched.
        /// The first pass covers cases where a pattern prefix is also a suffix, and the last pass
        /// overrides entries where the matched part recurs inside the pattern. For abcab this gives
        /// 3, 3, 3, 5, 1, and every entry below m is at least 1.
        /// </summary>
        private int[] BuildGoodSuffixShift(string pattern, int[] suff)
        {
            int i;
	        int j=0;
	        int m=pattern.Length;
	        int[] goodSuffixShift = new int[pattern.Length + 1];

	        for (i=0; i<m; i++)
                goodSuffixShift[i]=m;

            for (int p = m - 1; p >= -1; --p)
	        {
                if (p == -1 || suff[p] == p + 1) //suffix found
                {
			        while (j < m - 1 - p)
			        {
				        if (goodSuffixShift[j] == m)
				            goodSuffixShift[j] = m-1-p;
				        j++;
			        }
                }
	        }

	        for (i=0; i<m-1; i++)
		        goodSuffixShift[m-1-suff[i]]=m-1-i;

            return goodSuffixShift;
        }

        #region String Matching Algorithms
        #region BCL
        /// <summary>
        /// A simplistic custom implementation of the IndexOf that is available in the System.String.  
        /// Used in this class for perf testing.
        /// </summary>
        public IEnumerable<int> BCLMatch(string text, int startingIndex)
        {
            int patLen = m_pattern.Length;

            // This search ignores case under the invariant culture and resumes past the whole
            // match, so overlapping matches are not reported.
            while ((startingIndex = text.IndexOf(m_pattern, startingIndex, StringComparison.InvariantCultureIgnoreCase)) >= 0)
            {
                yield return startingIndex;
                startingIndex += patLen;
            }
        }

        public IEnumerable<int> BCLMatch(string text)
        {
            return this.BCLMatch(text, 0);
        }
        #endregion

        /// <summary>
        /// Matches using the Horspool Algorithm.
        /// 
        /// Based off the BMHBC algorithm
        /// </summary>
        public IEnumerable<int> HorspoolMatch(string text, int startingIndex)
        {
            int textLength = text.Length;
            int patLength = m_pattern.Length;
            
            int i;

            while (startingIndex <= (textLength - patLength))
            {
                i = patLength - 1;

                while (i >= 0 && m_pattern[i] == text[i + startingIndex])
                    i--;

                if (i < 0)
                {
                    yield return startingIndex;
                }

                // The shift depends only on the text char under the pattern's last position,
                // whether or not it matched. For abcab, a window ending in c moves 2 and one
                // ending in b moves 3.
                startingIndex = startingIndex + m_badCharacterShift[text[startingIndex + patLength - 1]];
            }
        }

        public IEnumerable<int> HorspoolMatch(string text)
        {
            return this.HorspoolMatch(text, 0);
        }

        /// <summary>
        /// Based off the BMBC algorithm in the book
        /// </summary>
        public IEnumerable<int> BoyerMooreMatch(string text, int startingIndex)
        {
            int textLength = text.Length;
            int patLength = m_pattern.Length;
            int i;

            while (startingIndex <= (textLength - patLength))
            {
                i = patLength - 1;

                while (i >= 0 && m_pattern[i] == text[i + startingIndex])
                    i--;

                if (i < 0)
                {
                    yield return startingIndex;
                    // Slot 0 of the good-suffix table serves as the shift after a full match: 3
                    // for abcab, so an overlapping match starting 3 later is still found.
                    startingIndex += m_goodSuffixShift[0];
                    continue;
                }

                // The shift is the larger of the good-suffix entry and the bad-character term. The
                // bad-character term can be zero or negative, so the good-suffix entry keeps the
                // window moving. Example for abcab: a mismatch at i = 4 on x moves max(1, 5 - 5 +
                // 1 + 4) = 5.
                startingIndex = startingIndex + Math.Max(m_goodSuffixShift[i], m_badCharacterShift[text[i + startingIndex]] - patLength + 1 + i);
            }
        }

        public IEnumerable<int> BoyerMooreMatch(string text)
        {
            return this.BoyerMooreMatch(text, 0);
        }

        /// <summary>
        /// Based off the Boyer-Moore version created by Crochemore et al (TBMBC function in book)
        /// </summary>
        public IEnumerable<int> TurboBoyerMooreMatch(string text, int startingIndex)
        {
            int i, u, v;
            int textLength = text.Length;
            int patLength = m_pattern.Length;

            // u is the length of the last window's matched part still under the pattern after the
            // shift, and v is the last shift. Starting u at 0 makes the first window a plain
            // Boyer–Moore attempt.
            u = 0;
            v = patLength;

            while (startingIndex <= (textLength - patLength))
            {
                i = patLength - 1;

                while (i >= 0 && m_pattern[i] == text[i + startingIndex])
                {
                    --i;
                    if (u != 0 && i == patLength - 1 - v)
                        i = i - u;
                }

                if (i < 0)
                {
                    yield return startingIndex;
                    v = m_goodSuffixShift[0];
                    u = patLength - v;
                }
                else
                {
                    int turboShift = u - patLength + 1 + i;
                    int bmShift = m_badCharacterShift[text[i + startingIndex]] - patLength + 1 + i;
                    
                    v = Math.Max(turboShift, bmShift);
                    // The shift is the largest of the turbo, bad-character and good-suffix shifts.
                    // The memory u is kept only when the good-suffix shift wins. Otherwise u is
                    // cleared, and the shift is raised to at least u + 1 when the bad-character
                    // shift beat the turbo shift.
                    v = Math.Max(v, m_goodSuffixShift[i]);

                    if (v == m_goodSuffixShift[i])
                    {
                        u = Math.Min(patLength - v, patLength - 1 - i);
                    }
                    else
                    {
                        if (turboShift < bmShift)
                            v = Math.Max(v, u + 1);
                        
                        u = 0;
                    }
                }

                startingIndex += v;
            }
        }

        public IEnumerable<int> TurboBoyerMooreMatch(string text)
        {
            return this.TurboBoyerMooreMatch(text,0);
        }

        /// <summary>
        /// Based off the method created by Apostolico and Giancarlo (AGBC function in book)
        /// </summary>
        public IEnumerable<int> ApostolicoGiancarloMatch(string text, int startingIndex)
        {
            int i, k = 0;
            int textLength = text.Length;
            int patLength = m_pattern.Length;
            int[] aux;

            // aux[j] holds the length of a match already found ending at window position j, and it
            // moves with the window.
            aux = new int[m_pattern.Length];
            
            while (startingIndex <= (textLength - patLength))
            {
                i = patLength - 1;

                while (i >= 0)
                {
                    int auxVal = aux[i];
                    int suffVal = m_suffixes[i];

                    // With a remembered match at i, suff[i] settles the outcome without comparing
                    // chars. A remembered match longer than suff[i] means a mismatch at i -
                    // suff[i], or a full match when suff[i] reaches the pattern start. Otherwise i
                    // jumps back by the remembered length and continues only when both lengths are
                    // equal.
                    if (auxVal > 0)
                    {
                        if (auxVal > suffVal)
                        {
                            if ((i + 1) == suffVal)
                            {
                                i = -1;
                                break;
                            }
                            else
                            {
                                i -= suffVal;
                                break;
                            }
                        }
                        i -= auxVal;
                        if (auxVal >= suffVal)
                            continue;
                        else
                            break;
                    }
                    if (m_pattern[i] != text[i + startingIndex])
                        break;
                    i--;
                }

                if (i < 0)
                {
                    yield return startingIndex;
                    aux[patLength - 1] = patLength;
                    k = m_goodSuffixShift[0];
                }
                else
                {
                    aux[patLength - 1] = patLength - 1 - i;
                    k = Math.Max(m_goodSuffixShift[i], m_badCharacterShift[text[i + startingIndex]] - patLength + 1 + i);
                }

                //shift the window and the aux table
                startingIndex += k;
                // Entries move left by k, and the k entries entering on the right are cleared. k
                // never exceeds the pattern length, because both shift terms are capped by it.
                for (int j = 0; j < patLength - k; j++)
                {
                    aux[j] = aux[j + k];
                }
                for (int j = 0; j < k; j++)
                {
                    aux[patLength - k + j] = 0;
                }
            }

        }

        public IEnumerable<int> ApostolicoGiancarloMatch(string text)
        {
            return this.ApostolicoGiancarloMatch(text, 0);
        }
        #endregion
    }
}
