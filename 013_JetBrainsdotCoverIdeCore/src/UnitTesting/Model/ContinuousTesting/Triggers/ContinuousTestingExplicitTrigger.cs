/*
 * Lets an explicit user action start continuous testing on demand. IsAvailable reports whether any
 * session has continuous testing switched on. Fire checks the suspender and then raises a shared
 * WithBuild event. The Fired signal is wrapped by SignalValidator.EnsureReadonly with myToken, and
 * Fire passes that same token when raising it.
 */
using System.Linq;
using JetBrains.Application.Components;
using JetBrains.Diagnostics;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.ContinuousTesting;
using JetBrains.ProjectModel;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.ReSharper.UnitTestFramework.Session;
using JetBrains.Util;
using JetBrains.Util.Logging;
using StandardPreconditions = JetBrains.DataFlow.StandardPreconditions;

namespace JetBrains.dotCover.Ide.Core.UnitTesting.Model.ContinuousTesting.Triggers
{
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  public class ContinuousTestingExplicitTrigger : IContinuousTestingExplicitTrigger, IContinuousTestingTrigger
  {
    public ContinuousTestingExplicitTrigger(Lifetime lifetime, IContinuousTestingTriggerSuspender suspender, IUnitTestSessionRepository sessionRepository)
    {
      mySessionRepository = sessionRepository.NotNull(nameof(sessionRepository));
      mySuspender = suspender.NotNull(nameof(suspender));
      myLogger = JetBrains.Util.Logging.Logger.GetLogger<ContinuousTestingExplicitTrigger>();

      // The wrapper ties Fired to myToken for this lifetime; the class passes that token on every
      // Fire call.
      Fired = SignalValidator.EnsureReadonly<ContinuousTestingTriggerEventArgs>(new Signal<ContinuousTestingTriggerEventArgs>($"{nameof(ContinuousTestingExplicitTrigger)}.{nameof(Fired)}"), lifetime, myToken);
    }

    public ISignal<ContinuousTestingTriggerEventArgs> Fired { get; }

    public bool IsAvailable()
    {
      // With no sessions in the repository this returns false.
      return mySessionRepository.Query().Any(x => x.ContinuousTestingMode.GetValue() != ContinuousTestingMode.Off);
    }

    public void Fire()
    {
      // While suspended, the action is only logged and no event is raised.
      if (mySuspender.IsSuspended())
      {
        myLogger.Verbose("Explicit action executed, but trigger is suspended now");
        return;
      }

      Fired.Fire(EventArgs, myToken);
    }

    private static readonly ContinuousTestingTriggerEventArgs EventArgs = ContinuousTestingTriggerEventArgs.WithBuild(ContinuousTestingTriggerType.Explicit);

    private readonly IUnitTestSessionRepository mySessionRepository;
    private readonly IContinuousTestingTriggerSuspender mySuspender;
    private readonly ILogger myLogger;
    /// <summary>
    /// The token's name combines the class name with ".Fire".
    /// </summary>
    private readonly StandardPreconditions.ReadonlyToken myToken = new StandardPreconditions.ReadonlyToken(nameof(ContinuousTestingExplicitTrigger) + ".Fire");
  }
}
