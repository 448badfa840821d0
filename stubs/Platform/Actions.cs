// Stand-in for the platform's action system (JetBrains.Application.UI.ActionsRevised.Menu,
// JetBrains.Application.UI.Actions, JetBrains.Application.DataContext): actions are classes marked
// [Action]; the action manager finds one by id or class name, asks it to update against a data
// context holding the solution, and executes it when it is enabled.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Application.Components;
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.Actions;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.DataContext;

namespace JetBrains.Application.DataContext
{
  public class DataConstant<T>
  {
    public DataConstant(string name) { Name = name; }
    public string Name { get; }
    public override string ToString() => Name;
  }

  public interface IDataContext
  {
    T GetData<T>(DataConstant<T> constant);
  }

  public class DataContext : IDataContext
  {
    private readonly Dictionary<object, object> myData = new Dictionary<object, object>();

    public DataContext Add<T>(DataConstant<T> constant, T value)
    {
      myData[constant] = value;
      return this;
    }

    public T GetData<T>(DataConstant<T> constant) => myData.TryGetValue(constant, out var value) ? (T) value : default;
  }

  public static class DataContextSolutionEx
  {
    public static ISolution TryGetSolution(this IDataContext context) => context.GetData(ProjectModelDataConstants.SOLUTION);

    /// <summary>A component of the context's solution (and so of the shell too).</summary>
    public static T GetComponent<T>(this IDataContext context) where T : class =>
      (context.TryGetSolution() ?? throw new InvalidOperationException("No solution in the data context")).GetComponent<T>();
  }
}

namespace JetBrains.ProjectModel.DataContext
{
  using JetBrains.Application.DataContext;

  public static class ProjectModelDataConstants
  {
    public static readonly DataConstant<ISolution> SOLUTION = new DataConstant<ISolution>("SOLUTION");
  }

  public static class DataContextEx
  {
    public static IDataContext ToDataContext(this ISolution solution) => new DataContext().Add(ProjectModelDataConstants.SOLUTION, solution);
  }
}

namespace JetBrains.Application.UI.Actions
{
  public class ActionPresentation
  {
    public string Text { get; set; }
    public bool Visible { get; set; } = true;
    public bool Enabled { get; set; } = true;
  }

  public delegate bool DelegateUpdate();
  public delegate void DelegateExecute();
}

namespace JetBrains.Application.UI.ActionsRevised.Menu
{
  [AttributeUsage(AttributeTargets.Class, Inherited = false)]
  public sealed class ActionAttribute : Attribute
  {
    public ActionAttribute(string text) { Text = text; }
    public ActionAttribute(Type resourceType, string textResourceName) { Text = textResourceName; }
    public string Text { get; }
    public int Id { get; set; }
    public string[] VsShortcuts { get; set; }
    public string[] IdeaShortcuts { get; set; }
  }

  public interface IAction
  {
  }

  public interface IExecutableAction : IAction
  {
    bool Update(IDataContext context, ActionPresentation presentation, DelegateUpdate nextUpdate);
    void Execute(IDataContext context, DelegateExecute nextExecute);
  }

  /// <summary>Runs actions as the IDE's menus and shortcuts would.</summary>
  [ShellComponent]
  public class ActionManager
  {
    private readonly Shell myShell;

    public ActionManager(Shell shell) { myShell = shell; }

    public Type FindAction(string id) =>
      myShell.Assemblies.SelectMany(a => a.GetTypes())
        .FirstOrDefault(t => t.GetCustomAttribute<ActionAttribute>() is ActionAttribute attribute && !t.IsAbstract
                             && (attribute.Id.ToString() == id || t.Name == id));

    /// <summary>Updates the action in the solution's context and executes it when enabled; false when it is not.</summary>
    public bool Execute(string id, ISolution solution)
    {
      var type = FindAction(id) ?? throw new ArgumentException($"No action '{id}'");
      var action = (IExecutableAction) new ComponentContainer(myShell.Lifetime, "Action " + id, myShell.Container).RegisterParts<ActionAttribute>(new[] { type.Assembly }).Resolve(type);
      var context = solution.ToDataContext();
      var presentation = new ActionPresentation();
      if (!action.Update(context, presentation, () => true) || !presentation.Enabled)
        return false;
      action.Execute(context, () => { });
      return true;
    }
  }
}

namespace JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu
{
  public interface INeedMainThreadToUpdateAction
  {
  }

  /// <summary>Places the action last in the group TGroup.</summary>
  public interface IInsertLast<TGroup>
  {
  }
}
