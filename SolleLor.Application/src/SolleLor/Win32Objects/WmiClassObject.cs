using System;
using System.Management;
using Torlafen.Common.Logging;

namespace SolleLor.Win32Objects
{
    /// <summary>
    /// A WMI class of the local root\cimv2 namespace, with the privileges (e.g. loading drivers) enabled;
    /// opened on first use and released on Dispose.
    /// </summary>
    public abstract class WmiClassObject : IDisposable
    {
        private readonly string _className;
        private ManagementClass _class;

        protected WmiClassObject(string className, ITrace trace)
        {
            _className = className;
            Trace = trace;
        }

        protected ITrace Trace { get; }

        protected ManagementClass Class =>
            _class ??= new ManagementClass(new ManagementScope(@"\\.\root\cimv2", new ConnectionOptions { EnablePrivileges = true }),
                new ManagementPath(_className), null);

        /// <summary>
        /// Creates an instance with the given properties, logs the message, then creates it in WMI or updates
        /// the instance with its key.
        /// </summary>
        protected void PutInstance(string message, params (string Name, object Value)[] properties)
        {
            using var instance = Class.CreateInstance();
            foreach (var (name, value) in properties)
            {
                instance[name] = value;
            }

            Trace.Info(message);
            instance.Put(new PutOptions { Type = PutType.UpdateOrCreate });
        }

        public void Dispose()
        {
            _class?.Dispose();
        }
    }
}
