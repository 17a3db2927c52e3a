// Stand-in for the maker's logging library (Torlafen.Common.Logging): log text for exceptions.
using System;

namespace Torlafen.Common.Logging
{
    public static class ExceptionMessage
    {
        public static string Handled(Exception exception, string message) =>
            $"[HANDLED] {message} {exception?.GetType().Name}: {exception?.Message}";

        public static string Fatal(Exception exception) =>
            $"[FATAL] {exception}";
    }
}
