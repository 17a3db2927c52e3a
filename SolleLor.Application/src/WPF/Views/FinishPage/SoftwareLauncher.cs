/*
 * Starts one installed program by passing its current installation path to Process.Start and logs
 * the outcome; Title and Description expose the program for display.
 */
using Torlafen.Common.Logging;
using Torlafen.Common.UI.WPF;
using SolleLor.Application.ViewModel;
using System;
using System.Diagnostics;
using System.Linq;

namespace SolleLor.Application.WPF.Views.FinishPage
{
  public class SoftwareLauncher : ViewModelBase, ILaunch
  {
    public SoftwareLauncher(SoftwareInformation software, ITrace trace)
    {
      Software = software;
      Trace = trace;
    }

    private SoftwareInformation Software { get; }
    private ITrace Trace { get; }

    public SoftwareTitle Title => Software.Title;
    public string Description => StringResourceIdentifier.GetSoftwareDescription(Title);


    /// <summary>
    /// Launch the software
    /// </summary>
    /// <exception cref="NotSupportedException">Path selected is invalid</exception>
    public void Launch()
    {
      Trace.Info($"Starting {Software.Title} application.");
      var path = Software.CurrentInstallation.InstallationPath;
      // Process.Start returns null when no new process is started; that case is logged and raised
      // as NotSupportedException, while exceptions from Process.Start itself propagate unchanged.
      if (Process.Start(path) == null)
      {
        Trace.Info($"Could not launch {Software.Title} from {path}");
        throw new NotSupportedException($"Process {path} could not be started.");
      }
      Trace.Info($"{Software.Title} Launched successfully {path}");
    }
  }
}
