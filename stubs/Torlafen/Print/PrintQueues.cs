// Stand-in for the maker's printer SDK (Torlafen.Print): the Windows print queues as the SDK sees them.
using System;
using System.Linq;
using System.Net;
using System.Collections.Generic;
using Torlafen.Common.Logging;
using Torlafen.SystemPrinter.Windows;

namespace Torlafen.Print
{
    /// <summary>One Windows print queue.</summary>
    public class PrintQueueInfo
    {
        internal PrintQueueInfo(string queueName, string portAddress, uint attributes)
        {
            QueueName = queueName;
            PortAddress = portAddress;
            Attributes = attributes;
        }

        public string QueueName { get; }
        internal string PortAddress { get; }
        internal uint Attributes { get; set; }
    }

    /// <summary>A print queue that belongs to a printer.</summary>
    public class PrintQueueInstance
    {
        internal PrintQueueInstance(PrintQueueInfo instance)
        {
            Instance = instance;
        }

        public PrintQueueInfo Instance { get; }

        public override string ToString() => $"{Instance.QueueName} ({Instance.PortAddress})";
    }

    /// <summary>The print queues of this machine at the time it was read.</summary>
    public class PrintQueueCollection
    {
        private readonly List<PrintQueueInfo> _queues;

        internal PrintQueueCollection(IEnumerable<PrintQueueInfo> queues)
        {
            _queues = queues.ToList();
        }

        /// <summary>
        /// The queue whose port prints to the address, to the device name, or to the device name in a
        /// domain (e.g. "NAME.local"); null when none does.
        /// </summary>
        public PrintQueueInstance MatchDeviceNameOrIp(string deviceName, IPAddress ipAddress)
        {
            var queue = _queues.FirstOrDefault(q => ipAddress != null && q.PortAddress == ipAddress.ToString())
                ?? _queues.FirstOrDefault(q => !string.IsNullOrEmpty(deviceName) && q.PortAddress != null &&
                    (q.PortAddress.Equals(deviceName, StringComparison.OrdinalIgnoreCase) ||
                     q.PortAddress.StartsWith(deviceName + ".", StringComparison.OrdinalIgnoreCase)));
            return queue == null ? null : new PrintQueueInstance(queue);
        }

        internal PrintQueueInstance FindByName(string queueName)
        {
            var queue = _queues.FirstOrDefault(q => q.QueueName == queueName);
            return queue == null ? null : new PrintQueueInstance(queue);
        }
    }

    public interface ISystemInformation
    {
        PrintQueueCollection GetPrintQueueCollection();
    }

    /// <summary>Reads the print queues Windows keeps in its registry.</summary>
    public class RegistryManager : ISystemInformation
    {
        private readonly ITrace _trace;

        public RegistryManager(ITrace trace)
        {
            _trace = trace;
        }

        public PrintQueueCollection GetPrintQueueCollection()
        {
            var queues = PrintSystem.GetQueues();
            _trace?.Verbose($"Read print queues. [Count: {queues.Count}]");
            return new PrintQueueCollection(queues);
        }
    }
}
