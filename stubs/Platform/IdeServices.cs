// Stand-in for the IDE services the runtime analysis IDE glue hands to its scopes
// (JetBrains.ProjectModel.Tasks solution load tasks, action and help systems, options dialog, text
// controls and document markup, stack trace and symbol caches, database drivers): plain types that
// let the glue be composed; the host example has no editor, so they hold nothing.
using System;
using System.Threading.Tasks;
using JetBrains.Application.Threading;
using JetBrains.Lifetimes;

namespace JetBrains.ProjectModel.Tasks
{
  /// <summary>The lifetime of the solution load, handed to late load listeners.</summary>
  public readonly struct OuterLifetime
  {
    public OuterLifetime(Lifetime lifetime) { Lifetime = lifetime; }
    public Lifetime Lifetime { get; }
    public static implicit operator Lifetime(OuterLifetime lifetime) => lifetime.Lifetime;
  }

  public interface ISolutionLoadTasksSchedulerThreading : ITaskHost
  {
  }

  /// <summary>A solution component called once the solution has loaded.</summary>
  public interface ISolutionLoadTasksAsLateAsPossibleListener
  {
    Task OnSolutionLoadAsLateAsPossibleAsync(OuterLifetime outerLifetime, ISolutionLoadTasksSchedulerThreading threading);
  }

  public class SolutionLoadTasksSchedulerThreading : ISolutionLoadTasksSchedulerThreading
  {
    public TaskScheduler Scheduler => TaskScheduler.Default;
  }

  public static class SolutionLoadTasks
  {
    /// <summary>Calls the late load listeners of the solution, as the loader does at the end of loading.</summary>
    public static void RunLateListeners(ISolution solution, Lifetime lifetime)
    {
      foreach (var listener in solution.GetComponents<ISolutionLoadTasksAsLateAsPossibleListener>())
        listener.OnSolutionLoadAsLateAsPossibleAsync(new OuterLifetime(lifetime), new SolutionLoadTasksSchedulerThreading()).Wait();
    }
  }
}

namespace JetBrains.ProjectModel
{
  [JetBrains.Application.ShellComponent]
  public class SolutionManagerBase
  {
  }

  public class SolutionLifetimes
  {
    public SolutionLifetimes(Lifetime untilSolutionCloseLifetime) { UntilSolutionCloseLifetime = untilSolutionCloseLifetime; }
    public Lifetime UntilSolutionCloseLifetime { get; }
  }

  public static class SolutionLifetimesEx
  {
    public static SolutionLifetimes GetSolutionLifetimes(this ISolution solution) =>
      new SolutionLifetimes(solution is SolutionImpl impl ? impl.Container.Lifetime : Lifetime.Eternal);
  }
}

namespace JetBrains.Application.Components
{
  /// <summary>A value that may be absent.</summary>
  public readonly struct Optional<T>
  {
    public Optional(T value) { Value = value; HasValue = true; }
    public T Value { get; }
    public bool HasValue { get; }
  }

  public static class LazyComponentEx
  {
    /// <summary>The component, created on the calling thread at first use.</summary>
    public static T GetValueSync<T>(this ILazy<T> lazy) => lazy.Value;
  }
}

namespace JetBrains.Application.Parts
{
  public static class InstantiationEx
  {
    public const Instantiation LegacyDefault = Instantiation.DemandAnyThreadSafe;
  }
}

namespace JetBrains.Application.UI.ActionsRevised.Loader
{
  public class ActionGroupHost { }
  public interface IActionDefs { }
}

namespace JetBrains.Application.UI.Help
{
  public class HelpSystem { }
}

namespace JetBrains.Application.UI.Options.OptionsDialog
{
  public interface IOptionsDialogViewOwner { }
}

namespace JetBrains.IDE.UI.Extensions.Properties
{
  public class BeControlsDataRuleProvider { }
}

namespace JetBrains.IDE.StackTrace
{
  public class StackTracePathResolverCache { }
}

namespace JetBrains.TextControl
{
  public interface ITextControlManager { }
}

namespace JetBrains.TextControl.DocumentMarkup
{
  public interface IDocumentMarkupManager { }
}

namespace JetBrains.ReSharper.Psi.Caches
{
  public interface ISymbolCache { }
}

namespace JetBrains.Common.Ide.Core.DocumentsMarkup
{
  public interface IDocumentChecksumsCache { }
}

namespace JetBrains.Application.PersistentMap
{
  public class DbDriverManager { }
}
