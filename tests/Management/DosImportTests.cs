/*
 * Builds a small DOS installation out of dBase files in a temporary folder and runs the DOS import
 * over it, checking what lands in the root database. The test lets Tools.SelectCompany pick the
 * company from sysdata.dbf, hands the folder and root database to Importer's root import through
 * an ImportInfo, then reads back the user, their company right and the parameter edit rights. Dbf
 * writes each file byte by byte.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using EvriRio;
using global::Management.DosQuarofen;
using Tests.Gl;
using Xunit;

namespace Tests.Management
{
    public class DosImportTests
    {
        /// <summary>
        /// MA-10, Εισαγωγή από DOS: the company chosen from a DOS sysdata.dbf (Tools.SelectCompany),
        /// then the root mode (Systabl, Χρήστες) as ImporterUI runs it: users, their companies
        /// ("AR01" becomes "01") and the edit rights of SYSTABL (".f." bars a parameter).
        /// </summary>
        [Fact]
        public void ImportsTheRootTablesOfADosInstallation()
        {
            using (var ma = new Install())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                string dos = ma.Folder.FilesPath + "/dos";
                Directory.CreateDirectory(dos);
                // Rows give values in field order; the SYS row and the AR01 row leave
                // SelectCompany two records to choose between.
                Dbf(dos + "/sysdata.dbf", new[] { "SYSID:4", "COMPANY:30" }, new[] { "SYS", "" }, new[] { "AR01", "Παλιά Α.Ε." });
                Dbf(dos + "/USERDATA.dbf", new[] { "USERNAME:15", "PASSWORD:15", "MANAGEMENT:1" }, new[] { "ΓΙΩΡΓΟΣ", "123", "Ν" });
                Dbf(dos + "/USERCMP.dbf", new[] { "USERNAME:15", "SYSID:4" }, new[] { "ΓΙΩΡΓΟΣ", "AR01" });
                // P_VALID01 holds ".F." and P_VALID02 is blank, so the two edit rights asserted at
                // the end must come out different.
                Dbf(dos + "/SYSTABL.DBF", new[] { "P_CODE:3", "P_VALID01:3", "P_VALID02:3" }, new[] { "FPA", ".F.", "" });

                // SelectCompany fills sysdata by ref with the chosen record, whose COMPANY is read
                // just below.
                IModel sysdata = null;
                Assert.Equal("01", Tools.SelectCompany(dos, null, ref sysdata));
                Assert.Equal("Παλιά Α.Ε.", Cv.ToString(sysdata["COMPANY"]));

                var info = new ImportInfo { sourceRootDbfsPath = dos, rootDb = ma.Root };
                Quest.Progress("Εισαγωγή δεδομένων ριζικής περιοχής", new Importer(ma.Environment, info).ImportRootBackground, info, null);

                var user = (UserRec)ma.Root.Users.LoadRec("ΓΙΩΡΓΟΣ");
                Assert.Equal("123", user.Password);
                // The "Ν" in USERDATA's MANAGEMENT field comes in as the Administrator flag.
                Assert.True(user.Administrator);
                Assert.NotNull(ma.Root.UserCmps.LoadRec("ΓΙΩΡΓΟΣ", "01"));
                var rights = ma.Root.SysParamsEdits.LoadRec(QuarofenProgram.Em, "FPA");
                Assert.False(rights.EditGet(1));
                Assert.True(rights.EditGet(2));
            }
        }

        /// <summary>A dBase III file of character fields ("NAME:length"), Greek DOS text (737).</summary>
        internal static void Dbf(string path, string[] fields, params string[][] rows)
        {
            var names = fields.Select(f => f.Split(':')[0]).ToArray();
            var lengths = fields.Select(f => int.Parse(f.Split(':')[1])).ToArray();
            var bytes = new List<byte>();
            // Worked: sysdata's fields of 4 and 30 give a header of 32+64+2 = 98 bytes and records
            // of 1+34 = 35 bytes; the 2 counts the 13 and 0 written after the descriptors, the 1
            // the flag byte opening each record.
            int header = 32 + 32 * fields.Length + 2, record = 1 + lengths.Sum();
            var head = new byte[32];
            head[0] = 3; head[1] = 124; head[2] = 1; head[3] = 1;
            // Row count, header length and record length go at offsets 4, 8 and 10 in the
            // machine's byte order; the remaining header bytes stay zero.
            BitConverter.GetBytes(rows.Length).CopyTo(head, 4);
            BitConverter.GetBytes((short)header).CopyTo(head, 8);
            BitConverter.GetBytes((short)record).CopyTo(head, 10);
            bytes.AddRange(head);
            for (int i = 0; i < fields.Length; i++)
            {
                var field = new byte[32];
                // The name is written as ASCII into the descriptor's first bytes and the rest
                // stays zero; only the type and length are set beside it.
                Encoding.ASCII.GetBytes(names[i]).CopyTo(field, 0);
                field[11] = (byte)'C';
                field[16] = (byte)lengths[i];
                bytes.AddRange(field);
            }
            bytes.Add(13); bytes.Add(0);
            var dos = Encoding.GetEncoding(737);
            foreach (var row in rows)
            {
                // Each record opens with a blank as its not-deleted flag, then every value padded
                // with spaces to its field length.
                bytes.Add((byte)' ');
                for (int i = 0; i < fields.Length; i++) bytes.AddRange(dos.GetBytes(row[i].PadRight(lengths[i])));
            }
            bytes.Add(26);
            File.WriteAllBytes(path, bytes.ToArray());
        }
    }
}
