// Stand-in for the IDE's unit test framework (JetBrains.ReSharper.UnitTestFramework.*): test elements
// given by the caller with what each covers and whether it passes, sessions holding them, and
// launches that run them through a host provider's controller.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.UnitTestFramework.Criteria;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.Util.dataStructures.TypedIntrinsics;
using JetBrains.Util.Dotnet.TargetFrameworkIds;

namespace JetBrains.ReSharper.UnitTestFramework.Elements
{
  public enum UnitTestElementKind { Test, Container }

  public interface IUnitTestProvider
  {
    string Name { get; }
    bool IsSupported(Execution.Hosting.IHostProvider hostProvider, IProject project, TargetFrameworkId targetFrameworkId);
  }

  public interface IUnitTestElement
  {
    Int32<IUnitTestElement> Id { get; }
    string ShortName { get; }
    IUnitTestElement Parent { get; }
    IProject Project { get; }
    TargetFrameworkId TargetFrameworkId { get; }
    IUnitTestProvider Provider { get; }
    bool IsOfKind(UnitTestElementKind kind);
  }

  /// <summary>
  /// A test as the test runner stand-in runs it: the statements it executes (module|type|method|index)
  /// and whether it fails.
  /// </summary>
  public class UnitTestElement : IUnitTestElement
  {
    public UnitTestElement(int id, string shortName, IUnitTestProvider provider, IUnitTestElement parent = null,
      UnitTestElementKind kind = UnitTestElementKind.Test, IProject project = null, TargetFrameworkId targetFrameworkId = null)
    {
      Id = new Int32<IUnitTestElement>(id);
      ShortName = shortName;
      Provider = provider;
      Parent = parent;
      Kind = kind;
      Project = project;
      TargetFrameworkId = targetFrameworkId ?? TargetFrameworkId.Create("net8.0");
    }

    public Int32<IUnitTestElement> Id { get; }
    public string ShortName { get; }
    public IUnitTestElement Parent { get; }
    public IProject Project { get; }
    public TargetFrameworkId TargetFrameworkId { get; }
    public IUnitTestProvider Provider { get; }
    public UnitTestElementKind Kind { get; }
    public IList<string> Executes { get; } = new List<string>();
    public bool Fails { get; set; }
    public bool IsOfKind(UnitTestElementKind kind) => Kind == kind;
    public override string ToString() => ShortName;
  }

  public class UnitTestProvider : IUnitTestProvider
  {
    public UnitTestProvider(string name) { Name = name; }
    public string Name { get; }
    public bool IsSupported(Execution.Hosting.IHostProvider hostProvider, IProject project, TargetFrameworkId targetFrameworkId) => true;
  }

  public static class UnitTestElementEx
  {
    /// <summary>The id the coverage data knows the test by.</summary>
    public static Int32<IUnitTestElement> GetTestId(this IUnitTestElement element) => element.Id;
  }

  public static class TargetFrameworkIdEx
  {
    extension(TargetFrameworkId id)
    {
      /// <summary>net20..net481 are .NET Framework; netcoreapp* and net5.0 on are .NET Core.</summary>
      public bool IsNetFramework => id.UniqueString.StartsWith("net") && !id.UniqueString.Contains(".") && !id.UniqueString.StartsWith("netcore") && !id.UniqueString.StartsWith("netstandard");
      public bool IsNetCoreApp => id.UniqueString.StartsWith("netcoreapp") || (id.UniqueString.StartsWith("net") && id.UniqueString.Contains(".") && !id.UniqueString.StartsWith("netstandard"));
      // A version without a dot, as in net48, does not parse as a Version, so such ids give 0.0 in
      // this stub, while the IDE reads net48 as 4.8.
      public Version Version => Version.TryParse(new string(id.UniqueString.SkipWhile(c => !char.IsDigit(c)).ToArray()), out var version) ? version : new Version(0, 0);
    }
  }
}

namespace JetBrains.ReSharper.UnitTestFramework.Session
{
  public class ContinuousTestingMode
  {
    private static readonly Dictionary<int, ContinuousTestingMode> ourModes = new Dictionary<int, ContinuousTestingMode>();
    public static readonly ContinuousTestingMode Off = new ContinuousTestingMode(0, "Off");

    public ContinuousTestingMode(int id, string presentableName)
    {
      Id = id;
      PresentableName = presentableName;
      lock (ourModes) ourModes[id] = this;
    }

    public int Id { get; }
    public string PresentableName { get; }
    public static ContinuousTestingMode FromId(int id) { lock (ourModes) return ourModes.TryGetValue(id, out var mode) ? mode : new ContinuousTestingMode(id, "Mode " + id); }
    public override string ToString() => PresentableName;
  }

  public interface IUnitTestSession
  {
    Guid Id { get; }
    Lifetime Lifetime { get; }
    IReadOnlyCollection<IUnitTestElement> Elements { get; }
    IProperty<IUnitTestElementCriterion> Criterion { get; }
    IProperty<bool> ContinuousTestingIsOn { get; }
    IProperty<ContinuousTestingMode> ContinuousTestingMode { get; }
    IProperty<IUnitTestLaunch> Launch { get; }
    IProperty<bool> IsIdle { get; }
    void AddElementsMatching(IUnitTestElementCriterion criterion);
  }

  public class UnitTestSession : IUnitTestSession
  {
    private readonly ObservableCollection<IUnitTestElement> myElements = new ObservableCollection<IUnitTestElement>();
    private readonly Func<IUnitTestElementCriterion, IEnumerable<IUnitTestElement>> myAllElements;

    public UnitTestSession(Guid id, Lifetime lifetime, Func<IUnitTestElementCriterion, IEnumerable<IUnitTestElement>> allElements, IUnitTestElementCriterion criterion)
    {
      Id = id;
      Lifetime = lifetime;
      myAllElements = allElements;
      Elements = new ReadOnlyObservableCollection<IUnitTestElement>(myElements);
      Criterion = new Property<IUnitTestElementCriterion>("UnitTestSession.Criterion", criterion ?? TestElementCriterion.From(new IUnitTestElement[0]));
      Criterion.Change.Advise(lifetime, args => Refresh());
      Launch.Change.Advise(lifetime, args => IsIdle.SetValue(args.New == null));
      Refresh();
    }

    public Guid Id { get; }
    public Lifetime Lifetime { get; }
    public IReadOnlyCollection<IUnitTestElement> Elements { get; }
    public IProperty<IUnitTestElementCriterion> Criterion { get; }
    public IProperty<bool> ContinuousTestingIsOn { get; } = new Property<bool>("UnitTestSession.ContinuousTestingIsOn", false);
    public IProperty<ContinuousTestingMode> ContinuousTestingMode { get; } = new Property<ContinuousTestingMode>("UnitTestSession.ContinuousTestingMode", Session.ContinuousTestingMode.Off);
    public IProperty<IUnitTestLaunch> Launch { get; } = new Property<IUnitTestLaunch>("UnitTestSession.Launch", null);
    public IProperty<bool> IsIdle { get; } = new Property<bool>("UnitTestSession.IsIdle", true);

    public void AddElementsMatching(IUnitTestElementCriterion criterion) => Criterion.SetValue(Criterion.Value.Or(criterion).CreateSnapshot());

    /// <summary>The session shows the known elements its criterion matches.</summary>
    public void Refresh()
    {
      var matching = myAllElements(Criterion.Value).ToList();
      foreach (var element in myElements.Except(matching).ToList()) myElements.Remove(element);
      foreach (var element in matching.Except(myElements).ToList()) myElements.Add(element);
    }
  }
}

namespace JetBrains.ReSharper.UnitTestFramework.Criteria
{
  public interface ICriterion<in T>
  {
    bool Matches(T item);
  }

  public interface IUnitTestElementCriterion : ICriterion<IUnitTestElement>
  {
    /// <summary>The criterion fixed to the elements it matches now.</summary>
    IUnitTestElementCriterion CreateSnapshot();
  }

  public class TestElementCriterion : IUnitTestElementCriterion
  {
    private readonly HashSet<IUnitTestElement> myElements;
    private TestElementCriterion(IEnumerable<IUnitTestElement> elements) { myElements = new HashSet<IUnitTestElement>(elements); }
    public static IUnitTestElementCriterion From(IEnumerable<IUnitTestElement> elements) => new TestElementCriterion(elements);
    public bool Matches(IUnitTestElement element) => myElements.Contains(element);
    public IUnitTestElementCriterion CreateSnapshot() => this;
  }

  /// <summary>A criterion asked anew each time, never cached.</summary>
  public class NotCacheableCriterion : IUnitTestElementCriterion
  {
    private readonly IUnitTestElementCriterion myInner;
    public NotCacheableCriterion(IUnitTestElementCriterion inner) { myInner = inner; }
    public bool Matches(IUnitTestElement element) => myInner.Matches(element);
    public IUnitTestElementCriterion CreateSnapshot() => myInner.CreateSnapshot();
  }

  public class PredicateCriterion : IUnitTestElementCriterion
  {
    private readonly Func<IUnitTestElement, bool> myPredicate;
    private readonly Func<IUnitTestElementCriterion> mySnapshot;

    public PredicateCriterion(Func<IUnitTestElement, bool> predicate, Func<IUnitTestElementCriterion> snapshot)
    {
      myPredicate = predicate;
      mySnapshot = snapshot;
    }

    public bool Matches(IUnitTestElement element) => myPredicate(element);
    public IUnitTestElementCriterion CreateSnapshot() => mySnapshot?.Invoke() ?? this;
  }

  public static class CriterionEx
  {
    public static IUnitTestElementCriterion And(this IUnitTestElementCriterion a, IUnitTestElementCriterion b) =>
      new PredicateCriterion(e => a.Matches(e) && b.Matches(e), () => new PredicateCriterion(Snapshot(a, b, true), null));

    public static IUnitTestElementCriterion Or(this IUnitTestElementCriterion a, IUnitTestElementCriterion b) =>
      new PredicateCriterion(e => a.Matches(e) || b.Matches(e), () => new PredicateCriterion(Snapshot(a, b, false), null));

    private static Func<IUnitTestElement, bool> Snapshot(IUnitTestElementCriterion a, IUnitTestElementCriterion b, bool and)
    {
      var sa = a.CreateSnapshot();
      var sb = b.CreateSnapshot();
      return e => and ? sa.Matches(e) && sb.Matches(e) : sa.Matches(e) || sb.Matches(e);
    }
  }
}

