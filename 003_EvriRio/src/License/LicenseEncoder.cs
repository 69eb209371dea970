/*
 * Packs values into a fixed 200-entry bit buffer, one byte per bit, and converts it to letters of
 * a 32-symbol alphabet and back, five bits per letter. Callers write fields with SetNum or SetBool
 * at chosen bit offsets, may XOR the buffer with a key and take a 4-bit checksum, and then call
 * ToLetters. Reading runs the other way: FromLetters, then XorBuffer with the same key if one was
 * used, then GetNum.
 */
using System;
using System.Text;

namespace EvriRio.License {
  public class LicenseEncoder {
    byte[] bits = new byte[200];
    string symbols = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

    public bool GetBool(int bit_no) {
      if (bit_no >= 0 && bit_no < bits.Length) {
        return bits[bit_no] != 0;
      } else {
        return false;
      }
    }

    public void SetBool(int bit_no, bool value) {
      if (bit_no >= 0 && bit_no < bits.Length) {
        bits[bit_no] = (byte)(value ? 1 : 0);
      }
    }

    /// <summary>
    /// Reads bits most-significant first, so bits 1,0,1 from start_bit_no give 5; positions outside
    /// the buffer read as 0.
    /// </summary>
    public int GetNum(int start_bit_no, int bits_count) {
      int result = 0;
      for (int i = 0; i < bits_count; i++) {
        result = result << 1;
        if (GetBool(start_bit_no + i)) result = result | 1;
      }
      return result;
    }

    /// <summary>
    /// Stores the lowest bit of num at the last position and shifts right, so the order matches
    /// GetNum; bits of num above bits_count are dropped.
    /// </summary>
    public void SetNum(int start_bit_no, int bits_count, int num) {
      for (int i = bits_count - 1; i >= 0; i--) {
        bool bit = (num & 1) != 0;
        SetBool(start_bit_no + i, bit);
        num = num >> 1;
      }
    }

    public char EncodeFiveBits(int start_bit_no) {
      int num = GetNum(start_bit_no, 5);
      if (num < 0 || num > 31) throw new Exception("Five bits should give a value of 0..31");
      if (symbols.Length != 32) throw new Exception("Symbols should have a count of 32");
      return symbols[num];
    }

    public bool DecodeFiveBits(char symbol, int start_bit_no) {
      int num = symbols.IndexOf(symbol);
      if (num == -1) return false;
      SetNum(start_bit_no, 5, num);
      return true;
    }

    /// <summary>
    /// Rounds the bit count up to a multiple of five, e.g. 12 becomes 15 and yields three letters.
    /// </summary>
    public string ToLetters(int bits_to_encode) {
      while (bits_to_encode % 5 != 0) bits_to_encode++;
      int start_bit_no = 0;
      string letters = "";
      while (start_bit_no < bits_to_encode) {
        letters += EncodeFiveBits(start_bit_no).ToString();
        start_bit_no += 5;
      }
      return letters;
    }

    public bool FromLetters(string letters) {
      // Clears the buffer first so bits the letters don't cover read as 0; on an unknown symbol it
      // returns false with the earlier letters already decoded.
      Array.Clear(bits, 0, bits.Length);
      int start_bit_no = 0;
      foreach (char c in letters) {
        if (!DecodeFiveBits(c, start_bit_no)) return false;
        start_bit_no += 5;
      }
      return true;
    }

    public void XorBuffer(string encryption_key) {
      byte[] key_bytes = Encoding.UTF8.GetBytes(encryption_key);
      for (int i = 0; i < bits.Length; i++) {
        // Only the lowest bit of each key byte is used, cycling through the key.
        byte key_bit = (byte)(key_bytes[i % key_bytes.Length] & 0x1);
        bits[i] ^= key_bit;
      }
    }

    /// <summary>
    /// XORs consecutive 4-bit groups read most-significant first; a trailing short group is XORed
    /// as it is, e.g. bits 1011 01 give 11 ^ 1 = 10.
    /// </summary>
    public byte CalculateChecksum(int bits_count) {
      byte checksum = 0;
      int bit_no = 0;
      byte int4 = 0;
      while (bit_no < bits_count) {
        int4 = (byte)(int4 << 1);
        if (GetBool(bit_no)) int4 = (byte)(int4 | 1);
        bit_no++;
        if (bit_no % 4 == 0) {
          checksum = (byte)(checksum ^ int4);
          int4 = 0;
        }
      }
      if (bit_no % 4 != 0) checksum = (byte)(checksum ^ int4);
      return checksum;
    }
  }
}
