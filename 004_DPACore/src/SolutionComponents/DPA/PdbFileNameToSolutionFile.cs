using System.Collections.Generic;
using System.IO;
using System.Linq;
using JetBrains.ProjectModel;

namespace DPA.Core.SolutionComponents.DPA
{
  /// <summary>
  /// Finds the file of the solution a document path from a PDB names, by the file name and the
  /// longest common tail of the path, since the PDB may come from a build on another machine.
  /// </summary>
  public class PdbFileNameToSolutionFile
  {
    private readonly string mySolutionDirectory;
    private ILookup<string, string> myFilesByName;

    public PdbFileNameToSolutionFile(ISolution solution) => mySolutionDirectory = solution.SolutionDirectory;

    public string TryFind(string pdbDocumentPath)
    {
      myFilesByName ??= Directory.EnumerateFiles(mySolutionDirectory, "*", SearchOption.AllDirectories)
        .ToLookup(path => Path.GetFileName(path).ToLowerInvariant());
      var parts = Split(pdbDocumentPath);
      return myFilesByName[parts.Last().ToLowerInvariant()]
        .OrderByDescending(candidate => Split(candidate).Reverse().Zip(parts.Reverse(), (a, b) => (a, b)).TakeWhile(p => string.Equals(p.a, p.b, System.StringComparison.OrdinalIgnoreCase)).Count())
        .FirstOrDefault();
    }

    private static IList<string> Split(string path) => path.Split('/', '\\').Where(part => part.Length > 0).ToList();
  }
}
