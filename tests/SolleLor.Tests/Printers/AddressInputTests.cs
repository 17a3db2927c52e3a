/*
 * Tests parsing of IP address range strings, building a range from an address and a subnet mask,
 * and validating a single static address field. Parse itself throws on none of the inputs shown;
 * errors surface only when Segments is enumerated. Each segment is walked with HasNext and
 * GetNext, and RangeCount gives how many addresses it holds.
 */
using System;
using System.Linq;
using System.Net;
using SolleLor.Application.ViewModel;
using SolleLor.Application.WPF;
using Xunit;

namespace SolleLor.Tests.Printers
{
    public class AddressInputTests
    {
        [Theory]
        [InlineData("192.168.1.10-12", "192.168.1.10 192.168.1.11 192.168.1.12")]
        [InlineData("10.0.0-1.254-255", "10.0.0.254 10.0.0.255 10.0.1.254 10.0.1.255")]
        [InlineData("127.0.0.5,127.0.0.7-8", "127.0.0.5 127.0.0.7 127.0.0.8")]
        public void A_range_string_lists_its_addresses_in_order(string range, string addresses)
        {
            var segments = IpAddressCollection.Parse(range).Segments.ToList();
            var listed = segments.SelectMany(s =>
            {
                var list = new System.Collections.Generic.List<string>();
                while (s.HasNext())
                {
                    list.Add(s.GetNext().ToString());
                }

                return list;
            });

            Assert.Equal(addresses, string.Join(" ", listed));
            Assert.Equal(addresses.Split(' ').Length, segments.Sum(s => s.RangeCount()));
        }

        [Fact]
        public void A_subnet_range_leaves_out_the_network_and_broadcast_addresses()
        {
            Assert.Equal("192.168.1.1-254", IpRange.FromSubnet(IPAddress.Parse("192.168.1.37"), IPAddress.Parse("255.255.255.0")).ToString());
            Assert.Equal("10.0-255.0-255.1-254", IpRange.FromSubnet(IPAddress.Parse("10.1.2.3"), IPAddress.Parse("255.0.0.0")).ToString());
        }

        /// <summary>
        /// Values out of range, reversed ranges and letters throw FormatException. Too few octets
        /// throws IndexOutOfRangeException instead.
        /// </summary>
        [Theory]
        [InlineData("1.2.3.256", typeof(FormatException))]
        [InlineData("1.2.3.20-10", typeof(FormatException))]
        [InlineData("1.2.x.4", typeof(FormatException))]
        [InlineData("1.2.3", typeof(IndexOutOfRangeException))]
        public void A_bad_range_string_is_refused_when_its_segments_are_read(string range, Type error)
        {
            var collection = IpAddressCollection.Parse(range);
            Assert.Throws(error, () => collection.Segments.ToList());
        }

        /// <summary>
        /// The text is kept as typed even when it is invalid. An empty field gives two errors in
        /// this order, EmptyInput then WrongSectionCount.
        /// </summary>
        [Theory]
        [InlineData("10.0.0.5", "10.0.0.5", "")]
        [InlineData("", "", "EmptyInput WrongSectionCount")]
        [InlineData("10.0.1", "10.0.1", "WrongSectionCount")]
        [InlineData("10.0.0.x", "10.0.0.x", "InvalidCharacter")]
        [InlineData("10.0.0.300", "10.0.0.300", "ParseError")]
        public void A_static_address_field_keeps_the_address_or_its_errors(string text, string shown, string errors)
        {
            var input = new StaticIpInput { IpAddressSetting = text };

            Assert.Equal(shown, input.IpAddressSetting);
            Assert.Equal(errors != "", input.HasErrors);
            // A null from GetErrors counts as no errors, which the valid row expects as an empty
            // string.
            var listed = input.GetErrors(nameof(StaticIpInput.IpAddressSetting))?.Cast<InputErrors>() ?? Enumerable.Empty<InputErrors>();
            Assert.Equal(errors, string.Join(" ", listed));
        }
    }
}
