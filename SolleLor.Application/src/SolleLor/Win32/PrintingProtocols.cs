namespace SolleLor.Win32
{
    /// <summary>
    /// Values of the Protocol property of WMI's Win32_TCPIPPrinterPort.
    /// </summary>
    public enum PrintingProtocols : uint
    {
        RAW_IP = 1
    }
}
