using System.Linq;
using System.Reflection;
using System.Threading;
using Avalonia;
using Avalonia.Headless;
using Avalonia.Threading;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.Application.Environment;
using JetBrains.Lifetimes;
using JetBrains.Profilers.Rider.Gui;
using JetBrains.UI.Avalonia.Ide.Application.Rider;

namespace JetBrains.Profilers.Rider
{
  /// <summary>
  /// The memory profiler's UI process: the IDE starts it with the ports of its protocols; it shows
  /// the profiler off-screen (Avalonia without a display) until shutdown is requested.
  /// </summary>
  public static class Program
  {
    /// <summary>The composed shell of the running process.</summary>
    public static ComponentContainer Shell { get; private set; }

    public static int Main(string[] args)
    {
      var arguments = RiderProfilerProcessArguments.Parse(args);
      AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions()).SetupWithoutStarting();
      using var definition = Lifetime.Define("DotMemoryRider");
      // The parts and the stand-ins: the GUI's under the name that App.xaml's addresses give it.
      var assemblies = typeof(Program).Assembly.GetReferencedAssemblies()
        .Where(name => char.IsDigit(name.Name[0]) || name.Name.EndsWith(".Stub") || name.Name == "JetBrains.DotMemory.Rider.GUI")
        .Select(Assembly.Load).Append(typeof(Program).Assembly);
      Shell = new Shell(definition.Lifetime, assemblies, arguments).Container;
      var shutdownRequests = Shell.GetComponent<ApplicationShutdownRequests>();
      using var shutdown = new CancellationTokenSource();
      shutdownRequests.Requested.Advise(definition.Lifetime, _ => shutdown.Cancel());
      if (!shutdownRequests.IsShutdownRequested)
        Dispatcher.UIThread.MainLoop(shutdown.Token);
      return 0;
    }
  }
}
