namespace DPA.Core.Model.Session
{
  /// <summary>
  /// A sequence point as a module's debug information lists it; only IModulePdb names it.
  /// </summary>
  public readonly struct SequencePoint
  {
  }
}
