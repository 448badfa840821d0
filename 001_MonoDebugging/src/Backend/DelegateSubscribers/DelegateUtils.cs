using System.Linq;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;

namespace Mono.Debugging.Backend.DelegateSubscribers
{
  public static class DelegateUtils
  {
    /// <summary>
    /// The one method of the target's type that fits the delegate's Invoke signature, found from
    /// metadata alone; null when there is none or more than one.
    /// </summary>
    public static IMetadataMethodLite TryGetMetadataWithoutRuntimeInvokes(IMetadataTypeLite delegateType, IMetadataTypeLite objectType)
    {
      if (!(delegateType is JetMetadataTypeLite { Type: IMetadataClassType delegateClass }) || !(objectType is JetMetadataTypeLite { Type: IMetadataClassType targetClass }))
        return null;
      var invoke = delegateClass.Type.GetMethods().First(m => m.Name == "Invoke");
      var parameters = invoke.Parameters.Select(p => p.Type.SubstituteGenericArguments(delegateClass)).ToArray();
      var candidates = targetClass.Type.GetMethods().Where(m => !m.IsConstructor() && m.Parameters.Length == parameters.Length &&
        m.Parameters.Select(p => p.Type.SubstituteGenericArguments(targetClass)).Zip(parameters, (a, b) => a.IsEqualTo(b)).All(x => x)).ToList();
      return candidates.Count == 1 ? candidates[0].ToLite(targetClass) : null;
    }
  }
}
