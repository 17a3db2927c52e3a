/*
 * Holds the IP ranges from a comma-separated list; Select is deferred, so each enumeration of
 * Segments parses the text again into fresh IpRange objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolleLor.Application.WPF
{
    public class IpAddressCollection
    {
        public IpAddressCollection(IEnumerable<IpRange> segments)
        {
            Segments = segments;
        }

        public IEnumerable<IpRange> Segments { get; }

        public static IpAddressCollection Parse(string source)
        {
            return new IpAddressCollection(source.Split(',').Select(seg => IpRange.Parse(seg)));
        }
    }
}
