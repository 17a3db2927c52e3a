/*
 * Describes an IPv4 address range as four independent per-byte ranges and walks through it one
 * address at a time. A range is built either from text, with one byte range per dotted part, or
 * from a host address and subnet mask. In the subnet case the last byte leaves out the network and
 * broadcast values. GetNext keeps the last address it handed out and advances it like an odometer:
 * the fourth byte changes fastest and carries move left. HasNext compares that same stored address
 * with the byte maxima, and RangeCount gives the total number of addresses for progress reporting.
 */
using System;
using System.Net;
using SolleLor.Application.WPF.Views.PrinterInstall.NetworkPages;

namespace SolleLor.Application.WPF
{
    public class IpRange
    {
        /// <summary>
        /// Makes the read-advance-store in GetNext atomic, so two concurrent calls cannot both
        /// advance from the same previous address.
        /// </summary>
        private object EnumLock { get; } = new object();

        public IpRange(ByteRange range1, ByteRange range2, ByteRange range3, ByteRange range4)
        {
            Range1 = range1;
            Range2 = range2;
            Range3 = range3;
            Range4 = range4;
        }

        public ByteRange Range1 { get; }
        public ByteRange Range2 { get; }
        public ByteRange Range3 { get; }
        public ByteRange Range4 { get; }

        /// <summary>
        /// Null until the first GetNext call; afterwards it holds the most recent address returned
        /// and is the only enumeration state.
        /// </summary>
        private IPAddress LastAddress { get; set; }

        public static IpRange FromSubnet(IPAddress hostId, IPAddress subnetMask)
        {
            var ipBytes = hostId.GetAddressBytes();
            var maskBytes = subnetMask.GetAddressBytes();

            var range1 = GetByteRange(ipBytes[0], maskBytes[0], restrictBroadcast: false);
            var range2 = GetByteRange(ipBytes[1], maskBytes[1], restrictBroadcast: false);
            var range3 = GetByteRange(ipBytes[2], maskBytes[2], restrictBroadcast: false);
            var range4 = GetByteRange(ipBytes[3], maskBytes[3], restrictBroadcast: true);

            return new IpRange(range1, range2, range3, range4);
        }

        public static IpRange Parse(string ipString)
        {
            // Expects four dot-separated parts; fewer parts throw IndexOutOfRangeException, and
            // any parts after the fourth are ignored.
            var parts = ipString.Split('.');

            var range1 = ByteRange.Parse(parts[0]);
            var range2 = ByteRange.Parse(parts[1]);
            var range3 = ByteRange.Parse(parts[2]);
            var range4 = ByteRange.Parse(parts[3]);

            return new IpRange(range1, range2, range3, range4);
        }

        public IPAddress GetNext()
        {
            // Let's protect our state from being written to in parallel
            lock (this.EnumLock)
            {
                if (this.LastAddress == null)
                {
                    // The first call returns the lowest address, built from each byte's minimum.
                    this.LastAddress = new IPAddress(new[] { this.Range1.Min, this.Range2.Min, this.Range3.Min, this.Range4.Min });
                    return this.LastAddress;
                }

                var addressBytes = this.LastAddress.GetAddressBytes();

                byte byte1, byte2, byte3, byte4;

                // Byte 4
                var overflow1 = false;
                // A single-value byte cannot advance, so it keeps its value and always carries
                // into the byte to its left.
                if (this.Range4.IsSingleValue)
                {
                    byte4 = addressBytes[3];
                    overflow1 = true; // by definition we must
                }
                else if (addressBytes[3] == this.Range4.Max)
                {
                    // Either it maxed out the range or if it's a single value it must also reset
                    byte4 = this.Range4.Min;
                    overflow1 = true;
                }
                else
                {
                    byte4 = (byte)(addressBytes[3] + 1);
                }

                // Byte 3
                var overflow2 = false;
                // Bytes three to one follow the same rule, but each moves only when the byte to
                // its right carried; otherwise it is copied from the last address.
                if (overflow1)
                {
                    // Range3
                    if (this.Range3.IsSingleValue)
                    {
                        byte3 = addressBytes[2];
                        overflow2 = true;
                    }
                    else if (addressBytes[2] == this.Range3.Max)
                    {
                        // Either it maxed out the range or if it's a single value it must also reset
                        byte3 = this.Range3.Min;
                        overflow2 = true;
                    }
                    else
                    {
                        byte3 = (byte)(addressBytes[2] + 1);
                    }
                }
                else
                {
                    byte3 = addressBytes[2];
                }

                // Byte 2
                var overflow3 = false;
                if (overflow2)
                {
                    // Range2
                    if (this.Range2.IsSingleValue)
                    {
                        byte2 = addressBytes[1];
                        overflow3 = true;
                    }
                    else if (addressBytes[1] == this.Range2.Max)
                    {
                        // Either it maxed out the range or if it's a single value it must also reset
                        byte2 = this.Range2.Min;
                        overflow3 = true;
                    }
                    else
                    {
                        byte2 = (byte)(addressBytes[1] + 1);
                    }
                }
                else
                {
                    byte2 = addressBytes[1];
                }

                // Byte 1
                if (overflow3)
                {
                    // Range1
                    if (this.Range1.IsSingleValue)
                    {
                        // A carry out of the first byte is dropped, so after the last address
                        // GetNext starts over at the range minimum; callers use HasNext to stop.
                        byte1 = addressBytes[0]; // can't increment it
                    }
                    else if (addressBytes[0] == this.Range1.Max)
                    {
                        // Either it maxed out the range or if it's a single value it must also reset
                        byte1 = this.Range1.Min;
                    }
                    else
                    {
                        byte1 = (byte)(addressBytes[0] + 1);
                    }
                }
                else
                {
                    byte1 = addressBytes[0];
                }

                this.LastAddress = new IPAddress(new[] { byte1, byte2, byte3, byte4 });

                return this.LastAddress;
            }
        }

        public bool HasNext()
        {
            // Precondition for enumeration
            if (LastAddress == null)
            {
                return true;
            }

            var bytes = LastAddress.GetAddressBytes();

            return bytes[0] < Range1.Max || bytes[1] < Range2.Max || bytes[2] < Range3.Max || bytes[3] < Range4.Max;
        }

        /// <summary>
        /// Multiplies the four per-byte counts as long, because a product of four counts up to 256
        /// can exceed int; counts of 1, 1, 1 and 254 give 254.
        /// </summary>
        public long RangeCount() => (long)Range1.ByteCount() * (long)Range2.ByteCount() * (long)Range3.ByteCount() * (long)Range4.ByteCount();

        public override string ToString()
        {
            return $"{Range1}.{Range2}.{Range3}.{Range4}";
        }

        /// <summary>
        /// The mask's 1 bits keep the host's network part: AND clears the host bits to give the
        /// lowest value, and OR with the inverted mask sets them to give the highest. Example: host
        /// byte 37 with mask byte 0 gives 0 and 255, and with restrictBroadcast that becomes 1 and
        /// 254.
        /// </summary>
        private static ByteRange GetByteRange(byte hostByte, byte maskByte, bool restrictBroadcast)
        {
            // AND to get the lowest address in range, OR to get the highest
            // http://en.wikipedia.org/wiki/Subnet
            var min = (byte)(hostByte & maskByte);
            // ~maskByte is an int with its high bits set; the cast back to byte keeps only the low
            // eight bits, so 37 | ~0 becomes 255.
            var max = (byte)(hostByte | ~maskByte);

            if (restrictBroadcast)
            {
                ++min; // we don't want to scan the network (lowest address)
                --max; // we don't want to scan the broadcast (highest address)
            }

            return new ByteRange(min, max);
        }
    }
}
