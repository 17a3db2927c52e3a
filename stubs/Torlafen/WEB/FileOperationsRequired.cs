// Stand-in for the maker's web library (Torlafen.WEB): the steps a file store object takes to arrive.
using System;

namespace Torlafen.WEB
{
    [Flags]
    public enum FileOperationsRequired
    {
        None = 0,
        Download = 1,
        Extract = 2
    }
}
