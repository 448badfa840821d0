using System;
using System.Linq;
using Debugger.Common.ManagedSymbols;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;

namespace Mono.Debugging.Win32.Utils
{
  public static class CorSymbolUtil
  {
    /// <summary>The debug symbols of the function's method, when its module has symbols.</summary>
    [CanBeNull]
    public static IManagedSymbolMethod GetSymbolMethod(ICorDebugFunction function, CorDebuggerSession session, bool canGetInfoFromHost) =>
      session.AppDomainsManager.TryGetModuleInfo(function.GetModule())?.Reader?.GetMethod(function.GetToken());
  }

  public static class TypeNamingUtil
  {
    /// <summary>"System.Collections.Generic.List`1[[System.Int32, mscorlib]], mscorlib" becomes "System.Collections.Generic.List`1".</summary>
    public static string NormalizeTypeName(string typeName)
    {
      var end = typeName.IndexOfAny(new[] { '[', ',' });
      return (end < 0 ? typeName : typeName.Substring(0, end)).Trim();
    }
  }
}
