// Stand-in for the coverage engine's workspaces (JetBrains.dotCover.Workspace,
// JetBrains.dotCover.ClientCore.Workspaces.Model.Interface, JetBrains.dotCover.Core.ComponentContainers,
// JetBrains.dotCover.Shared.LightContainer, JetBrains.dotCover.Workspace.Contract.Infrastructure/WorkspaceCore):
// a workspace holds one coverage snapshot at a time; the snapshot's container holds the engine
// services over that snapshot and composes the snapshot client components of the loaded assemblies,
// over the workspace's components and those of the container the workspace was created in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.Application.Progress;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.dotCover.ClientCore.Workspaces.Model.Interface;
using JetBrains.dotCover.Core.ComponentContainers;
using JetBrains.dotCover.Shared.LightContainer;
using JetBrains.dotCover.Workspace.Contract.Infrastructure;
using JetBrains.dotCover.Workspace.Contract.SnapshotCore;
using JetBrains.dotCover.Workspace.Contract.WorkspaceCore;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;

namespace JetBrains.dotCover.Workspace
{
  public sealed class WorkspaceId : IEquatable<WorkspaceId>
  {
    private WorkspaceId(Guid value) { Value = value; }
    public Guid Value { get; }
    public static WorkspaceId NewId() => new WorkspaceId(Guid.NewGuid());
    public bool Equals(WorkspaceId other) => other is object && other.Value == Value;
    public override bool Equals(object obj) => Equals(obj as WorkspaceId);
    public override int GetHashCode() => Value.GetHashCode();
    public static bool operator ==(WorkspaceId a, WorkspaceId b) => a is null ? b is null : a.Equals(b);
    public static bool operator !=(WorkspaceId a, WorkspaceId b) => !(a == b);
    public override string ToString() => Value.ToString("N");
  }

  public interface IWorkspace
  {
    Lifetime Lifetime { get; }
    IProperty<IReadOnlySimpleContainer> SnapshotContainer { get; }
    T GetComponent<T>() where T : class;
  }

  public class CoverageWorkspace : IWorkspace
  {
    private readonly ComponentContainer myContainer;
    private readonly IReadOnlyList<Assembly> myAssemblies;
    private readonly SequentialLifetimes mySnapshotLifetimes;

    public CoverageWorkspace(Lifetime lifetime, IWorkspaceContext context, ComponentContainer parent, IReadOnlyList<Assembly> assemblies)
    {
      Lifetime = lifetime;
      myAssemblies = assemblies;
      mySnapshotLifetimes = new SequentialLifetimes(lifetime);
      myContainer = new ComponentContainer(lifetime, "Workspace " + context.Name, parent)
        .RegisterValue(this).RegisterValue(WorkspaceId.NewId()).RegisterValue(context)
        .RegisterValue(new WorkspaceHealthTracker()).RegisterValue(new WorkspaceProgressTracker())
        .RegisterValue(new WorkspacePresentableNameManager(context.Name)).RegisterValue(new Contract.UnitTesting.CumulativeSnapshotUpdater(this));
      // Clearing the property when the workspace ends lets its subscribers drop the last
      // snapshot's container.
      lifetime.OnTermination(() => SnapshotContainer.SetValue(null));
    }

    public Lifetime Lifetime { get; }
    public IProperty<IReadOnlySimpleContainer> SnapshotContainer { get; } = new Property<IReadOnlySimpleContainer>("Workspace.SnapshotContainer", null);
    public T GetComponent<T>() where T : class => myContainer.GetComponent<T>();

    /// <summary>Opens the snapshot in this workspace, in place of the one open before.</summary>
    public IReadOnlySimpleContainer OpenSnapshot(CoverageSnapshot snapshot)
    {
      // Next ends the lifetime of the snapshot opened before, so its container is torn down before
      // the new one is published.
      var lifetime = mySnapshotLifetimes.Next();
      var container = new ComponentContainer(lifetime, "Snapshot", myContainer).RegisterValue(snapshot);
      foreach (var service in SnapshotServices.Create(snapshot, this)) container.RegisterValue(service);
      var result = new SimpleContainer(container.RegisterParts<SnapshotClientModelComponentAttribute>(myAssemblies));
      SnapshotContainer.SetValue(result);
      return result;
    }
  }

  /// <summary>The services the engine offers over an open snapshot.</summary>
  public static class SnapshotServices
  {
    public static IEnumerable<object> Create(CoverageSnapshot snapshot, CoverageWorkspace workspace) =>
      new object[] { new Contract.Reporting.ReportBuilder(snapshot), new SnapshotSaver(snapshot), new Contract.Filtering.ManualNodesFilterConfigurator(snapshot),
        new Contract.UnitTesting.UnitTestsCoverageTreeConfigurator(), new Contract.CoverageAnalysis.CoverageDetailsProvider(snapshot) };
  }
}

namespace JetBrains.dotCover.Core.ComponentContainers
{
  public interface IReadOnlySimpleContainer : ILightContainer
  {
    T TryGetComponent<T>() where T : class;
  }

  public class SimpleContainer : IReadOnlySimpleContainer
  {
    private readonly ComponentContainer myContainer;
    public SimpleContainer(ComponentContainer container) { myContainer = container; }
    public T GetComponent<T>() where T : class => myContainer.GetComponent<T>();
    public T TryGetComponent<T>() where T : class => myContainer.TryGetComponent<T>();
  }
}

namespace JetBrains.dotCover.Shared.LightContainer
{
  public interface ILightContainer
  {
    T GetComponent<T>() where T : class;
  }
}

namespace JetBrains.dotCover.ClientCore.Workspaces.Model.Interface
{
  using JetBrains.dotCover.Workspace;

  /// <summary>Marks the classes that the snapshot container of a workspace composes.</summary>
  [AttributeUsage(AttributeTargets.Class)]
  public class SnapshotClientModelComponentAttribute : Attribute
  {
  }

  public interface IWorkspaceContext
  {
    string Kind { get; }
    string Name { get; }
  }

  public class WorkspaceContext : IWorkspaceContext
  {
    public WorkspaceContext(string kind, string name)
    {
      Kind = kind;
      Name = name;
    }

    public string Kind { get; }
    public string Name { get; }
  }

  public interface IWorkspaceHealthTracker
  {
    bool HasCommunicationIssues { get; }
  }

  public class WorkspaceHealthTracker : IWorkspaceHealthTracker
  {
    public bool HasCommunicationIssues { get; set; }
  }

  public interface IWorkspacesRegistry
  {
    IViewableSet<IWorkspace> Workspaces { get; }
  }

  [ShellComponent]
  public class WorkspacesRegistry : IWorkspacesRegistry
  {
    private readonly ViewableSet<IWorkspace> myWorkspaces = new ViewableSet<IWorkspace>();
    public IViewableSet<IWorkspace> Workspaces => myWorkspaces;

    public void Register(IWorkspace workspace)
    {
      if (myWorkspaces.Add(workspace)) workspace.Lifetime.OnTermination(() => myWorkspaces.Remove(workspace));
    }
  }

  public interface IWorkspaceProgress
  {
    ProgressId Id { get; }
    void Bind(Lifetime lifetime, IProgressIndicator progress);
  }

  public interface IWorkspaceProgressTracker
  {
    IWorkspaceProgress CreateProgress(Lifetime lifetime);
  }

  /// <summary>Progress entries of the workspace; each shows on the indicators bound to it while both live.</summary>
  public class WorkspaceProgressTracker : IWorkspaceProgressTracker
  {
    private int myCount;

    /// <summary>
    /// The lifetime is ignored, and ids count up per tracker from "Progress 1".
    /// </summary>
    public IWorkspaceProgress CreateProgress(Lifetime lifetime) => new WorkspaceProgress(new ProgressId("Progress " + ++myCount));

    private class WorkspaceProgress : IWorkspaceProgress
    {
      public WorkspaceProgress(ProgressId id) { Id = id; }
      public ProgressId Id { get; }

      public void Bind(Lifetime lifetime, IProgressIndicator progress)
      {
        progress.CurrentItemText = Id.Name;
        lifetime.OnTermination(() => progress.Fraction = 1);
      }
    }
  }

  public interface IWorkspaceFactory
  {
    /// <summary>A registered workspace whose components lie over the given container's.</summary>
    CoverageWorkspace CreateWorkspace(Lifetime lifetime, IWorkspaceContext context, IComponentContainer parent);
  }

  [ShellComponent]
  public class WorkspaceFactory : IWorkspaceFactory
  {
    private readonly Shell myShell;
    private readonly WorkspacesRegistry myRegistry;

    public WorkspaceFactory(Shell shell, WorkspacesRegistry registry)
    {
      myShell = shell;
      myRegistry = registry;
    }

    public CoverageWorkspace CreateWorkspace(Lifetime lifetime, IWorkspaceContext context, IComponentContainer parent)
    {
      // A ComponentContainer is used as given, a solution gives its container, and anything else
      // falls back to the shell's.
      var container = parent as ComponentContainer ?? (parent as SolutionImpl)?.Container ?? myShell.Container;
      var workspace = new CoverageWorkspace(lifetime, context, container, myShell.Assemblies);
      myRegistry.Register(workspace);
      return workspace;
    }
  }
}

namespace JetBrains.dotCover.Workspace.Contract.Infrastructure
{
  public class ProgressId
  {
    public ProgressId(string name) { Name = name; }
    public string Name { get; }
    public override string ToString() => Name;
  }

  public class NullProgressId : ProgressId
  {
    public static readonly NullProgressId Instance = new NullProgressId();
    private NullProgressId() : base("None") { }
  }

  public class CustomWebProxySettings
  {
    public CustomWebProxySettings(string proxyAddress) { ProxyAddress = proxyAddress; }
    public string ProxyAddress { get; }
  }
}

namespace JetBrains.dotCover.Workspace.Contract.WorkspaceCore
{
  public interface IWorkspacePresentableNameManager
  {
    IViewableProperty<string> PresentableName { get; }
  }

  public class WorkspacePresentableNameManager : IWorkspacePresentableNameManager
  {
    public WorkspacePresentableNameManager(string name) { PresentableName = new ViewableProperty<string>(name); }
    public IViewableProperty<string> PresentableName { get; }
  }
}
