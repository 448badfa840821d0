namespace DPA.Core.SolutionComponents.DPA
{
  /// <summary>
  /// Finds the file of the solution a document path from a PDB names; the solution scope registers
  /// it, and nothing in this program asks it yet.
  /// </summary>
  public class PdbFileNameToSolutionFile
  {
  }
}
