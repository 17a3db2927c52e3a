using System;
using System.Management;
using Torlafen.Common.Logging;

namespace SolleLor.Win32Objects
{
    /// <summary>
    /// A printer driver to add from the driver store through WMI (Win32_PrinterDriver.AddPrinterDriver).
    /// </summary>
    public class WindowsPrinterDriver : IDisposable
    {
        public WindowsPrinterDriver(ITrace trace)
        {
            Trace = trace;
        }

        public string Name { get; set; }
        public string FilePath { get; set; }
        public string InfName { get; set; }

        private ITrace Trace { get; }
        private ManagementClass DriverClass { get; set; }

        /// <summary>
        /// True when WMI reports the driver added (return value 0).
        /// </summary>
        public bool AddPrinterDriver()
        {
            DriverClass ??= new ManagementClass(WmiScope.Create(), new ManagementPath("Win32_PrinterDriver"), null);
            using var driver = DriverClass.CreateInstance();
            driver["Name"] = Name;
            driver["FilePath"] = FilePath;
            driver["InfName"] = InfName;

            using var parameters = DriverClass.GetMethodParameters("AddPrinterDriver");
            parameters["DriverInfo"] = driver;
            using var result = DriverClass.InvokeMethod("AddPrinterDriver", parameters, null);
            var returnValue = Convert.ToUInt32(result["ReturnValue"]);

            Trace.Info($"Added printer driver. [Name: {Name}] [Inf: {InfName}] [ReturnValue: {returnValue}]");
            return returnValue == 0;
        }

        public void Dispose()
        {
            DriverClass?.Dispose();
        }
    }
}
