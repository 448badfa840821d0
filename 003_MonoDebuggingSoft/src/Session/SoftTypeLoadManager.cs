using System.Collections.Generic;
using System.Linq;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Soft.Utils;

namespace Mono.Debugging.Soft.TypeLoadHelp
{
  /// <summary>
  /// The type names and source files whose type loads the runtime must report, so that break
  /// events on not yet loaded types can be bound.
  /// </summary>
  public class TypeLoadFilters
  {
    public TypeLoadFilters(string[] typeNames, string[] sourceFiles)
    {
      TypeNames = typeNames;
      SourceFiles = sourceFiles;
    }

    public string[] TypeNames { get; }
    public string[] SourceFiles { get; }
  }

  public class TypeLoadFilterBuilder
  {
    private readonly HashSet<string> myTypeNames = new HashSet<string>();
    private readonly HashSet<string> mySourceFiles = new HashSet<string>();

    /// <summary>A catchpoint waits for its exception type, a breakpoint for the types of its file.</summary>
    public TypeLoadFilterBuilder WithBreakEvent(BreakEvent breakEvent)
    {
      switch (breakEvent)
      {
        case Catchpoint catchpoint:
          myTypeNames.Add(catchpoint.ExceptionName);
          break;
        case Breakpoint breakpoint when breakpoint.FileName != null:
          mySourceFiles.Add(breakpoint.FileName);
          break;
      }
      return this;
    }

    public TypeLoadFilters Build() => new TypeLoadFilters(myTypeNames.ToArray(), mySourceFiles.ToArray());
  }

  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftTypeLoadManager
  {
    private readonly SoftDebuggerSession mySession;
    private TypeLoadEventRequest myRequest;

    public SoftTypeLoadManager(SoftDebuggerSession session)
    {
      mySession = session;
    }

    /// <summary>Types already loaded when a filter asked for them: their load event will not come.</summary>
    public HashSet<TypeMirror> AlreadyLoadedTypes { get; } = new HashSet<TypeMirror>(MirrorEqualityComparer<TypeMirror>.Instance);

    public TypeLoadFilterBuilder CreateFilterBuilder() => new TypeLoadFilterBuilder();

    /// <summary>
    /// Replaces the type-load request of the runtime by one with the filters in force and the new ones.
    /// </summary>
    public void UpdateTypeLoadFilters(TypeLoadFilters filters)
    {
      var vm = mySession.VirtualMachine;
      var inForce = myRequest;
      inForce?.Disable();
      myRequest = vm.CreateTypeLoadRequest();
      myRequest.TypeNameFilter = (inForce?.TypeNameFilter ?? new string[0]).Union(filters.TypeNames).ToArray();
      myRequest.SourceFileFilter = (inForce?.SourceFileFilter ?? new string[0]).Union(filters.SourceFiles).ToArray();
      myRequest.Enable();
      foreach (var name in filters.TypeNames)
        AlreadyLoadedTypes.UnionWith(vm.GetTypes(name, false));
    }
  }
}
