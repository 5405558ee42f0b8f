/*
 * Stores a non-negative value as a fixed array of 32-bit words, least significant word first,
 * sized from maxLength when each instance is made. Bit operations address word bitNum/32 and bit
 * bitNum%32 within it. Or and xor build a new value word by word, and equality compares word by
 * word, reading missing words as zero. Storing a non-zero word past the array throws
 * ArithmeticException instead of dropping bits, and changing maxLength affects only instances made
 * afterwards.
 */
using System;
using System.Text;

/// <summary>
/// A non-negative whole number of up to maxLength 32-bit words, used by Graph as a set of flags (one bit
/// per hub index). Only what Graph needs: bits, or, xor and value equality.
/// </summary>
public class BigInteger
{
    /// <summary>
    /// The number of 32-bit words every new BigInteger holds; a bit beyond them cannot be set.
    /// </summary>
    public static int maxLength = 70;

    readonly uint[] data;

    public BigInteger()
    {
        // Math.Max keeps at least one word even when maxLength is zero or negative, so data[0]
        // always exists.
        data = new uint[Math.Max(1, maxLength)];
    }

    public BigInteger(BigInteger other) : this()
    {
        // Only the overlapping words are copied; other may be longer if maxLength shrank since it
        // was made, and its extra words are accepted only when zero.
        int n = Math.Min(data.Length, other.data.Length);
        Array.Copy(other.data, data, n);
        for (int i = n; i < other.data.Length; i++)
        {
            if (other.data[i] != 0)
            {
                throw new ArithmeticException("BigInteger: value does not fit in maxLength words");
            }
        }
    }

    public BigInteger(long value) : this()
    {
        if (value < 0)
        {
            throw new ArgumentOutOfRangeException("value", value, "BigInteger holds non-negative values only");
        }
        // The low 32 bits go to word 0 and the high 32 bits to word 1, e.g. 0x100000005 gives
        // data[0]=5 and data[1]=1; with a one-word array, any value of 2^32 or more throws.
        data[0] = (uint)(value & 0xFFFFFFFF);
        if (data.Length > 1)
        {
            data[1] = (uint)(value >> 32);
        }
        else if ((value >> 32) != 0)
        {
            throw new ArithmeticException("BigInteger: value does not fit in maxLength words");
        }
    }

    public static implicit operator BigInteger(int value)
    {
        return new BigInteger((long)value);
    }

    /// <summary>
    /// The number of bits up to and including the highest set bit (0 for zero), e.g. 5 (101b) gives 3.
    /// </summary>
    public int bitCount()
    {
        for (int w = data.Length - 1; w >= 0; w--)
        {
            uint word = data[w];
            if (word != 0)
            {
                int bits = 0;
                while (word != 0)
                {
                    bits++;
                    word >>= 1;
                }
                // For example, word 1 holding 6 (110b) gives 32 + 3 = 35.
                return w * 32 + bits;
            }
        }
        return 0;
    }

    public void setBit(uint bitNum)
    {
        // bitNum >> 5 picks the word and bitNum & 31 the bit inside it, so bit 37 is bit 5 of word
        // 1.
        int word = (int)(bitNum >> 5);
        if (word >= data.Length)
        {
            throw new ArithmeticException("BigInteger.setBit: bit " + bitNum + " is beyond " + (data.Length * 32) + " bits");
        }
        data[word] |= 1u << (int)(bitNum & 31);
    }

    public void unsetBit(uint bitNum)
    {
        int word = (int)(bitNum >> 5);
        // Clearing a bit beyond the array does nothing, because such a bit already reads as unset
        // in isBitSet.
        if (word < data.Length)
        {
            data[word] &= ~(1u << (int)(bitNum & 31));
        }
    }

    public bool isBitSet(uint bitNum)
    {
        int word = (int)(bitNum >> 5);
        if (word >= data.Length)
        {
            return false;
        }
        return (data[word] & (1u << (int)(bitNum & 31))) != 0;
    }

    public static BigInteger operator |(BigInteger a, BigInteger b)
    {
        return Combine(a, b, false);
    }

    public static BigInteger operator ^(BigInteger a, BigInteger b)
    {
        return Combine(a, b, true);
    }

    static BigInteger Combine(BigInteger a, BigInteger b, bool xor)
    {
        var result = new BigInteger();
        // The loop covers the longer operand, so a non-zero word the new result cannot hold throws
        // instead of being lost; the result always has the current maxLength words.
        int n = Math.Max(a.data.Length, b.data.Length);
        for (int i = 0; i < n; i++)
        {
            uint x = i < a.data.Length ? a.data[i] : 0;
            uint y = i < b.data.Length ? b.data[i] : 0;
            uint v = xor ? x ^ y : x | y;
            if (i < result.data.Length)
            {
                result.data[i] = v;
            }
            else if (v != 0)
            {
                throw new ArithmeticException("BigInteger: result does not fit in maxLength words");
            }
        }
        return result;
    }

    public static bool operator ==(BigInteger a, BigInteger b)
    {
        if (ReferenceEquals(a, b)) return true;
        if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;

        // Words that exist in only one operand are compared against zero, so values of different
        // lengths are equal when their extra words are all zero.
        int n = Math.Max(a.data.Length, b.data.Length);
        for (int i = 0; i < n; i++)
        {
            uint x = i < a.data.Length ? a.data[i] : 0;
            uint y = i < b.data.Length ? b.data[i] : 0;
            if (x != y) return false;
        }
        return true;
    }

    public static bool operator !=(BigInteger a, BigInteger b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        var other = obj as BigInteger;
        return !ReferenceEquals(other, null) && this == other;
    }

    public override int GetHashCode()
    {
        // Only the words up to the highest non-zero one count, so equal values hash alike whatever their length.
        int top = data.Length - 1;
        while (top > 0 && data[top] == 0) top--;
        uint hash = 17;
        for (int i = 0; i <= top; i++)
        {
            hash = hash * 31 + data[i];
        }
        return (int)hash;
    }

    /// <summary>
    /// Hexadecimal, most significant word first.
    /// </summary>
    public override string ToString()
    {
        var sb = new StringBuilder();
        bool started = false;
        for (int i = data.Length - 1; i >= 0; i--)
        {
            // Leading zero words are skipped, but word 0 always prints, so zero gives "0"; every
            // word after the first printed one is padded to eight digits, e.g. words {5, 1} give
            // "100000005".
            if (!started && data[i] == 0 && i > 0) continue;
            sb.Append(started ? data[i].ToString("X8") : data[i].ToString("X"));
            started = true;
        }
        return sb.ToString();
    }
}
