/*
 * Creates a window by reflection through the type's public parameterless constructor and returns
 * it as a Window.
 */
using System;
using System.Windows;

namespace SolleLor.Application.WPF
{
    internal static class WindowHelper
    {
        public static Window GetWindowInstance(Type windowType)
        {
            var ctor = windowType.GetConstructor(new Type[] { });
            return (Window)ctor.Invoke(new object[] { });
        }
    }
}
