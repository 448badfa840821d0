/*
 * Placeholder main window state service: its WindowState provider starts at the enum's default
 * value, and nothing in this class changes it.
 */
using JetBrains.Common.Util.DataPipes;
using JetBrains.Profiler.Home.Presentation.Services;

namespace JetBrains.Profilers.Rider.Gui
{
  public class DummyMainWindowStateService : IMainWindowStateService
  {
    public IDataProvider<WindowState> WindowState { get; }

    public DummyMainWindowStateService()
    {
      WindowState = DataProviders.Create(default(Profiler.Home.Presentation.Services.WindowState));
    }
  }
}
