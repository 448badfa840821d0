/*
 * Placeholder window state service: it exposes a provider holding WindowState's default value, and
 * this class offers no way to update it.
 */
using JetBrains.Common.Util.DataPipes;
using JetBrains.Profiler.Home.Presentation.Services;

namespace JetBrains.Profilers.Rider.Gui
{
  public class DummyWindowStateService : IMainWindowStateService
  {
    public IDataProvider<WindowState> WindowState { get; }

    public DummyWindowStateService()
    {
      WindowState = DataProviders.Create(default(Profiler.Home.Presentation.Services.WindowState));
    }
  }
}
