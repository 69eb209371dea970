using System;
using System.Collections.Generic;
using System.Linq;

namespace EvriRio
{
    /// <summary>
    /// This class implements a very simple word-wrap algorithm that attempts
    /// to wrap a long string at a specified maximum length. Lines may break at
    /// less than maximum length if a single word is longer than the maximum
    /// wrap length. All white-spaces are removed as they are replaced with split lines.
    /// </summary>
    public class WordWrapStrategy
    {
        private string longString;
        private int wrapLength;
        private List<String> lines;
        private int longestLineLength;

        public WordWrapStrategy(string longString, int wrapLength)
        {
            this.longString = longString;
            this.wrapLength = wrapLength;
            this.lines = new List<string>();
            this.longestLineLength = 0;
            breakLines();
        }

        public string LongString { get { return this.longString; } }
        public int WrapLength { get { return this.wrapLength; } }
        public List<string> Lines { get { return this.lines; } }
        public int LongestLineLength { get { return this.longestLineLength; } }

        private void breakLines()
        {
            // A wrap length of zero or less falls back to 100 characters.
            int startPos = this.wrapLength > 0 ? this.wrapLength : 100;
            int paragraphStart = 0;
            int paragraphEnd = 0;
            // An empty input string skips the loop entirely and leaves Lines empty.
            while (paragraphStart < this.longString.Length)
            {
                // Only CRLF splits paragraphs; a lone LF stays inside the paragraph and is wrapped
                // like any other character.
                paragraphEnd = this.longString.IndexOf("\r\n", paragraphStart);
                string paragraph;
                // Moving past the end stops the outer loop even when the text does not end in
                // CRLF.
                if (paragraphEnd == -1) { paragraph = this.longString.Substring(paragraphStart); paragraphStart = this.longString.Length + 1; } 
                else { paragraph = this.longString.Substring(paragraphStart, paragraphEnd - paragraphStart); paragraphStart = paragraphEnd + 2; }
                // Each paragraph, including an empty one between two CRLFs, adds at least one
                // line.
                while (paragraph.Length > startPos)
                {
                    // Searches backwards from index startPos, so a space right at the limit is
                    // found; "abc def" with length 5 yields "abc" and "def".
                    int spaceIndex = paragraph.LastIndexOf(' ', startPos, startPos);
                    // No space within the limit: the word is cut hard at startPos characters.
                    if (spaceIndex == -1)
                    {
                        lines.Add(paragraph.Substring(0, startPos));
                        longestLineLength = Math.Max(longestLineLength, startPos);
                        paragraph = paragraph.Substring(startPos);
                    }
                    else
                    {
                        lines.Add(paragraph.Substring(0, spaceIndex));
                        longestLineLength = Math.Max(longestLineLength, spaceIndex);
                        // The space used as the break is dropped, so line lengths never include
                        // it.
                        paragraph = paragraph.Substring(spaceIndex + 1);
                    }
                }
                lines.Add(paragraph);
                longestLineLength = Math.Max(longestLineLength, paragraph.Length);
            }
        }
    }
}
