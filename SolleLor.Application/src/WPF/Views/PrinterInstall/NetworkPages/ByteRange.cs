/*
 * Represents an inclusive range of byte values, built from two bounds or parsed from text such as
 * "7" or "10-12". It can count the values, enumerate them in ascending order and print itself back
 * in the same text form that Parse accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolleLor.Application.WPF.Views.PrinterInstall.NetworkPages
{
    public class ByteRange
    {
        /// <summary>
        /// Both bounds are inclusive, so min equal to max is allowed and describes a single value;
        /// min above max throws ArgumentException.
        /// </summary>
        public ByteRange(byte min, byte max)
        {
            if (min > max)
            {
                throw new ArgumentException($"Minimum value cannot exceed maximum. Min={min}, Max={max}");
            }

            Min = min;
            Max = max;
        }

        public bool IsSingleValue => Min == Max;
        public byte Max { get; }
        public byte Min { get; }

        /// <summary>
        /// A string without '-' is read as one value, so "7" gives 7-7. Otherwise only the first
        /// two pieces of the split are read, so "3-9-12" gives 3-9, while "-5" fails because the
        /// first piece is empty. A null string fails at IndexOf, outside both try blocks, so that
        /// exception is not wrapped.
        /// </summary>
        public static ByteRange Parse(string byteString)
        {
            if (byteString.IndexOf('-') < 0)
            {
                try
                {
                    var parsed = byte.Parse(byteString);
                    return new ByteRange(parsed, parsed);
                }
                catch (Exception ex)
                {
                    throw new FormatException("Byte string was not in proper format", ex);
                }
            }

            try
            {
                var split = byteString.Split('-');
                var min = byte.Parse(split[0]);
                var max = byte.Parse(split[1]);
                // This FormatException is caught by the handler below and wrapped in a second
                // FormatException, so callers see its text only as the inner exception.
                if (min > max)
                {
                    throw new FormatException($"Minimum value cannot exceed maximum. Min={min}, Max={max}");
                }

                return new ByteRange(min, max);
            }
            catch (Exception ex)
            {
                throw new FormatException("Could not parse bytes from string.", ex);
            }
        }

        /// <summary>
        /// Counted as int because the full range 0-255 holds 256 values, one more than a byte can
        /// store; 10-12 gives 3.
        /// </summary>
        public int ByteCount()
        {
            return (Max - Min) + 1;
        }

        public IEnumerable<byte> EnumBytes()
        {
            // Every generated int lies between Min and Max, so Convert.ToByte cannot overflow;
            // 10-12 yields 10, 11, 12.
            return Enumerable.Range(Min, ByteCount()).Select(i => Convert.ToByte(i));
        }

        public override string ToString() => IsSingleValue ? Min.ToString() : $"{Min}-{Max}";
    }
}
