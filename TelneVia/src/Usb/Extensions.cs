/*
 * Converts between byte arrays and numbers in big-endian order on any host, and edits bit fields
 * and flag enums. On little-endian hosts the readers pass a reversed copy of the bytes they need
 * to BitConverter at index 0. InsertBytes does the opposite and reverses number bytes before
 * writing them. Bit ranges are given by their highest and lowest bit number, both included.
 */
using System;
using System.Linq;
using System.Text;

namespace TelneVia.Usb
{
    //https://docs.microsoft.com/en-us/dotnet/api/system.bitconverter?redirectedfrom=MSDN&view=netframework-4.7.2
    public static class Extensions
    {
        /// <summary>
        /// Returns a reversed copy of len bytes taken from start, leaving b unchanged; {0x12,0x34}
        /// at start 0 with len 2 gives {0x34,0x12}.
        /// </summary>
        public static byte[] Reverse(byte[] b, int start, int len)
        {
            byte[] temp = new byte[len];
            for (int i = 0; i < len; i++)
                temp[i] = b[start+i];

            return temp.Reverse().ToArray();
        }
        public static Boolean ToBoolean(this byte[] b, int startIndex = 0)
        {
            return BitConverter.ToBoolean(b, startIndex);
        }
        public static Int16 ToInt16(this byte[] b, int startIndex = 0)
        {
            // The reversed copy starts at index 0, hence the index reset; {0x12,0x34} then reads
            // as 0x1234.
            if (BitConverter.IsLittleEndian)
            {
                b = Reverse(b, startIndex, 2);
                startIndex = 0;
            }
            return BitConverter.ToInt16(b, startIndex);
        }
        public static UInt16 ToUInt16(this byte[] b, int startIndex = 0)
        {
            if (BitConverter.IsLittleEndian)
            {
                b = Reverse(b, startIndex, 2);
                startIndex = 0;
            }
            return BitConverter.ToUInt16(b, startIndex);
        }
        public static Int32 ToInt32(this byte[] b, int startIndex = 0)
        {
            if (BitConverter.IsLittleEndian)
            {
                b = Reverse(b, startIndex, 4);
                startIndex = 0;
            }
            return BitConverter.ToInt32(b, startIndex);
        }
        public static UInt32 ToUInt32(this byte[] b, int startIndex = 0)
        {
            if (BitConverter.IsLittleEndian)
            {
                b = Reverse(b, startIndex, 4);
                startIndex = 0;
            }
            return BitConverter.ToUInt32(b, startIndex);
        }
        /// <summary>
        /// Reads as many bytes as the enum's underlying type holds, big-endian like the other
        /// readers; further bytes after them are left alone.
        /// </summary>
        public static T ToEnum<T>(this byte[] b, int startIndex = 0)
        {
            if (BitConverter.IsLittleEndian)
            {
                // Only as many bytes as the underlying type holds are reversed, for example 2 for
                // an enum backed by ushort.
                int len = System.Runtime.InteropServices.Marshal.SizeOf(Enum.GetUnderlyingType(typeof(T)));
                b = Reverse(b, startIndex, len);
                startIndex = 0;
            }
            switch (Type.GetTypeCode(Enum.GetUnderlyingType(typeof(T))))
            {
                case TypeCode.Byte: return (T)(object)b[startIndex];
                case TypeCode.Int16: return (T)(object)BitConverter.ToInt16(b, startIndex);
                case TypeCode.UInt16: return (T)(object)BitConverter.ToUInt16(b, startIndex);
                case TypeCode.Int32: return (T)(object)BitConverter.ToInt32(b, startIndex);
                case TypeCode.UInt32: return (T)(object)BitConverter.ToUInt32(b, startIndex);
                default:
                    {
                        throw new InvalidOperationException("Invalid object type. only numbers are valid: " + typeof(T).ToString());
                    }
            }
        }
        public static void InsertBytes(this byte[] b, object obj, int startIndex = 0)
        {
            byte[] i;
            switch (Type.GetTypeCode(obj.GetType()))
            {
                case TypeCode.Object:
                    {
                        try
                        {
                            i = (byte[])obj;
                        }
                        catch(InvalidCastException)
                        {
                            throw new InvalidOperationException("Invalid object type. only numbers or byte[] are valid: " + obj.GetType().ToString());                        
                        }
                        break;
                    }
                case TypeCode.Byte: i = new byte[] { (byte)obj }; break;
                case TypeCode.Int16: i = BitConverter.GetBytes((Int16)obj); break;
                case TypeCode.UInt16: i = BitConverter.GetBytes((UInt16)obj); break;
                case TypeCode.Int32: i = BitConverter.GetBytes((Int32)obj); break;
                case TypeCode.UInt32: i = BitConverter.GetBytes((UInt32)obj); break;
                default: throw new InvalidOperationException("Invalid object type. only numbers or byte[] are valid: " + obj.GetType().ToString());
            }

            // The reference check keeps a passed byte[] in its given order. Only newly made number
            // bytes are put big-endian, so UInt16 0x1234 is written as {0x12,0x34}.
            if (i != obj && i.Length > 1 && BitConverter.IsLittleEndian)
            {
                Array.Reverse(i);
            }

            for (int k = 0; k < i.Length; k++)
            {
                b[startIndex + k] = i[k];
            }
        }

        /// <summary>
        /// Keeps only the bits that some defined member sets: all member values are ORed into dest,
        /// and that mask is then ANDed with e. With members 0x1 and 0x4, the value 0x7 becomes 0x5,
        /// returned as enum T or converted to a number type.
        /// </summary>
        public static T ClearUnusedFlags<T>(this Enum e)
        {
            Type t = Enum.GetUnderlyingType(e.GetType());
            dynamic dest = Activator.CreateInstance(t);
            dynamic src = Convert.ChangeType(e, t);
            foreach(dynamic i in Enum.GetValues(e.GetType()))
            {
                dynamic j = Convert.ChangeType(i, t);
                dest |= j;
            }
            src &= dest;
            return (T)(typeof(T).IsEnum ? Enum.ToObject(typeof(T), src) : Convert.ChangeType(src, typeof(T)));
        }

        /// <summary>
        /// Returns bits start down to end, moved down to bit 0. The left shift by 31 - start drops
        /// the higher bits and the right shift drops the lower ones. For (7, 4) it shifts left by
        /// 24 and right by 28.
        /// </summary>
        public static UInt32 GetBitRange(this UInt32 i, int start, int end)
        {
            start = 31 - start;
            i = i << start;
            return i >> (start+end);
        }
        /// <summary>
        /// Writes obj into bits start down to end and keeps all other bits. For (7, 4) len is 4,
        /// the mask clears 0xF0, and a value 0x1F is cut to 0xF and placed as 0xF0.
        /// </summary>
        public static void SetBitRange(this ref UInt32 i, object obj, int start, int end)
        {
            int len = start - end + 1;
            UInt32 mask = (UInt32)Math.Pow(2, len)-1;
            mask = mask << end;
            mask = ~mask;
            i = i & mask;
            UInt32 val = Convert.ToUInt32(obj);
            val = val << (32 - len);
            val = val >> (32 - len);
            val = val << end;
            i = i | val;
        }
    }
}
