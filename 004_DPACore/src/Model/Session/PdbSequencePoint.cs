namespace DPA.Core.Model.Session
{
  /// <summary>
  /// A sequence point as a module's debug information lists it; only IModulePdb names it, as this
  /// program reads no PDB.
  /// </summary>
  public readonly struct SequencePoint
  {
  }
}
