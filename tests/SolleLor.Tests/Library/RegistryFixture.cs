using System;
using Microsoft.Win32;

namespace SolleLor.Tests.Library
{
    /// <summary>Writes a test's own entries under HKLM (Mono keeps them in its registry emulation) and removes them again.</summary>
    public sealed class TestRegistryKey : IDisposable
    {
        private readonly string _path;

        public TestRegistryKey(string path)
        {
            _path = path;
            Key = Registry.LocalMachine.CreateSubKey(path);
        }

        public RegistryKey Key { get; }

        public void Dispose()
        {
            Key.Dispose();
            Registry.LocalMachine.DeleteSubKeyTree(_path, false);
        }
    }
}
