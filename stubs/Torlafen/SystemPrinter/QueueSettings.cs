// Stand-in for the maker's Windows print queue library (Torlafen.SystemPrinter): reads and writes a queue's attributes.
using Torlafen.Print;

namespace Torlafen.SystemPrinter
{
    /// <summary>
    /// A queue's Attributes value. Windows turns the advanced printing features off with
    /// PRINTER_ATTRIBUTE_RAW_ONLY.
    /// </summary>
    public class PrinterAdvancedAttribute
    {
        private const uint RawOnly = 0x1000;
        private readonly uint _value;

        public PrinterAdvancedAttribute(uint value)
        {
            _value = value;
        }

        public bool AdvancedPrintingFeaturesEnabled => (_value & RawOnly) == 0;

        public PrinterAdvancedAttribute WithAdvancedPrintingFeatures(bool enabled) =>
            new PrinterAdvancedAttribute(enabled ? _value & ~RawOnly : _value | RawOnly);

        public uint ToRegistryValue() => _value;
    }

    /// <summary>The settings of one print queue.</summary>
    public class QueueSettings
    {
        private readonly PrintQueueInfo _queue;

        public QueueSettings(PrintQueueInfo printQueue)
        {
            _queue = printQueue;
        }

        public PrinterAdvancedAttribute GetAttributes() => new PrinterAdvancedAttribute(_queue.Attributes);

        public void SetAttributes(PrinterAdvancedAttribute attributes)
        {
            _queue.Attributes = attributes.ToRegistryValue();
        }
    }
}
