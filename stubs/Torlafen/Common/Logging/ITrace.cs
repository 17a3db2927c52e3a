// Stand-in for the maker's logging library (Torlafen.Common.Logging): the tracing calls the program makes.
using System.Diagnostics;

namespace Torlafen.Common.Logging
{
    public interface ITrace
    {
        TraceSource TraceSource { get; }
        void Info(string message);
        void Warning(string message);
        void Error(string message);
        void Verbose(string message);
        void Critical(string message);
    }

    /// <summary>Writes each message to the associated TraceSource, or nowhere before one is associated.</summary>
    public class Tracer : ITrace
    {
        public TraceSource TraceSource { get; private set; }

        public void AssociateSource(TraceSource source) => TraceSource = source;

        public void Info(string message) => Write(TraceEventType.Information, message);
        public void Warning(string message) => Write(TraceEventType.Warning, message);
        public void Error(string message) => Write(TraceEventType.Error, message);
        public void Verbose(string message) => Write(TraceEventType.Verbose, message);
        public void Critical(string message) => Write(TraceEventType.Critical, message);

        private void Write(TraceEventType type, string message)
        {
            TraceSource?.TraceEvent(type, 0, message);
            TraceSource?.Flush();
        }
    }

    /// <summary>The process-wide tracer.</summary>
    public static class TracerST
    {
        public static Tracer Instance { get; } = new Tracer();
    }

    public class NullTracer : Tracer
    {
    }
}
