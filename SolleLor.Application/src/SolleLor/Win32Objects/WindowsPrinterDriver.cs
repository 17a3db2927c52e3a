using System;
using Torlafen.Common.Logging;

namespace SolleLor.Win32Objects
{
    /// <summary>
    /// A printer driver to add from the driver store through WMI (Win32_PrinterDriver.AddPrinterDriver).
    /// </summary>
    public class WindowsPrinterDriver : WmiClassObject
    {
        public WindowsPrinterDriver(ITrace trace) : base("Win32_PrinterDriver", trace)
        {
        }

        public string Name { get; set; }
        public string FilePath { get; set; }
        public string InfName { get; set; }

        /// <summary>
        /// True when WMI reports the driver added (return value 0).
        /// </summary>
        public bool AddPrinterDriver()
        {
            using var driver = Class.CreateInstance();
            driver["Name"] = Name;
            driver["FilePath"] = FilePath;
            driver["InfName"] = InfName;

            using var parameters = Class.GetMethodParameters("AddPrinterDriver");
            parameters["DriverInfo"] = driver;
            using var result = Class.InvokeMethod("AddPrinterDriver", parameters, null);
            var returnValue = Convert.ToUInt32(result["ReturnValue"]);

            Trace.Info($"Added printer driver. [Name: {Name}] [Inf: {InfName}] [ReturnValue: {returnValue}]");
            return returnValue == 0;
        }
    }
}
