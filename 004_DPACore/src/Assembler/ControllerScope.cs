using BeatyBit.Armature.Core;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Lifetimes;

namespace DPA.Core.Assembler
{
  /// <summary>
  /// The container of the session mediation, which configurators fill through
  /// IControllerScopeConfigurator.
  /// </summary>
  public sealed class ControllerScope : StandardScope
  {
    public ControllerScope(Lifetime lifetime, params Builder[] parentBuilders) : base(lifetime, parentBuilders)
    {
    }
  }
}
