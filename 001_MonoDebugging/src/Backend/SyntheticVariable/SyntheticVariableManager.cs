/*
 * Stores the session's synthetic variables by name, each as a value with its declared type. Create
 * and Set replace any entry of that name, and TryGet tells whether the name exists.
 */
using System.Collections.Generic;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Backend.SyntheticVariable
{
  /// <summary>The session's synthetic variables ($name): a value of the debuggee and its declared type, by name.</summary>
  [DebuggerSessionComponent]
  public class SyntheticVariableManager<TValue> where TValue : class
  {
    private readonly Dictionary<string, (TValue Value, IMetadataType Type)> myVariables = new Dictionary<string, (TValue, IMetadataType)>();

    /// <summary>
    /// A created name holds a null value, so TryGet finds it and returns null with the type.
    /// </summary>
    public void Create(string name, IMetadataType type) => myVariables[name] = (null, type);

    public void Set(string name, TValue value, IMetadataType type) => myVariables[name] = (value, type);

    public bool TryGet(string name, out TValue value, out IMetadataType type)
    {
      var found = myVariables.TryGetValue(name, out var variable);
      (value, type) = variable;
      return found;
    }
  }
}
