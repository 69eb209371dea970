/*
 * Renders a plain-text template for a raw character printer, filling in values from an
 * IContentProvider. FormData holds a header, a detail template introduced by a "@lines:N" line,
 * and a footer, and separateParts splits them apart. GeneratePrintableText prints the header, one
 * detail block per list slot with a form feed and a repeated header after every N details, blank
 * filler lines, and then the footer. Within each line, handleLine copies text to its template
 * column and replaces each '@' token. VarDeclaration parses the token into raw escape bytes or a
 * named variable with width and format, and resolveMacro turns it into text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EvriRio.DataBinding;

namespace EvriRio.PrintForms.Text
{
    /// <summary>
    /// One parsed '@' token: either EscapeSequence bytes, or a Name with its Length, Decimals, Bold
    /// and Condensed options.
    /// </summary>
    class VarDeclaration
    {
        public string Name = string.Empty;
        public bool Bold = false; 
        public bool Condensed = false;
        public int Length = 0;
        public int Decimals = 0;
        public byte[] EscapeSequence = null;

        public VarDeclaration()
        {
        }

        /// <summary>
        /// On return, pos points just past the token. A '@' at the end of the line, or before a
        /// character that cannot start a name or '[', gives a single '@' byte, so the symbol prints
        /// literally.
        /// </summary>
        public void Parse(string line, ref int pos)
        {
            if(line[pos] != '@') throw new Exception("Pos should be at the '@' symbol");
            pos++;
            if (pos >= line.Length)
            {
                EscapeSequence = new byte[] { 0x40 };
                return;
            }

            if (line[pos] == '[')
            {
                parseEscapeSequence(line, ref pos);
                return;
            }

            if (char.IsLetterOrDigit(line, pos) || line[pos] == '_' || line[pos] == '$')
            {
                parseVariable(line, ref pos);
                return;
            }

            EscapeSequence = new byte[] { 0x40 };
        }

        private void parseEscapeSequence(string line, ref int pos)
        {
            if (line[pos] != '[') throw new Exception("Pos should be at the '[' symbol");
            pos++;

            if (pos >= line.Length) throw new Exception("Expecting escape sequence after @[");

            List<byte> bytes = new List<byte>();
            // Inside the brackets, spaces and '+' only separate items. chr(n) adds one byte from a
            // decimal value, or from a hex value when written with an x prefix, and any other
            // character adds its ASCII byte. Without a closing ']' the rest of the line is
            // consumed. Example: "@[chr(65)+chr(x42)C]" gives 65, 0x42 and the byte for 'C'.
            while (pos < line.Length)
            {
                char c = line[pos];
                if (c == ']')
                {
                    pos++;
                    break;
                }

                if (c == '+' || c == ' ')
                {
                    pos++;
                    continue;
                }

                if (QuarofenStr.SubStr(line, pos, 4) == "chr(")
                {
                    int end = line.IndexOf(')', pos + 4);
                    if (end == -1) throw new Exception("Expecting ascii value after chr(");
                    string code = line.Substring(pos + 4, end - pos - 4);
                    byte b = 0;
                    code = code.Trim();
                    // An empty chr() gives byte 0.
                    if (code.Length == 0)
                    {
                        b = 0;
                    }
                    else if (code[0] == 'x')
                    {
                        // A hex value above FF makes byte.Parse throw.
                        b = byte.Parse(code.Substring(1), System.Globalization.NumberStyles.HexNumber);
                    }
                    else
                    {
                        // Only the low 8 bits of a decimal value are kept, so chr(300) gives 44.
                        b = (byte)(Cv.ToInteger(code) & 0xFF);
                    }
                    bytes.Add(b);
                    pos = end + 1;
                    continue;
                }

                // Under Encoding.ASCII, characters outside ASCII become '?'.
                byte[] buf = Encoding.ASCII.GetBytes(new char[] { c });
                bytes.Add(buf[0]);
                pos++;
            }

            this.EscapeSequence = new byte[bytes.Count];
            bytes.CopyTo(this.EscapeSequence);
        }

        private void parseVariable(string line, ref int pos)
        {
            // Name characters are read until ':' switches to format characters (digits, '.', b, B,
            // c, C). The first other character ends the token and is left at pos for the caller.
            // Example: "@total:10.2b;" gives Name "total" and format "10.2b", and stops at ';'.
            bool readingName = false;
            bool readingFormat = false;
            string format = string.Empty;
            readingName = true;

            while (pos < line.Length)
            {
                char c = line[pos];

                if(readingName)
                {
                    if(char.IsLetterOrDigit(c) || c == '_' || c == '$')
                    {
                        this.Name += c;
                        pos++;
                        continue;
                    }
                    else if (c == ':')
                    {
                        readingName = false;
                        readingFormat = true;
                        pos++;
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }

                if (readingFormat)
                {
                    if (char.IsDigit(c) || c == '.' || c == 'b' || c == 'B' || c == 'c' || c == 'C')
                    {
                        format += c;
                        pos++;
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }

                pos++;
            }

            this.parseFormat(format);
        }

        private void parseFormat(string format)
        {
            this.Bold = false;
            this.Condensed = false;
            this.Length = 0;
            // Decimals starts at -1, meaning no fixed decimals. Like 0, it leaves number
            // formatting to Cv.ToString.
            this.Decimals = -1;

            if (format == null || format.Length == 0)
            {
                return;
            }

            int i;
            // Flags are removed before the numbers are read: "10.2b" sets Bold and leaves "10.2",
            // which gives Decimals 2 and Length 10. Only the first c and the first b are removed.
            i = format.IndexOf('c');
            if (i == -1) i = format.IndexOf('C');
            if (i != -1)
            {
                this.Condensed = true;
                format = QuarofenStr.SetSubStr(format, string.Empty, i, 1);
            }

            i = format.IndexOf('b');
            if (i == -1) i = format.IndexOf('B');
            if (i != -1)
            {
                this.Bold = true;
                format = QuarofenStr.SetSubStr(format, string.Empty, i, 1);
            }

            i = format.IndexOf('.');
            if (i == -1) i = format.IndexOf(',');
            if (i != -1)
            {
                this.Decimals = Cv.ToInteger(format.Substring(i + 1));
                format = format.Substring(0, i);
            }

            this.Length = Cv.ToInteger(format);
        }

        public string Format(object value)
        {
            string str;

            // Strings and unrecognised types, null included, are padded on the right, while
            // decimals and ints are padded on the left. Padding happens only when a Length was
            // given.
            if (value is string)
            {
                str = (string)value;
                if (this.Length > 0)
                {
                    str = QuarofenStr.PadRight(str, Length, ' ');
                }
            }
            else if (value is decimal)
            {
                decimal number = (decimal)value;
                if (this.Decimals > 0)
                {
                    str = Cv.ToString(number, Decimals);
                }
                else
                {
                    str = Cv.ToString(number);
                }
                if (this.Length > 0)
                {
                    str = QuarofenStr.PadLeft(str, Length, ' ');
                }
            }
            else if (value is int)
            {
                str = Cv.ToString(value);
                if (this.Length > 0)
                {
                    str = QuarofenStr.PadLeft(str, Length, ' ');
                }
            }
            else
            {
                str = Cv.ToString(value);
                if (this.Length > 0)
                {
                    str = QuarofenStr.PadRight(str, Length, ' ');
                }
            }

            if (this.Bold)
            {
                // When both flags are set, the bold codes end up inside the condensed codes.
                str = RawPrinter.BoldOn + str + RawPrinter.BoldOff;
            }

            if (this.Condensed)
            {
                str = RawPrinter.CondensedOn + str + RawPrinter.CondensedOff;
            }

            return str;
        }
        
    }

    public class TextForm : BindableBase
    {
        private string formData = string.Empty;

        public TextForm()
        {
        }

        public string FormData
        {
            get
            {
                return formData;
            }
            set
            {
                formData = value;
                onPropertyChanged("FormData");
            }
        }

        public int CountPages(int detailRecordsCount)
        {
            string part0 = string.Empty;
            string part1 = string.Empty;
            string part2 = string.Empty;
            string part3 = string.Empty;
            int linesCount = 0;
            separateParts(ref part0, ref part1, ref linesCount, ref part3);
            int pagesCount = 1;
            if (linesCount > 0)
            {
                pagesCount = (int)Math.Ceiling((decimal)detailRecordsCount / (decimal)linesCount);
            }
            return pagesCount;
        }

        public string GeneratePrintableText(IContentProvider provider)
        {
            string result = string.Empty;

            string part1 = string.Empty;
            string part2 = string.Empty;
            string part3 = string.Empty;
            int linesCount = 0;
            separateParts(ref part1, ref part2, ref linesCount, ref part3);

            result += generateChunk(part1, provider);

            // The detail list is looked up under the relation "lines". Without it, only the
            // header, the blank filler and the footer are printed.
            IContentListProvider detailProvider = provider.GetRelatedList("lines");
            int detailCounter = 0;
            // PageNo is reset here for @page. PagesCount is not set, so @pages prints whatever
            // value the provider already holds.
            provider.PageNo = 1;

            if (detailProvider != null)
            {
                for (int i = 0; i < detailProvider.SlotCount; i++)
                {
                    result += generateChunk(part2, detailProvider.GetContentProvider(i));
                    detailCounter++;
                    // A break follows the Nth detail only when more slots remain, so no
                    // header-only page is added at the end. Example with 3 lines and 5 slots:
                    // details 1 to 3, form feed, page 2 header, then details 4 and 5.
                    if (detailCounter >= linesCount && i < detailProvider.SlotCount - 1)
                    {
                        result += RawPrinter.FormFeed;
                        provider.PageNo++;
                        detailCounter = 0;
                        result += generateChunk(part1, provider);
                    }
                }
            }
            // The last page gets one blank line per unused detail row, so in the example above one
            // line is added before the footer.
            while (detailCounter < linesCount)
            {
                result += RawPrinter.NewLine;
                detailCounter++;
            }
            result += generateChunk(part3, provider);
            result += RawPrinter.FormFeed;

            return result;
        }

        private bool separateParts(ref string part1, ref string part2, ref int linesCount, ref string part3)
        {
            part1 = string.Empty;
            part2 = string.Empty;
            part3 = string.Empty;
            string prefixLines = "@lines:";

            if (formData == null || formData.Length == 0)
            {
                return false;
            }

            int part = 1;
            int pos = 0;
            // Lines before the "@lines:" line form the header. The count is read from whatever
            // follows the prefix's length on that line.
            while(pos < formData.Length)
            {
                string line = readLine(formData, ref pos);
                if (line.Contains(prefixLines))
                {
                    linesCount = Cv.ToInteger(line.Substring(prefixLines.Length));
                    part = 2;
                    continue;
                }

                if (part == 1)
                {
                    part1 = part1 + line + "\r\n";
                    continue;
                }
                
                // The detail template is the first line after the marker, plus any lines joined to
                // it by a trailing backslash. The first line without one closes it, and every
                // later line goes to the footer. TrimEnd ignores the '\r' that readLine leaves.
                if (part == 2)
                {
                    part2 = part2 + line + "\r\n";
                    if (!part2.TrimEnd().EndsWith("\\"))
                    {
                        part = 3;
                        continue;
                    }
                }
                
                if (part == 3)
                {
                    part3 = part3 + line + "\r\n";
                    continue;
                }
            }

            return true;
        }

        private string generateChunk(string text, IContentProvider provider)
        {
            string line, outputLine = string.Empty;
            StringBuilder result = new StringBuilder();
            int pos = 0;
            bool lineContinues = false;

            while (pos < text.Length)
            {
                line = this.readLine(text, ref pos);
                // Lines starting with ';' are template comments and produce no output.
                if (line != null && line.Length > 0 && line[0] == ';')
                {//comment
                    continue;
                }

                this.handleLine(line, provider, ref outputLine, ref lineContinues);
                // After a line ending in a backslash, the next template line is laid over the same
                // output line, each at its own columns. Only then is the output line written.
                if (!lineContinues)
                {
                    result.Append(outputLine + RawPrinter.NewLine);
                    outputLine = string.Empty;
                }
            }
            // A continued line at the end of the text is still written out.
            if (outputLine.Length > 0)
            {
                result.Append(outputLine + RawPrinter.NewLine);
                outputLine = string.Empty;
            }
            return result.ToString();
        }

        private string readLine(string text, ref int pos)
        {
            string line;
            // Splits on '\n' only, so any '\r' stays on the line for handleLine's TrimEnd to
            // strip. The last piece, which has no '\n', runs to the end of the text.
            int pos2 = text.IndexOf("\n", pos);
            if (pos2 == -1)
            {
                line = text.Substring(pos);
                pos = text.Length;
            }
            else
            {
                line = text.Substring(pos, pos2 - pos);
                pos = pos2 + 1;
            }
            return line;
        }

        private void handleLine(string inputLine, IContentProvider provider, ref string outputLine, ref bool lineContinues)
        {
            inputLine = inputLine.TrimEnd();
            lineContinues = inputLine.EndsWith("\\");
            if (lineContinues)
            {
                inputLine = inputLine.Substring(0, inputLine.Length - 1);
            }

            string str;

            int pos = 0;
            while (pos < inputLine.Length)
            {
                // Leading spaces are skipped rather than copied, so text keeps its template
                // column: "  Date: @date" puts "Date: " at column 2 and the value at column 8.
                if (inputLine[pos] == ' ')
                {
                    pos++;
                    continue;
                }

                int pos2 = inputLine.IndexOf('@', pos);
                if (pos2 == -1)
                {
                    str = inputLine.Substring(pos);
                    outputLine = QuarofenStr.SetSubStr(outputLine, str, pos, str.Length);
                    pos = inputLine.Length;
                    continue;
                }

                str = inputLine.Substring(pos, pos2 - pos);
                outputLine = QuarofenStr.SetSubStr(outputLine, str, pos, str.Length);

                pos = pos2;
                VarDeclaration var = new VarDeclaration();
                var.Parse(inputLine, ref pos);
                str = this.resolveMacro(var, provider);
                // The value is written at the '@' column. Parsing has moved pos past the token, so
                // the next template text keeps its own column.
                outputLine = QuarofenStr.SetSubStr(outputLine, str, pos2, str.Length);
                continue;
            }
        }

        private string resolveMacro(VarDeclaration var, IContentProvider provider)
        {
            string str = string.Empty;

            if (var.EscapeSequence != null && var.EscapeSequence.Length > 0)
            {
                // Escape bytes pass through as characters, and bytes above 127 become '?' under
                // Encoding.ASCII.
                return Encoding.ASCII.GetString(var.EscapeSequence);
            }

            // Reserved names are matched case-sensitively before the provider is asked. A field
            // named page, pages, original, bold, nobold, cond or nocond therefore cannot be
            // printed, and "original" always prints nothing.
            if (var.Name == "page")
            {
                return provider.PageNo.ToString();
            }

            if (var.Name == "pages")
            {
                return provider.PagesCount.ToString();
            }

            if (var.Name == "original")
            {
                return string.Empty;
            }

            if (var.Name == "bold")
            {
                return (RawPrinter.BoldOn);
            }

            if (var.Name == "nobold")
            {
                return (RawPrinter.BoldOff);
            }

            if (var.Name == "cond")
            {
                return (RawPrinter.CondensedOn);
            }

            if (var.Name == "nocond")
            {
                return (RawPrinter.CondensedOff);
            }

            // Other names go to the provider. A missing value comes back as null and is formatted
            // by the fallback branch of Format.
            object oo = provider.GetValue(var.Name);
            return var.Format(oo);
        }
    }
}
