using Torlafen.Common.Logging;
using System;
using System.Diagnostics;

namespace SolleLor.Application.WPF.Views.FinishPage
{
  public static class WebLauncher
  {
    /// <summary>
    /// Launch the web browser at the given location
    /// </summary>
    public static void OpenUrl(Uri Url, ITrace Trace)
    {
      Trace.Info("Browsing to web location. [Url: "+ Url.AbsoluteUri + "]");
      // Unlike SoftwareLauncher, a null from Process.Start is only logged here, never thrown.
      if (Process.Start(Url.AbsoluteUri) == null)
      {
        Trace.Warning("Could not launch web location. [Url: " + Url.AbsoluteUri + "]");
      }
      else
      {
        Trace.Info("Web location launched successfully. [Url: " + Url.AbsoluteUri + "]");
      }
    }
  }
}
