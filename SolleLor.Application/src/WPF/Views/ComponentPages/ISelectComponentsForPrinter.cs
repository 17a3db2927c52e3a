/*
 * Exposes component view models and whether any are chosen for install; implementers are
 * disposable.
 */
using System;
using System.Collections.Generic;

namespace SolleLor.Application.WPF.Views.ComponentPages
{
    public interface ISelectComponentsForPrinter : IDisposable
    {
        bool HasChosenComponentsToInstall { get; }
        IEnumerable<EditComponentViewModel> AllComponentVMs { get; }
    }
}
