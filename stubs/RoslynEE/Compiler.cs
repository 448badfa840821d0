// Stand-in for the compiler members the debugger calls that the public compiler API does not serve
// (Microsoft.CodeAnalysis internals and its expression-evaluator layer's small types): binder flags,
// error codes, diagnostic bags and arguments, pooled builders, assembly and module symbols. All of it
// is built on the public Microsoft.CodeAnalysis.CSharp API and System.Reflection.Metadata.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Symbols.Metadata.PE;

namespace Microsoft.CodeAnalysis
{
  /// <summary>The identity of an assembly image and the identities it references.</summary>
  public class PEAssembly
  {
    public PEAssembly(AssemblyIdentity identity, ImmutableArray<AssemblyIdentity> assemblyReferences)
    {
      Identity = identity;
      AssemblyReferences = assemblyReferences;
    }

    public AssemblyIdentity Identity { get; }
    public ImmutableArray<AssemblyIdentity> AssemblyReferences { get; }
  }

  public static class MetadataReferenceEx
  {
    public static Metadata GetMetadataNoCopy(this PortableExecutableReference reference) => reference.GetMetadata();

    public static PEAssembly GetAssembly(this AssemblyMetadata metadata)
    {
      var reader = metadata.GetModules()[0].GetMetadataReader();
      return new PEAssembly(ToIdentity(reader.GetAssemblyDefinition().GetAssemblyName()),
        reader.AssemblyReferences.Select(h => ToIdentity(reader.GetAssemblyReference(h).GetAssemblyName())).ToImmutableArray());
    }

    private static AssemblyIdentity ToIdentity(System.Reflection.AssemblyName name) => AssemblyIdentity.FromAssemblyReference(name);

    extension(AssemblyIdentity)
    {
      public static AssemblyIdentity FromAssemblyReference(System.Reflection.AssemblyName name)
      {
        var key = name.GetPublicKey();
        var hasKey = key is { Length: > 0 };
        return new AssemblyIdentity(name.Name, name.Version ?? new Version(0, 0, 0, 0), name.CultureName ?? "",
          (hasKey ? key : name.GetPublicKeyToken() ?? Array.Empty<byte>()).ToImmutableArray(), hasKey);
      }
    }

    public static Guid GetModuleVersionId(this PortableExecutableReference reference) =>
      reference.GetMetadata() is AssemblyMetadata assembly ? assembly.GetModules()[0].GetModuleVersionId() : ((ModuleMetadata) reference.GetMetadata()).GetModuleVersionId();
  }

  /// <summary>Identities are equal when name, version, culture and public key token are.</summary>
  public sealed class AssemblyIdentityEqualityComparer : IEqualityComparer<AssemblyIdentity>
  {
    public static readonly AssemblyIdentityEqualityComparer Instance = new AssemblyIdentityEqualityComparer();

    public bool Equals(AssemblyIdentity x, AssemblyIdentity y) =>
      ReferenceEquals(x, y) || x != null && y != null && string.Equals(x.Name, y.Name, StringComparison.OrdinalIgnoreCase) &&
      x.Version == y.Version && string.Equals(x.CultureName, y.CultureName, StringComparison.OrdinalIgnoreCase) && x.PublicKeyToken.SequenceEqual(y.PublicKeyToken);

    public int GetHashCode(AssemblyIdentity obj) => StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Name) ^ obj.Version.GetHashCode();
  }

  public static class SyntaxNodeEx
  {
    extension(SyntaxNode node)
    {
      public Location Location => node.GetLocation();
    }
  }

  /// <summary>A growable list of diagnostics, as the compiler's internal bag.</summary>
  public sealed class DiagnosticBag
  {
    private readonly List<Diagnostic> myDiagnostics = new List<Diagnostic>();
    /// <summary>
    /// Each call allocates a new bag, and ToReadOnlyAndFree only copies the diagnostics out and
    /// leaves the bag as it was, unlike Roslyn, which takes bags from a pool and returns them to it
    /// on free.
    /// </summary>
    public static DiagnosticBag GetInstance() => new DiagnosticBag();
    public void Add(Diagnostic diagnostic) => myDiagnostics.Add(diagnostic);
    public void AddRange(IEnumerable<Diagnostic> diagnostics) => myDiagnostics.AddRange(diagnostics);
    public bool HasAnyErrors() => myDiagnostics.Any(d => d.Severity == DiagnosticSeverity.Error);
    public ImmutableArray<Diagnostic> ToReadOnlyAndFree() => myDiagnostics.ToImmutableArray();
    public override string ToString() => string.Join(Environment.NewLine, myDiagnostics);
  }

  public static class DiagnosticEx
  {
    private static readonly ConditionalWeakTable<Diagnostic, IReadOnlyList<object>> ourArguments = new ConditionalWeakTable<Diagnostic, IReadOnlyList<object>>();

    /// <summary>
    /// Code is parsed from the id text here, whereas Roslyn keeps it as a number; an id whose tail
    /// is not all digits gives 0.
    /// </summary>
    extension(Diagnostic diagnostic)
    {
      /// <summary>The number of the diagnostic id: 246 for CS0246.</summary>
      public int Code => int.TryParse(diagnostic.Id.Substring(2), out var code) ? code : 0;

      public bool IsUnsuppressedError => diagnostic.Severity == DiagnosticSeverity.Error && !diagnostic.IsSuppressed;

      /// <summary>
      /// The arguments of the message, recovered by matching the message against its format;
      /// arguments that name an assembly come back as assembly symbols.
      /// </summary>
      public IReadOnlyList<object> Arguments => ourArguments.GetValue(diagnostic, ParseArguments);
    }

    /// <summary>
    /// Roslyn keeps the objects the message was formatted from, but here they are recovered as text
    /// by turning the format into a pattern with one lazy group per placeholder, so a message that
    /// does not match, or a format with no placeholders, gives no arguments.
    /// </summary>
    private static IReadOnlyList<object> ParseArguments(Diagnostic diagnostic)
    {
      var format = diagnostic.Descriptor.MessageFormat.ToString(CultureInfo.InvariantCulture);
      var message = diagnostic.GetMessage(CultureInfo.InvariantCulture);
      var indexes = Regex.Matches(format, @"\{(\d+)\}").Select(m => int.Parse(m.Groups[1].Value)).ToList();
      var pattern = "^" + Regex.Replace(Regex.Escape(format), @"\\\{(\d+)}", m => $"(?<a{m.Groups[1].Value}>.*?)") + "$";
      var match = Regex.Match(message, pattern, RegexOptions.Singleline);
      if (!match.Success || indexes.Count == 0) return Array.Empty<object>();
      return Enumerable.Range(0, indexes.Max() + 1).Select(i => ToArgument(match.Groups["a" + i].Value)).ToArray();
    }

    private static object ToArgument(string text) =>
      text.Contains("Version=") && AssemblyIdentity.TryParseDisplayName(text, out var identity) ? new PEAssemblySymbol(identity) : text;
  }
}

namespace Microsoft.CodeAnalysis.CSharp
{
  [Flags]
  public enum BinderFlags : uint
  {
    None = 0,
    SuppressObsoleteChecks = 1 << 0,
    IgnoreAccessibility = 1 << 1,
    UnsafeRegion = 1 << 2,
    UncheckedRegion = 1 << 3,
    AllowAwaitInUnsafeContext = 1 << 4,
    IgnoreCorLibraryDuplicatedTypes = 1 << 5
  }

  /// <summary>
  /// Holds only these codes, whereas Roslyn's ErrorCode has one member for each compiler
  /// diagnostic.
  /// </summary>
  public enum ErrorCode
  {
    ERR_NoTypeDef = 12,
    ERR_NoImplicitConv = 29,
    ERR_DottedTypeNameNotFoundInNS = 234,
    ERR_SingleTypeNameNotFound = 246,
    ERR_BadArgType = 1503,
    ERR_NoSuchMemberOrExtension = 1061,
    ERR_QueryNoProviderStandard = 1936
  }

  /// <summary>
  /// Binder flags and ignored-accessibility assemblies are kept beside the options; the public
  /// options carry what they can express (unsafe code, unchecked arithmetic). Accessibility is
  /// checked as the language says.
  /// </summary>
  public static class CSharpCompilationOptionsEx
  {
    private static readonly ConditionalWeakTable<CompilationOptions, object> ourFlags = new ConditionalWeakTable<CompilationOptions, object>();

    public static CSharpCompilationOptions WithTopLevelBinderFlags(this CSharpCompilationOptions options, BinderFlags flags)
    {
      // Apart from UnsafeRegion and UncheckedRegion, the flags change nothing in the compilation
      // here.
      var result = options.WithAllowUnsafe(options.AllowUnsafe || (flags & BinderFlags.UnsafeRegion) != 0)
        .WithOverflowChecks(options.CheckOverflow && (flags & BinderFlags.UncheckedRegion) == 0);
      // The flags are tied to this one options instance, so a later With call that changes
      // anything returns options without them and GetTopLevelBinderFlags gives None; Roslyn's
      // options carry their binder flags through such copies.
      ourFlags.AddOrUpdate(result, flags);
      return result;
    }

    public static BinderFlags GetTopLevelBinderFlags(this CompilationOptions options) =>
      ourFlags.TryGetValue(options, out var flags) && flags is BinderFlags binderFlags ? binderFlags : BinderFlags.None;

    /// <summary>Higher versions of a referenced assembly win over lower ones; the public compiler unifies them by itself.</summary>
    public static CSharpCompilationOptions WithReferencesSupersedeLowerVersions(this CSharpCompilationOptions options, bool value) => options;

    public static CompilationOptions WithIgnoreAccessibilityOptions(this CSharpCompilationOptions options, ImmutableArray<string> assemblies, string assemblyName)
    {
      var result = options.WithMetadataImportOptions(MetadataImportOptions.All);
      ourFlags.AddOrUpdate(result, options.GetTopLevelBinderFlags());
      return result;
    }
  }
}

namespace Microsoft.CodeAnalysis.CSharp.Symbols
{
  public abstract class TypeSymbol { }
  public abstract class LocalSymbol { }
}

namespace Microsoft.CodeAnalysis.CSharp.Symbols.Metadata.PE
{
  public class PEAssemblySymbol
  {
    public PEAssemblySymbol(AssemblyIdentity identity) { Identity = identity; }
    public AssemblyIdentity Identity { get; }
    public override string ToString() => Identity.GetDisplayName();
  }

  public class PEModuleReader
  {
    private readonly PEReader myReader;
    public PEModuleReader(PEReader reader) { myReader = reader; }

    public MethodBodyBlock GetMethodBodyOrThrow(MethodDefinitionHandle handle)
    {
      var rva = myReader.GetMetadataReader().GetMethodDefinition(handle).RelativeVirtualAddress;
      if (rva == 0) throw new BadImageFormatException("The method has no body");
      return myReader.GetMethodBody(rva);
    }
  }

  public class PEModuleMetadata
  {
    public PEModuleMetadata(PEReader reader)
    {
      Module = new PEModuleReader(reader);
      MetadataReader = reader.GetMetadataReader();
    }

    public PEModuleReader Module { get; }
    public MetadataReader MetadataReader { get; }
  }

  /// <summary>A referenced module, found by its version id; its image is read from the reference's file.</summary>
  public class PEModuleSymbol
  {
    public PEModuleSymbol(PortableExecutableReference reference) { Reference = reference; }
    public PortableExecutableReference Reference { get; }

    public PEModuleMetadata GetMetadata() =>
      new PEModuleMetadata(new PEReader(File.ReadAllBytes(Reference.FilePath ?? throw new InvalidOperationException("The module has no file")).ToImmutableArray()));
  }

  public class PENamedTypeSymbol
  {
    public PENamedTypeSymbol(INamedTypeSymbol symbol) { Symbol = symbol; }
    public INamedTypeSymbol Symbol { get; }
    public INamespaceSymbol ContainingNamespace => Symbol.ContainingNamespace;

    /// <summary>The type parameters of the containing types, outermost first, then this type's.</summary>
    public ImmutableArray<ITypeParameterSymbol> GetAllTypeParameters() =>
      (Symbol.ContainingType == null ? ImmutableArray<ITypeParameterSymbol>.Empty : new PENamedTypeSymbol(Symbol.ContainingType).GetAllTypeParameters())
      .AddRange(Symbol.TypeParameters);
  }

  public class PEMethodSymbol
  {
    public PEMethodSymbol(IMethodSymbol symbol) { Symbol = symbol; }
    public IMethodSymbol Symbol { get; }
    public PENamedTypeSymbol ContainingType => new PENamedTypeSymbol(Symbol.ContainingType);
    public ImmutableArray<ITypeParameterSymbol> TypeParameters => Symbol.TypeParameters;
  }
}

namespace Microsoft.CodeAnalysis.PooledObjects
{
  /// <summary>
  /// Derives from List and allocates on each GetInstance, with no Free, unlike Roslyn's pooled
  /// builder.
  /// </summary>
  public sealed class ArrayBuilder<T> : List<T>
  {
    public static ArrayBuilder<T> GetInstance() => new ArrayBuilder<T>();
    public ImmutableArray<T> ToImmutable() => this.ToImmutableArray();
  }
}

namespace Microsoft.CodeAnalysis.CodeGen
{
  internal static class NamespaceMarker { }
}

namespace Microsoft.CodeAnalysis.Debugging
{
  public enum ImportTargetKind { Namespace }
}

namespace Microsoft.VisualStudio.Debugger.Clr
{
  public enum DkmClrAliasKind { Variable }
}

namespace Microsoft.VisualStudio.Debugger.Evaluation
{
  [Flags]
  public enum DkmEvaluationFlags { None = 0, TreatAsExpression = 1 }
}

namespace Roslyn.Utilities
{
  public static class EnumerableEx
  {
    public static void Deconstruct<TKey, TElement>(this IGrouping<TKey, TElement> grouping, out TKey key, out IEnumerable<TElement> elements)
    {
      key = grouping.Key;
      elements = grouping;
    }

    public static ImmutableArray<TResult> SelectAsArray<T, TResult>(this IEnumerable<T> source, Func<T, TResult> selector) =>
      source.Select(selector).ToImmutableArray();
  }
}
