// Stand-in for the IDE's unit test windows (JetBrains.ReSharper.UnitTestFramework.UI.*,
// JetBrains.Rider.Backend.Features.UnitTesting.Sessions, JetBrains.ReSharper.UnitTestFramework.Persistence):
// the session the user has active, its tree nodes by id and the nodes selected in it.
using System.Collections.Generic;
using System.Linq;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Session;
using JetBrains.ReSharper.UnitTestFramework.UI.Session;
using JetBrains.ReSharper.UnitTestFramework.UI.ViewModels.TreeModel;

namespace JetBrains.ReSharper.UnitTestFramework.UI.ViewModels.TreeModel
{
  public interface IUnitTestTreeNode
  {
    /// <summary>The tests under the node.</summary>
    IReadOnlyList<IUnitTestElement> Items { get; }
  }
}

namespace JetBrains.ReSharper.UnitTestFramework.UI.Session
{
  public interface IUnitTestSessionDescriptor
  {
    IUnitTestSession Session { get; }
  }
}

namespace JetBrains.ReSharper.UnitTestFramework.Persistence
{
  public interface IUnitTestElementRepository
  {
    IEnumerable<IUnitTestElement> Query();
  }

  [SolutionComponent]
  public class UnitTestElementRepository : IUnitTestElementRepository
  {
    public List<IUnitTestElement> Elements { get; } = new List<IUnitTestElement>();
    public IEnumerable<IUnitTestElement> Query() => Elements;
  }
}

namespace JetBrains.Rider.Backend.Features.UnitTesting.Sessions
{
  [SolutionComponent]
  public class RiderUnitTestSessionConductor
  {
    public IProperty<IUnitTestSessionDescriptor> ActiveSession { get; } = new Property<IUnitTestSessionDescriptor>("RiderUnitTestSessionConductor.ActiveSession", null);
  }

  /// <summary>A session as its window shows it: tree nodes numbered in element order, one per test and one per parent of tests.</summary>
  public class RiderUnitTestSessionDescriptor : IUnitTestSessionDescriptor
  {
    public RiderUnitTestSessionDescriptor(IUnitTestSession session)
    {
      Session = session;
      TreeHost = new UnitTestTreeHost(session);
    }

    public IUnitTestSession Session { get; }
    public RdUnitTestSession RdSession { get; } = new RdUnitTestSession();
    public UnitTestTreeHost TreeHost { get; }
  }

  public class RdUnitTestSession
  {
    public RdUnitTestTreeDescriptor TreeDescriptor { get; } = new RdUnitTestTreeDescriptor();
  }

  public class RdUnitTestTreeDescriptor
  {
    public IViewableProperty<List<int>> SelectedNodes { get; } = new ViewableProperty<List<int>>();
  }

  public class UnitTestTreeHost
  {
    private readonly IUnitTestSession mySession;

    public UnitTestTreeHost(IUnitTestSession session) { mySession = session; }

    /// <summary>The node with the id: a test (its own id) or a parent (the tests under it).</summary>
    public T GetItemById<T>(int id) where T : class, IUnitTestTreeNode =>
      new TreeNode(mySession.Elements.Where(e => (e.Id.Value == id && e.IsOfKind(UnitTestElementKind.Test)) || e.Parent?.Id.Value == id).ToList()) as T;

    private class TreeNode : IUnitTestTreeNode
    {
      public TreeNode(IReadOnlyList<IUnitTestElement> items) { Items = items; }
      public IReadOnlyList<IUnitTestElement> Items { get; }
    }
  }
}
