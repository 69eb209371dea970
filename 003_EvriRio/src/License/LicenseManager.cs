/*
 * Runs an offline code exchange. The program shows a challenge made from the serial number and a
 * random 12-bit number, and accepts an answer code that carries a new expiration date and a 12-bit
 * number. That number must equal the low 12 bits of Calc applied to the challenge's number. Both
 * codes are packed into a 40-bit LicenseEncoder buffer with a 4-bit checksum in bits 36-39,
 * scrambled with XorBuffer using the same fixed string, and rendered as letters. Each Parse method
 * undoes its Generate counterpart in reverse order.
 */
using System;
using System.Windows.Forms;

namespace EvriRio.License
{
    public class LicenseManager
    {
        /// <summary>
        /// Loops until a valid answer arrives or the user cancels; cancelling returns false and
        /// leaves newExpiration untouched. Each pass makes a fresh random number, so an answer
        /// computed for an earlier challenge fails the 12-bit match.
        /// </summary>
        public static bool PerformUpgradeChallenge(QuarofenLicense license, ref DateTime newExpiration, Form ownerForm)
        {
            int number;
            string challenge;
            string letters;
            int random_answer;
            DateTime expiration;
            while (true)
            {
                //Κάνε user challenge
                number = 0;
                challenge = GenerateUserChallenge(license.SerialNumber, 1, out number);
                letters = string.Empty;
                if (!Quest.InputBox(
                    "Παρακαλώ δώστε την πρόκληση στον αντιπρόσωπο\r\n" +
                    "και εισάγετε την απάντηση (8 αγγλικά γράμματα ή αριθμοί)" +
                    "\r\n\r\nΠρόκληση: " + challenge,
                    ref letters, 10, ownerForm, false))
                    return false;
                //Πάρε την απάντηση
                random_answer = 0;
                // A badly formed code or a checksum mismatch reports "(a)". A well-formed answer
                // whose number does not match reports "(b)".
                if (!ParseCompassAnswer(letters, out random_answer, out expiration))
                    Quest.Inform("Εσφαλμένη απάντηση (a)", ownerForm);
                else
                {
                    //Η απάντηση έχει σωστή μορφή. Τώρα δες αν τα τελευταία 12 bit των συγκεκριμένων αριθμών είναι ίδια
                    int ans = LicenseManager.Calc(number) & 0xFFF;
                    int crr = random_answer & 0xFFF;
                    if (ans == crr) break;  //Τέλεια απάντηση!
                    Quest.Inform("Εσφαλμένη απάντηση (b)", ownerForm);
                }
            }
            // If the decoded date fields did not form a valid date, this is DateTime.MinValue,
            // because ParseCompassAnswer still returns true in that case.
            newExpiration = expiration;
            return true;
        }

        public static string GenerateUserChallenge(int serial_num, int reason_to_call, out int random_num)
        {
            LicenseEncoder enc = new LicenseEncoder();
            Random r = new Random();
            // The 12-bit number is split into nibbles placed around the data: bits 0-3 hold the
            // high nibble, 4-16 the 13-bit serial, 17-20 the middle nibble, 21-28 the 8-bit reason
            // and 29-32 the low nibble. For example, 0xA5C stores 0xA, 0x5 and 0xC.
            random_num = r.Next() & 0xFFF; //12 bits
            //[RNDNUM]
            enc.SetNum(0, 4, (random_num >> 8) & 0xF);
            //[SERIAL]
            enc.SetNum(4, 13, serial_num);
            //[RNDNUM]
            enc.SetNum(17, 4, (random_num >> 4) & 0xF);
            //[REASON]
            enc.SetNum(21, 8, reason_to_call);
            //[RNDNUM]
            enc.SetNum(29, 4, (random_num) & 0xF);
            //[CHECKSUM] 4 bits checksum
            int checksum = enc.CalculateChecksum(36) & 0xF;
            // The checksum covers bits 0-35 and is stored before scrambling, so parsers must
            // unscramble before checking it.
            enc.SetNum(36, 4, checksum);
            //XOR Buffer (recursive bit xor)
            enc.XorBuffer("Example Software House");
            // The dash after the fourth character is only for display, since both parsers remove
            // dashes.
            return enc.ToLetters(40).Insert(4, "-");
        }

        public static bool ParseUserChallenge(string letters, out int serial_num, out int reason_to_call, out int random_num)
        {
            serial_num = 0; reason_to_call = 0; random_num = 0;
            // Normalises the input so that case, surrounding spaces and dashes do not affect
            // parsing.
            letters = letters.Trim().ToUpper().Replace("-", "");
            LicenseEncoder enc = new LicenseEncoder();
            if (!enc.FromLetters(letters)) return false;
            //XOR Buffer (recursive bit xor)
            enc.XorBuffer("Example Software House");
            //Υπολόγισε το checksum
            int checksum = enc.CalculateChecksum(36) & 0xF;
            int actual_checksum = enc.GetNum(36, 4);
            // A mismatch rejects mistyped codes, and the outputs stay zero.
            if (checksum != actual_checksum) return false;
            int rnd1, rnd2, rnd3;
            //[RNDNUM]
            rnd1 = enc.GetNum(0, 4);
            //[SERIAL]
            serial_num = enc.GetNum(4, 13);
            //[RNDNUM]
            rnd2 = enc.GetNum(17, 4);
            //[REASON]
            reason_to_call = enc.GetNum(21, 8);
            //[RNDNUM]
            rnd3 = enc.GetNum(29, 4);
            // Reassembles the nibbles: 0xA, 0x5 and 0xC give 2560 + 80 + 12 = 2652.
            random_num = (rnd1 << 8) + (rnd2 << 4) + rnd3;
            return true;
        }

        /// <summary>
        /// Layout: bits 0-3, 10-13 and 18-21 hold the number's nibbles. Bits 4-9 hold the year
        /// minus 2000 (6 bits, offsets 0-63), 14-17 the month and 22-26 the day, with the checksum
        /// at 36-39.
        /// </summary>
        public static string GenerateCompassAnswer(int random_answer, DateTime newExpiration)
        {
            LicenseEncoder enc = new LicenseEncoder();
            //RND
            enc.SetNum(0, 4, (random_answer >> 8) & 0xF);
            //EXPYEAR
            enc.SetNum(4, 6, newExpiration.Year - 2000);
            //RND
            enc.SetNum(10, 4, (random_answer >> 4) & 0xF);
            //MONTH
            enc.SetNum(14, 4, newExpiration.Month);
            //RND
            enc.SetNum(18, 4, (random_answer) & 0xF);
            //DAY
            enc.SetNum(22, 5, newExpiration.Day);
            //Compute 4 bits checksum
            int checksum = enc.CalculateChecksum(36) & 0xF;
            enc.SetNum(36, 4, checksum);
            //XOR Buffer (recursive bit xor)
            enc.XorBuffer("Example Software House");
            return enc.ToLetters(40).Insert(4, "-");
        }

        public static bool ParseCompassAnswer(string letters, out int random_answer, out DateTime newExpiration)
        {
            random_answer = 0; newExpiration = DateTime.MinValue;
            letters = letters.Trim().ToUpper().Replace("-", "");
            LicenseEncoder enc = new LicenseEncoder();
            if (!enc.FromLetters(letters)) return false;
            //XOR Buffer (recursive bit xor)
            enc.XorBuffer("Example Software House");
            //Υπολόγισε το checksum
            int checksum = enc.CalculateChecksum(36) & 0xF;
            int actual_checksum = enc.GetNum(36, 4);
            if (checksum != actual_checksum) return false;
            int rnd1, yy, rnd2, mm, rnd3, dd;
            //RND
            rnd1 = enc.GetNum(0, 4);
            //EXPYEAR
            yy = enc.GetNum(4, 6);
            //RND
            rnd2 = enc.GetNum(10, 4);
            //MONTH
            mm = enc.GetNum(14, 4);
            //RND
            rnd3 = enc.GetNum(18, 4);
            //DAY
            dd = enc.GetNum(22, 5);

            random_answer = (rnd1 << 8) + (rnd2 << 4) + rnd3;
            // Impossible combinations, such as month 0 or day 31 in a 30-day month, throw and are
            // turned into DateTime.MinValue. The method still returns true, so callers must test
            // for MinValue.
            try
            {
                newExpiration = new DateTime(2000 + yy, mm, dd);
            }
            catch
            {
                newExpiration = DateTime.MinValue;
            }
            return true;
        }

        /// <summary>
        /// Mixes the input into an int deterministically. Both seeds are derived from efoNum, zero
        /// seeds are replaced by 1, and each gets one multiply-and-carry step before they are
        /// combined. For input 0, m_z starts at 1 and becomes 18000. The arithmetic relies on C#'s
        /// default unchecked wrap-around.
        /// </summary>
        public static int Calc(int efoNum)
        {
            int m_z, m_w;
            m_z = (efoNum) + (int)1;
            m_w = 3141592 - (efoNum);
            if (m_z == 0) m_z = (int)1;
            if (m_w == 0) m_w = (int)1;
            m_w = 36969 * (int)(m_w & 0xFFFF) + (m_w >> 16);
            m_z = 18000 * (int)(m_z & 0xFFFF) + (m_z >> 16);
            return (Math.Abs((m_w << 16) + m_z));
        }

        /// <summary>
        /// Shows ten sample Calc input/output pairs in a message, then round-trips one challenge
        /// and one answer through their Generate and Parse methods. The parsed values are not
        /// checked or shown.
        /// </summary>
        public static void Test()
        {
            //Start testing
            string s = string.Empty;
            Random r = new Random();
            for (int i = 0; i < 10; i++)
            {
                int rnd1 = r.Next() & 0xFFFF;
                int rnd2 = LicenseManager.Calc(rnd1) & 0xFFFF;
                s += Cv.ToString(rnd1) + " -> " + Cv.ToString(rnd2) + "\r\n";
            }
            Quest.Inform(s, null);
            //Challenge
            int number = 0;
            string letters = LicenseManager.GenerateUserChallenge(666, 123, out number);
            int serial_num = 0; int reason_to_call = 0; int random_num = 0;
            LicenseManager.ParseUserChallenge(letters, out serial_num, out reason_to_call, out random_num);
            //Answer
            letters = LicenseManager.GenerateCompassAnswer(555, new DateTime(2012, 12, 31));
            int random_answer = 0; DateTime newExpiration = DateTime.MinValue;
            LicenseManager.ParseCompassAnswer(letters, out random_answer, out newExpiration);
        }

    }
}
