/*
 * Opens a URI's absolute form through Process.Start and logs the result; unlike SoftwareLauncher,
 * a null return only logs a warning, while exceptions from Process.Start still reach the caller.
 */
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
    public static void OpenUrl(Uri url, ITrace trace)
    {
      trace.Info("Browsing to web location. [Url: "+ url.AbsoluteUri + "]");
      if (Process.Start(url.AbsoluteUri) == null)
      {
        trace.Warning("Could not launch web location. [Url: " + url.AbsoluteUri + "]");
      }
      else
      {
        trace.Info("Web location launched successfully. [Url: " + url.AbsoluteUri + "]");
      }
    }
  }
}
