using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Lifetimes;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.ObjectId;
using Mono.Debugging.Win32;
using Mono.Debugging.Win32.CorAppDomainsInfo;

namespace Mono.Debugging.Win32
{
  /// <summary>A value of the debuggee, as the runtime's debugging interface hands it out.</summary>
  public interface ICorValue
  {
    ICorDebugValue Value { get; }
  }

  public class SimpleCorValue : ICorValue
  {
    private SimpleCorValue(ICorDebugValue value)
    {
      Value = value;
    }

    public ICorDebugValue Value { get; }

    [CanBeNull, ContractAnnotation("null => null; notnull => notnull")]
    public static SimpleCorValue Create([CanBeNull] ICorDebugValue value) => value == null ? null : new SimpleCorValue(value);
  }

  public enum ExternalCodeInfo
  {
    UserCode,
    External
  }

  /// <summary>
  /// A frame is user code when its module's debug symbols were found, like Just My Code decides.
  /// </summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorExternalCodeInfoProvider
  {
    private readonly CorAppDomainsManager myAppDomainsManager;

    public CorExternalCodeInfoProvider(CorAppDomainsManager appDomainsManager)
    {
      myAppDomainsManager = appDomainsManager;
    }

    public ExternalCodeInfo GetFrameInfo([CanBeNull] ICorDebugFrame frame)
    {
      var module = frame?.GetFunction()?.GetModule();
      return module != null && myAppDomainsManager.TryGetModuleInfo(module)?.Reader != null ? ExternalCodeInfo.UserCode : ExternalCodeInfo.External;
    }
  }
}

namespace Mono.Debugging.Backend.ObjectId
{
  /// <summary>Object ids: labels the user gives to values to find them again later.</summary>
  public interface IObjectIdManager<TValue> where TValue : class
  {
    [CanBeNull] string GetObjectId(IValueReference value);
    string MakeObjectId(IValueReference value, string label, bool isUserDefined);
    void RegisterObjectIdListener(IObjectIdListener listener, Lifetime lifetime);
  }

  /// <summary>Object ids are the objects the user made in the session: compiled expressions may name them.</summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorObjectIdManager : IObjectIdManager<ICorValue>, Mono.Debugging.Evaluation.NewGen.Compilation.IUserObjects<ICorValue>
  {
    private readonly Dictionary<string, IValueReference> myIds = new Dictionary<string, IValueReference>();

    public string GetObjectId(IValueReference value) => myIds.FirstOrDefault(pair => pair.Value == value).Key;

    public string MakeObjectId(IValueReference value, string label, bool isUserDefined)
    {
      myIds[label] = value;
      return label;
    }

    public IEnumerable<IValueReference<ICorValue>> GetAllObjects(Mono.Debugging.Client.Values.Render.IValueFetchOptions options) =>
      myIds.Values.OfType<IValueReference<ICorValue>>();

    public IValueReference<ICorValue> GetObject(string name, Mono.Debugging.Client.DebuggerOptions.IEvaluationOptions options) =>
      myIds.TryGetValue(name, out var value) ? value as IValueReference<ICorValue> : null;

    /// <summary>Listeners hear of removed ids; nothing removes one yet.</summary>
    public void RegisterObjectIdListener(IObjectIdListener listener, Lifetime lifetime)
    {
    }
  }
}
