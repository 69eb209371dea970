/*
 * Builds the summary customer and supplier report as fixed-width text lines, then stores it as a
 * zipped file or converts it into a spaced-out readable copy. GenerateLines packs its inputs into
 * a generateLinesInfo object and runs bgGenerateLines through Quest.Progress. The worker writes
 * the two header lines, then a customer section and a supplier section, into the shared
 * SyggOutput. The is_tim flag runs through the whole class and selects one of two report kinds: it
 * changes folder names, file names, the first record's text and which partners qualify. The
 * resulting lines are then zipped in ISO-8859-7 encoding, read back from a zip, or written as a
 * readable UTF-8 text file.
 */
using System.Collections.Generic;
using System.IO;
using EvriRio;
using System.ComponentModel;
using Ionic.Zip;
using System.Windows.Forms;
using System.Text;
using System;

namespace Kepyo
{
    internal class SyggExec
    {
        protected KepyoEnvironment environment;
        protected Company company;
        protected Year year;
        /// <summary>
        /// Minimum amount handed to every retriever Run call, for the current year and for any
        /// previous or next year.
        /// </summary>
        protected decimal kepyoLimit;

        public SyggExec(KepyoEnvironment environment, Company company, Year year, decimal kepyoLimit)
        {
            this.environment = environment;
            this.company = company;
            this.year = year;
            this.kepyoLimit = kepyoLimit;
        }
        //-----------------------------------------------------------------------
        public string GetFilesFolder(bool is_tim)
        {
            // Ο φάκελος όπου αποθηκεύονται τα δημιουργηθέντα αρχεία
            string foldername = is_tim ? @"KEPYO\IL01" : @"KEPYO\IL01_PIS";
            // The folder is relative to the company and the year, so each company and year pair
            // keeps its own generated files.
            return QuarofenPath.GetApplicationRelativePath(company.Id, year, foldername);
        }

        //-----------------------------------------------------------------------
        public string GetZipFileName(bool is_tim)
        {
            // The zip name is the same for both report kinds, so two kinds saved to the same path
            // overwrite each other; GetFilesFolder keeps them apart by using separate folders.
            return "IL01.ZIP";
        }

        //-----------------------------------------------------------------------
        public string GetCompressedFileName(bool is_tim)
        {
            // This is the entry name inside the zip; LinesFromZip matches it by exact string
            // comparison.
            return is_tim ? "IL01" : "IL01.PIS";
        }



        //-----------------------------------------------------------------------
        private class generateLinesInfo
        {
            /// <summary>
            /// Shared between the calling thread and the worker: the worker fills output, and
            /// GenerateLines reads it afterwards.
            /// </summary>
            public SyggOutput output;
            public bool is_tim;
            public SyggHeaderData headerData;
            public string custsSourceProgram;
            public string vendsSourceProgram;
        }
        public List<string> GenerateLines(bool is_tim, string custsSource, string vendsSource, SyggHeaderData headerData, Form ownerForm)
        {
            generateLinesInfo info = new generateLinesInfo();
            info.output = new SyggOutput();
            info.is_tim = is_tim;
            info.headerData = headerData;
            info.custsSourceProgram = custsSource;
            info.vendsSourceProgram = vendsSource;

            // bgGenerateLines receives info as args.Argument; nothing is returned through
            // args.Result.
            Quest.Progress("Υπολογισμός συγκεντρωτικών εγγραφών", bgGenerateLines, info, ownerForm);

            // The result depends on the worker having finished filling info.output by the time
            // Progress returns.
            return info.output.GetLines();
        }

        //-----------------------------------------------------------------------
        private void bgGenerateLines(object sender, DoWorkEventArgs args)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            generateLinesInfo info = (generateLinesInfo)args.Argument;

            // Προσθέτω την αρχική εγγραφή
            info.output.PrintLevel0(info.is_tim ? "IL01" : "IL01.PIS");
            // Προσθέτω την εγγραφή επιπέδου 1
            info.output.PrintLevel1(year.ToString(), info.headerData);

            // Υπολογίζω τα οικονομικά στοιχεία των πελατών
            SyggPersonDataCollection custs = new SyggPersonDataCollection();
            // The final argument marks which side the retriever reads: true for customers here,
            // false for suppliers below.
            SyggTxnsRetriever custsRetriever = SyggTxnsRetriever.CreateTxnsFactory(environment, info.custsSourceProgram, true);
            int custsLinesIncluded = 0;
            // Customers are written before suppliers, so the customer detail and totals records
            // come first in the output.
            bgGeneratePersonsLines(worker, info, true, custsRetriever, custs, ref custsLinesIncluded);
            
            // Υπολογίζω τα οικονομικά στοιχεία των προμηθευτών
            SyggPersonDataCollection vends = new SyggPersonDataCollection();
            SyggTxnsRetriever vendsRetriever = SyggTxnsRetriever.CreateTxnsFactory(environment, info.vendsSourceProgram, false);
            int vendsLinesIncluded = 0;
            bgGeneratePersonsLines(worker, info, false, vendsRetriever, vends, ref vendsLinesIncluded);

            // Αν δεν υπάρχει καμία εγγραφή τότε διαγράφω όλες τις γραμμές.
            if (custsLinesIncluded == 0 && vendsLinesIncluded == 0)
            {
                // Header lines are removed too, so a year with no qualifying partner on either
                // side produces no lines at all, not just the two headers.
                info.output.ClearLines();
            }
        }

        //-----------------------------------------------------------------------
        private void bgGeneratePersonsLines(BackgroundWorker worker, generateLinesInfo info, bool is_custs, SyggTxnsRetriever retriever, SyggPersonDataCollection persons, ref int linesIncluded)
        {
            retriever.OpenDatabase(company.Id, year);
            // Both questions are asked while the current year's database is open, before it is
            // closed below.
            bool needPreviousYear = retriever.NeedPreviousYear(year.ToString());
            bool needNextYear = retriever.NeedNextYear(year.ToString());

            // Every Run for this side fills the same persons collection, so previous-year or
            // next-year data is added to the current year's partners.
            retriever.Run(worker, persons, kepyoLimit);
            retriever.CloseDatabase();

            if (needPreviousYear)
            {
                Year fromYear = year.Previous();
                retriever.OpenDatabase(company.Id, fromYear);
                retriever.Run(worker, persons, kepyoLimit);
                retriever.CloseDatabase();
            }

            if (needNextYear)
            {
                Year fromYear = year.Next();
                retriever.OpenDatabase(company.Id, fromYear);
                retriever.Run(worker, persons, kepyoLimit);
                retriever.CloseDatabase();
            }

            // Sort by company
            persons.SortByCompany();

            // linesIncluded is reset even though callers pass 0, so the count always covers only
            // this call.
            int totalCount = 0;
            decimal totalAmount = 0;
            linesIncluded = 0;
            for (int k = 0; k < persons.Count; k++)
            {
                SyggPersonData personData = persons[k];
                // Qualification depends on the report kind, and partners that fail it are skipped.
                // Numbering counts only the partners written out, so the sequence has no gaps.
                if (info.is_tim ? personData.IsTimMore() : personData.IsPisMore())
                {
                    // The sequence number is linesIncluded + 1, counting only partners that passed
                    // the check: if partners 1 and 3 of three qualify, they are numbered 1 and 2.
                    info.output.PrintDetailEntry(personData, linesIncluded + 1, is_custs, info.is_tim);
                    totalCount += personData.GetTotalCount();
                    totalAmount += personData.GetBalancedAmount();
                    linesIncluded++;
                }
            }
            if (linesIncluded > 0)
            {
                // The totals record is written only after at least one detail record, so an empty
                // side leaves no trace in the output.
                info.output.PrintTotalsEntry(totalCount, totalAmount, info.headerData, is_custs, info.is_tim);
            }
        }

        //-----------------------------------------------------------------------
        public List<string> ConvertLinesToHumanReadable(List<string> lines)
        {
            // A blank line is added wherever the first character changes: for lines starting 0, 1,
            // 2, 2, 3 the output is 0, blank, 1, blank, 2, 2, blank, 3.
            var newLines = new List<string>();
            char earliestLineType = ' ';
            foreach (string line in lines)
            {
                // Empty lines and lines that start with a space do not start a new group, but they
                // are still copied through.
                char lineType = line.Length > 0 ? line[0] : ' ';
                if (lineType != ' ' && lineType != earliestLineType)
                {
                    if (earliestLineType != ' ')
                    {
                        newLines.Add(string.Empty);
                    }
                    earliestLineType = lineType;
                }
                string newLine = convertLineToHumanReadable(line);
                newLines.Add(newLine);
            }
            return newLines;
        }

        //-----------------------------------------------------------------------
        private string convertLineToHumanReadable(string line)
        {
            // Empty lines are returned unchanged, because the type character below is read from
            // index 0.
            if (line.Length == 0)
            {
                return line;
            }
            char lineType = line[0];
            if (lineType == '0')
            {
                // Each width array must add up to no more than the line length, or Substring in
                // splitFields throws for a short line.
                line = splitFields(line, new int[] { 1,
                                                     8,
                                                     8
                                                   });
            }
            else if (lineType == '1')
            {
                line = splitFields(line, new int[] { 1,
                                                     4,
                                                     4,
                                                     6,
                                                    18,
                                                     9,
                                                    16,
                                                    10,
                                                    16,
                                                     3,
                                                     5,
                                                    10,
                                                    10,
                                                    34,
                                                     4
                                                   });
            }
            else if (lineType == '2' || lineType == '4')
            {
                line = splitFields(line, new int[] { 1,
                                                     5,
                                                     9,
                                                    27,
                                                    15,
                                                     1,
                                                    10,
                                                    16,
                                                     3,
                                                     5,
                                                     7,
                                                    16
                                                   });
                // After splitting, the last field runs from index 110 to 125, so a point at 124
                // leaves two digits after it.
                line = insertDecimalPoint(line, 124);
                // The field at index 2 is 5 characters wide, so a field made only of zeroes
                // becomes entirely blank.
                line = clearNumericZeroes(line, 2, 5);
                // The 7-character field at 102 is blanked for at most 6 positions, so at least one
                // digit stays.
                line = clearNumericZeroes(line, 102, 6);
                // The 14 integer digits at 110 to 123 are blanked for at most 13 positions, so a
                // zero amount still shows as 0.00 with spaces before it.
                line = clearNumericZeroes(line, 110, 13);
            }
            else if (lineType == '3' || lineType == '5')
            {
                line = splitFields(line, new int[] { 1,
                                                     9,
                                                    16,
                                                     9,
                                                    16,
                                                    16
                                                   });
                // The split positions here are fields at 0, 2, 12, 29, 39 and 56, so 70 falls two
                // characters before the end of the last 16-character field.
                line = insertDecimalPoint(line, 70);
                // The 16-character field at 39 is blanked for at most 15 positions, so one digit
                // always remains.
                line = clearNumericZeroes(line, 39, 15);
                // Blanking stops at 13 characters, just before the point inserted at 70, so the
                // integer part keeps at least one digit.
                line = clearNumericZeroes(line, 56, 13);
            }
            return line;
        }

        //-----------------------------------------------------------------------
        private string splitFields(string originalLine, int[] fieldsWidths)
        {
            // For "0ABCDEFGH12345678" and widths 1, 8, 8 the result is "0 ABCDEFGH 12345678".
            StringBuilder builder = new StringBuilder();
            int from = 0;
            foreach (int width in fieldsWidths)
            {
                builder.Append(originalLine.Substring(from, width));
                builder.Append(' ');         // Separator
                from += width;
            }
            // Text past the last width becomes one extra field, so longer lines lose nothing.
            if (from < originalLine.Length) // Add remaining string
            {
                builder.Append(originalLine.Substring(from));
                builder.Append(' ');         // Separator
            }
            // Remove last character, which is a redundant separator
            if (builder.Length > 1)
            {
                // The guard only skips trimming when the builder holds one character or none; for
                // an empty width array and an empty line the result is empty.
                builder.Length--;
            }
            return builder.ToString();
        }

        //-----------------------------------------------------------------------
        private string clearNumericZeroes(string str, int startLocation, int maxDigits = 15)
        {
            // Only leading zeroes are replaced, one by one: with "00105" and a limit of 5, the
            // first two become spaces and the scan stops at '1'. The length check stops the scan
            // at the end of the string.
            while (startLocation < str.Length && str[startLocation] == '0' && maxDigits > 0)
            {
                str = QuarofenStr.SetSubStr(str, " ", startLocation, 1);
                startLocation++;
                maxDigits--;
            }
            return str;
        }

        //-----------------------------------------------------------------------
        private string insertDecimalPoint(string str, int location)
        {
            // The point goes before index location, so the string grows by one character and every
            // later position shifts right by one.
            return QuarofenStr.SubStr(str, 0, location) + "." + QuarofenStr.SubStr(str, location, int.MaxValue);
        }

        //-----------------------------------------------------------------------
        public void LinesToZip(List<string> lines, string zipFilePath, string compressedFileName)
        {
            // The temporary file takes the entry name, because the zip entry below is named after
            // the file being added.
            string tempPath = Path.GetTempPath() + compressedFileName;
            Encoding encoding = System.Text.Encoding.GetEncoding("ISO-8859-7");
            // ISO-8859-7 is the Greek single-byte encoding; LinesFromZip reads with the same
            // encoding so Greek text round-trips.
            StreamWriter streamWriter = new StreamWriter(tempPath, false, encoding);
            foreach (string line in lines)
            {
                streamWriter.WriteLine(line);
            }
            streamWriter.Close();

            string dirPath = Path.GetDirectoryName(zipFilePath);
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }

            using (ZipFile zip = new ZipFile())
            {
                // The empty directory path places the entry at the zip's root, which is where
                // LinesFromZip looks for it by its bare name.
                zip.AddFile(tempPath, string.Empty);
                zip.Save(zipFilePath);
            }
            File.Delete(tempPath);
        }

        /// <summary>
        /// Extracts the named entry into the temp folder, reads it line by line in ISO-8859-7 and
        /// deletes the extracted file; returns null when no entry has exactly that name.
        /// </summary>
        public List<string> LinesFromZip(string zipFileName, string compressedFileName)
        {
            string tempPath = Path.GetTempPath();

            bool foundEntry = false;
            using (ZipFile zip = ZipFile.Read(zipFileName))
            {
                foreach(ZipEntry entry in zip)
                {
                    if (entry.FileName == compressedFileName)
                    {
                        // The entry is extracted under its own name, which is why the path below
                        // is the temp folder plus compressedFileName.
                        entry.Extract(tempPath);
                        foundEntry = true;
                        break;
                    }
                }
            }
            if (!foundEntry)
            {
                return null;
            }

            List<string> lines = new List<string>();
            Encoding encoding = System.Text.Encoding.GetEncoding("ISO-8859-7");
            // Path.GetTempPath ends with a separator, so this path has a doubled backslash, which
            // Windows accepts.
            StreamReader sr = new StreamReader(tempPath + "\\" + compressedFileName, encoding);
            while (!sr.EndOfStream)
            {
                string line = sr.ReadLine();
                lines.Add(line);
            }
            sr.Close();
            File.Delete(tempPath + "\\" + compressedFileName);

            return lines;
        }

        //-----------------------------------------------------------------------
        public void LinesToReadableTxt(List<string> lines, bool is_tim)
        {
            // The lines are converted here, so callers pass the raw fixed-width lines.
            lines = ConvertLinesToHumanReadable(lines);
            // The folder is not created here, unlike in LinesToZip, so it must already exist for
            // the write to succeed.
            string filepath = GetFilesFolder(is_tim) + "\\" + (is_tim ? "IL01.TXT" : "IL01_PIS.TXT");

            Encoding utf8 = Encoding.GetEncoding("UTF-8");
            StreamWriter streamWriter = new StreamWriter(filepath, false, utf8);
            foreach (string line in lines)
            {
                streamWriter.WriteLine(line);
            }
            streamWriter.Close();
        }
    }
}
