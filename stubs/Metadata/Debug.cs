// Stand-in for the metadata reader's debug data (JetBrains.Metadata.Debug): the documents, sequence
// points, local scopes and imports of a portable PDB, read with System.Reflection.Metadata.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using JetBrains.Metadata.Access;

namespace JetBrains.Metadata.Utils.PE.Directories
{
  public enum DebugInfoType { Portable, Embedded, Windows }
}

namespace JetBrains.Metadata.Debug
{
  public class DebugDocument
  {
    public DebugDocument(string url) { URL = url; }
    public string URL { get; }
    public override string ToString() => URL;
  }

  public class DebugSequencePoint
  {
    public DebugSequencePoint(DebugDocument document, int ilOffset, int startLine, int startColumn, int endLine, int endColumn)
    {
      Document = document;
      IlOffset = ilOffset;
      StartLine = startLine;
      StartColumn = startColumn;
      EndLine = endLine;
      EndColumn = endColumn;
    }

    public DebugDocument Document { get; }
    public int IlOffset { get; }
    public int StartLine { get; }
    public int StartColumn { get; }
    public int EndLine { get; }
    public int EndColumn { get; }
    public bool IsHidden => StartLine == 0xFEEFEE;
  }

  public class DebugLocal
  {
    public DebugLocal(string name, int index) { Name = name; Index = index; }
    public string Name { get; }
    public int Index { get; }
  }

  public class DebugScope
  {
    public DebugScope(int startOffset, int endOffset, IReadOnlyList<DebugLocal> locals)
    {
      StartOffset = startOffset;
      EndOffset = endOffset;
      Locals = locals;
    }

    public int StartOffset { get; }
    public int EndOffset { get; }
    public IReadOnlyList<DebugLocal> Locals { get; }
  }

  public class DebugImport
  {
    public DebugImport(string alias, string targetNamespace) { Alias = alias; TargetNamespace = targetNamespace; }
    public string Alias { get; }
    public string TargetNamespace { get; }
  }

  public class DebugMethod
  {
    public DebugMethod(MetadataToken token, IReadOnlyList<DebugSequencePoint> sequencePoints, IReadOnlyList<DebugScope> scopes, IReadOnlyList<DebugImport> imports)
    {
      Token = token;
      SequencePoints = sequencePoints;
      Scopes = scopes;
      Imports = imports;
    }

    public MetadataToken Token { get; }
    public IReadOnlyList<DebugSequencePoint> SequencePoints { get; }
    /// <summary>Local scopes, outermost first; nested ones lie inside the ones before them.</summary>
    public IReadOnlyList<DebugScope> Scopes { get; }
    public IReadOnlyList<DebugImport> Imports { get; }
    /// <summary>For a state machine's MoveNext, the token of the async or iterator method it was made from.</summary>
    public uint? KickoffMethod { get; set; }
  }

  /// <summary>The debug information of one module: its documents and the methods that have sequence points or scopes.</summary>
  public class DebugData
  {
    private readonly Dictionary<uint, DebugMethod> myMethods;

    public DebugData(IReadOnlyList<DebugDocument> documents, IEnumerable<DebugMethod> methods)
    {
      Documents = documents;
      myMethods = methods.ToDictionary(m => m.Token.Value);
    }

    public IReadOnlyList<DebugDocument> Documents { get; }
    public IEnumerable<DebugMethod> Methods => myMethods.Values;

    public DebugMethod TryGetMethod(MetadataToken token) => myMethods.TryGetValue(token.Value, out var method) ? method : null;

    /// <summary>The document with this path; separators and case of the path are not significant.</summary>
    public DebugDocument TryGetDocument(string path) =>
      Documents.FirstOrDefault(d => string.Equals(Normalize(d.URL), Normalize(path), StringComparison.OrdinalIgnoreCase));

    private static string Normalize(string path) => path?.Replace('\\', '/');

    public static DebugData ReadPortablePdb(byte[] pdb)
    {
      using (var provider = MetadataReaderProvider.FromPortablePdbStream(new MemoryStream(pdb)))
        return Read(provider.GetMetadataReader());
    }

    public static DebugData Read(MetadataReader reader)
    {
      var documents = new Dictionary<DocumentHandle, DebugDocument>();
      foreach (var handle in reader.Documents)
        documents[handle] = new DebugDocument(reader.GetString(reader.GetDocument(handle).Name));

      var methods = new List<DebugMethod>();
      foreach (var handle in reader.MethodDebugInformation)
      {
        var definition = handle.ToDefinitionHandle();
        var info = reader.GetMethodDebugInformation(handle);
        var points = info.SequencePointsBlob.IsNil
          ? new List<DebugSequencePoint>()
          : info.GetSequencePoints().Select(p => new DebugSequencePoint(documents[p.Document], p.Offset, p.StartLine, p.StartColumn, p.EndLine, p.EndColumn)).ToList();
        var scopes = new List<DebugScope>();
        var imports = new List<DebugImport>();
        foreach (var scopeHandle in reader.GetLocalScopes(definition))
        {
          var scope = reader.GetLocalScope(scopeHandle);
          var locals = scope.GetLocalVariables().Select(reader.GetLocalVariable)
            .Select(l => new DebugLocal(reader.GetString(l.Name), l.Index)).ToList();
          scopes.Add(new DebugScope(scope.StartOffset, scope.EndOffset, locals));
          if (imports.Count == 0 && !scope.ImportScope.IsNil)
            imports.AddRange(ReadImports(reader, scope.ImportScope));
        }
        if (points.Count > 0 || scopes.Count > 0)
          methods.Add(new DebugMethod(new MetadataToken((uint) MetadataTokens.GetToken(definition)), points, scopes, imports)
          {
            KickoffMethod = info.GetStateMachineKickoffMethod() is var kickoff && !kickoff.IsNil ? (uint) MetadataTokens.GetToken(kickoff) : (uint?) null
          });
      }
      return new DebugData(documents.Values.ToList(), methods);
    }

    private static IEnumerable<DebugImport> ReadImports(MetadataReader reader, ImportScopeHandle handle)
    {
      for (; !handle.IsNil; handle = reader.GetImportScope(handle).Parent)
        foreach (var import in reader.GetImportScope(handle).GetImports())
          if (import.Kind == ImportDefinitionKind.ImportNamespace || import.Kind == ImportDefinitionKind.AliasNamespace)
            yield return new DebugImport(import.Alias.IsNil ? null : System.Text.Encoding.UTF8.GetString(reader.GetBlobBytes(import.Alias)),
              System.Text.Encoding.UTF8.GetString(reader.GetBlobBytes(import.TargetNamespace)));
    }
  }
}
