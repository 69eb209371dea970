using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace EvriRio
{
    /// <summary>
    /// Sequential reader for dBase files. Text is decoded with code page 737, and records marked as
    /// deleted are skipped.
    /// </summary>
    public class DbfReader
    {
        System.IO.FileStream fs;
        Encoding encoding = Encoding.GetEncoding(737);
        List<DbfField> fields = new List<DbfField>();
        int recordsInFile;
        int bytesInHeader;
        int recordLength;
        byte[] buffer = new byte[1024];

        public List<DbfField> Fields
        {
            get { return fields; }
        }

        public int RecordsCount
        {
            get { return recordsInFile; }
        }

        public void Open(string fileName)
        {
            // FileShare.ReadWrite lets the file be read while another program has it open for
            // writing.
            fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            readDbfHeader();
        }

        void readDbfHeader()
        {
            const int RECORD_HEADER_ID = 13;

            int recHeaderLen = 32;
            int fldDescHeaderLen = 32;

            fs.Seek(0, SeekOrigin.Begin);
            if (fs.Read(buffer, 0, recHeaderLen) != recHeaderLen)
                throw new Exception("DbfReader: corruption detected!");

            // Little-endian header fields: a 32-bit record count at offset 4, a 16-bit header size
            // at 8 and a 16-bit record length at 10. For example, bytes 10–11 of 0x2C,0x01 give a
            // record length of 300.
            recordsInFile = buffer[4] | (buffer[5] << 8) | (buffer[6] << 16) | (buffer[7] << 24);
            bytesInHeader = buffer[8] | (buffer[9] << 8);
            recordLength = buffer[10] | (buffer[11] << 8);

            while (true)
            {
                if (fs.Read(buffer, 0, 1) != 1)
                    throw new Exception("DbfReader: corruption detected!");
                // Byte 13 ends the field list. Any other first byte starts a 32-byte field
                // descriptor.
                if (buffer[0] == RECORD_HEADER_ID)
                    break;
                if (fs.Read(buffer, 1, fldDescHeaderLen - 1) != fldDescHeaderLen - 1)
                    throw new Exception("DbfReader: corruption detected!");
                DbfField f = new DbfField();
                f.Name = encoding.GetString(buffer, 0, 11);
                f.Type = (char)buffer[11];
                f.Len = buffer[16];
                f.Decimals = buffer[17];
                fields.Add(f);
                // For character fields the decimals byte is used as the high byte of the length,
                // so lengths above 255 fit. For example, Len 44 with Decimals 1 gives 300.
                if (f.Type == 'C')
                    f.Len = f.Len + (f.Decimals << 8);
                if (f.Name.IndexOf("\0") != -1)
                    f.Name = f.Name.Substring(0, f.Name.IndexOf("\0"));
                QuarofenLog.Debug(f.Name + " " + f.Type + " (" + f.Len + "," + f.Decimals + ")");
            }

            fs.Seek(bytesInHeader, SeekOrigin.Begin);
        }

        public IModel Read()
        {
            if (fs == null)
                return null;
            // The buffer grows to one full record. The decode below reads the whole buffer, so
            // field offsets depend on the buffer starting at record byte 0.
            if (buffer.Length < recordLength)
                buffer = new byte[recordLength];

            while (true)
            {
                int cnt = fs.Read(buffer, 0, recordLength);
                // End of data is either no bytes left or a lone 0x1A end-of-file marker.
                if (cnt == 0 || ((cnt == 1) && buffer[0] == 26))
                    return null;
                if (cnt != recordLength)
                    throw new Exception("DbfReader: corruption detected!");
                // A leading '*' marks a deleted record, so it is skipped.
                if (buffer[0] == (byte)'*')
                    continue;
                break;
            }

            IModel m = new ModelBase();
            string s = encoding.GetString(buffer);
            // Position 0 is the deletion flag, so field data starts at 1 and fields follow in
            // header order.
            int pos = 1;
            foreach (DbfField f in fields)
            {
                object fldVal = null;
                if (f.Type == 'C')
                {
                    string sss = s.Substring(pos, f.Len);
                    if (sss.IndexOf("\0") != -1)
                        sss = sss.Substring(0, sss.IndexOf("\0"));
                    pos += f.Len;
                    fldVal = sss.TrimEnd();
                }
                else if (f.Type == 'N')
                {
                    string ss = s.Substring(pos, f.Len);
                    if (f.Decimals == 0)
                    {
                        fldVal = Cv.ToInteger(ss);
                    }
                    else
                    {
                        fldVal = Cv.ToDecimal(ss);
                    }
                    pos += f.Len;
                }
                else if (f.Type == 'L')
                {
                    string ss = s.Substring(pos, 1);
                    ++pos;
                    fldVal = (ss == "y" || ss == "Y" || ss == "t" || ss == "T");
                }
                else if (f.Type == 'D')
                {
                    // Dates are stored as 8 characters, YYYYMMDD. A blank date produces zero
                    // parts, which DateTime rejects with an exception.
                    string ss = s.Substring(pos, 8); pos += 8;
                    string year = ss.Substring(0, 4);
                    string month = ss.Substring(4, 2);
                    string day = ss.Substring(6, 2);
                    fldVal = new DateTime(Cv.ToInteger(year), Cv.ToInteger(month), Cv.ToInteger(day));
                }
                else
                    throw new Exception("Cannot parse field type " + f.Type);
                m[f.Name] = fldVal;
            }

            return m;
        }

        public void Close()
        {
            if (fs != null)
                fs.Close();
            fs = null;
        }

        public static ModelList LoadAll(string fileName)
        {
            ModelList l = new ModelList();
            DbfReader dbfr = new DbfReader();
            dbfr.Open(fileName);
            IModel idbf = dbfr.Read();
            while (idbf != null)
            {
                l.Add(idbf);
                idbf = dbfr.Read();
            }
            dbfr.Close();
            return l;
        }
    }

    public class DbfField
    {
        public string Name;
        public char Type;
        public int Len;
        public int Decimals;
    }
}
