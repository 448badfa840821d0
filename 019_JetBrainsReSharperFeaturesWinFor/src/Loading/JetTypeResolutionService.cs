/*
 * Resolves type and assembly names for the WinForms designer through a chain of lookups. The
 * constructor fills a type cache from the current app domain and registers reference and output
 * directories with the assembly loader. It may also load extra designer assemblies, whose routing
 * definitions take priority in GetType. GetType then tries the name-to-assembly map fed by
 * UpdateTypeToAssemblyCache, then the type cache and loader, and builds generic types from their
 * resolved arguments. ReferenceAssembly reports a loaded assembly's path through the
 * add-project-assembly signal.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Diagnostics;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Designers;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Designers.Fallback;
using JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model;
using JetBrains.Util;
using JetBrains.Util.Extension;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Loading
{
  public class JetTypeResolutionService
  {
    [NotNull]
    private readonly ISignal<FilePath> myAddProjectAssembly;

    private readonly DesignerMode myDesignerMode;

    [NotNull]
    private readonly ILogger myLogger;

    /// <summary>
    /// Keys are either plain full names from the app domain scan or the exact strings
    /// GetTypeInternal and GetType(name, assembly) resolved.
    /// </summary>
    [NotNull]
    private readonly Dictionary<string, Type> myTypeCache;

    /// <summary>
    /// Maps a type name to the assembly text that TryGetFromPredefinedTypeCache appends after a
    /// comma.
    /// </summary>
    [NotNull]
    private readonly Dictionary<string, string> myTypeNameToAssemblyCache = new Dictionary<string, string>();

    [NotNull]
    private readonly RoutedDefinitions myRoutedDefinitions = new RoutedDefinitions();

    public JetTypeResolutionService([NotNull] IReadOnlyList<FileSystemPath> referenceAssemblies,
      [NotNull] IReadOnlyList<FileSystemPath> outputDirectories,
      [NotNull] ISignal<FilePath> addProjectAssembly, DesignerMode designerMode, [NotNull] IAssemblyLoader assemblyLoader,
      [NotNull] ILogger logger)
    {
      myAddProjectAssembly = addProjectAssembly;
      myDesignerMode = designerMode;
      myLogger = logger;

      myTypeCache = new Dictionary<string, Type>();

      // An assembly whose GetTypes throws is skipped entirely, so none of its types are cached.
      foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
      {
        try
        {
          foreach (var type in assembly.GetTypes())
            if (type.FullName != null)
              myTypeCache[type.FullName] = type;
        }
        catch (Exception)
        {
        }
      }

      // Loader is dereferenced right below, so assemblyLoader must be a
      // WinFormsDesignerAssemblyLoader.
      Loader = assemblyLoader as WinFormsDesignerAssemblyLoader;

      using (var metadataLoader = new MetadataLoader(Array.Empty<VirtualFileSystemPath>()))
      {
        // Only references whose metadata loads and lacks ReferenceAssemblyAttribute are kept; a
        // failed load yields null, and null == false drops it.
        var designerReferences = referenceAssemblies
          .Where(a => metadataLoader.TryLoadFrom(a.ToVirtualFileSystemPath(), JetFunc<AssemblyNameInfo>.False, true, null)?.HasCustomAttribute(
            "System.Runtime.CompilerServices.ReferenceAssemblyAttribute") == false)
          .ToList();
        // Output directories are excluded here because they are registered separately on the next
        // lines.
        var rootDirectories = designerReferences.Select(a => a.Directory).Distinct().Except(outputDirectories)
          .ToArray();
        Loader.AddDirectories(rootDirectories);
        Loader.AddOutputDirectories(outputDirectories.ToArray());
        if (NeedLoadExtendedDesigners(designerReferences.ToArray()))
        {
          // The first relative server path is preferred; the second is tried only when no root
          // holds the first.
          var serverDirectory = rootDirectories.Select(d => d.Combine(RelativePath.Parse("Design\\WinForms\\17.0\\Server\\")))
            .Where(d => d.ExistsDirectory).ToArray();
          if (serverDirectory.IsEmpty())
            serverDirectory = rootDirectories
              .Select(d => d.Combine(RelativePath.Parse("Design\\WinForms\\Server\\"))).Where(d => d.ExistsDirectory)
              .ToArray();

          var extendedDesignersAssemblies = Loader.AddAndLoadDirectories(serverDirectory);
          // GetType consults these routes before any cache.
          myRoutedDefinitions.AddRoutingFrom(extendedDesignersAssemblies.ToArray());
        }
      }
    }

    /// <summary>
    /// Returns whether extra designer assemblies should be loaded. Explicit STANDARD or EXTENDED
    /// modes decide directly; otherwise the reference file names decide.
    /// </summary>
    private bool NeedLoadExtendedDesigners([NotNull] FileSystemPath[] references)
    {
      if (myDesignerMode == DesignerMode.STANDARD)
        return false;
      if (myDesignerMode == DesignerMode.EXTENDED)
        return true;
      var designerMode = DesignerMode.STANDARD;
      var theirReferencedAssemblies = references.Select(a => a.Name).ToArray();
      var knownDesignerMode = new[]
      {
        ("DevExpress", DesignerMode.STANDARD),
        ("Telerik", DesignerMode.EXTENDED),
        ("Infragistics", DesignerMode.STANDARD),
      };

      // Table order matters: the first prefix matched by any reference decides, case-sensitively.
      // References matching only the second prefix give EXTENDED and true; if the first prefix
      // also matches, STANDARD wins and the result is false.
      foreach (var thirdPartyControls in knownDesignerMode)
        if (theirReferencedAssemblies.Any(n => n.StartsWith(thirdPartyControls.Item1, StringComparison.Ordinal)))
        {
          designerMode = thirdPartyControls.Item2;
          myLogger.Info($"{thirdPartyControls.Item1} controls detected, designer will open in {designerMode} mode");
          return designerMode == DesignerMode.EXTENDED;
        }

      myLogger.Info($"No thirdparty controls detected, designer will open in {designerMode} mode");

      return false;
    }

    public WinFormsDesignerAssemblyLoader Loader { get; }

    public Assembly GetAssembly(string fullAssemblyName)
    {
      return Loader.SafeGetAssemblyByName(fullAssemblyName);
    }

    public Assembly GetAssembly(AssemblyName name, bool throwOnError)
    {
      var assembly = Loader.SafeGetAssemblyByName(name.FullName);
      if (assembly != null)
        return assembly;

      if (throwOnError)
        throw new TypeLoadException($"Failed to load assembly {name}");

      return null;
    }

    public Type GetType(string name, bool throwOnError)
    {
      var codeTypeReference = new CodeTypeReference(name);

      // Routed definitions are matched on the parsed base name and win over every other lookup.
      if (myRoutedDefinitions.TryGetDefinition(codeTypeReference.BaseType, out var definition))
        return definition.TargetType;

      // Raw text is used as the lookup key only when it has no bracket or backtick; otherwise the
      // base name parsed by CodeTypeReference is used.
      var hasNotResolvedParts = name.Contains("[") || name.Contains("`");

      var fullName = hasNotResolvedParts ? codeTypeReference.BaseType : name;

      var type = TryGetFromPredefinedTypeCache(fullName, out var cachedType) ? cachedType : GetTypeInternal(fullName);

      if (codeTypeReference.TypeArguments.Count != 0 && type != null)
      {
        var types = new List<Type>();
        // An unresolved type argument adds null, and a partly unresolvable generic then resolves
        // to null.
        foreach (CodeTypeReference typeArg in codeTypeReference.TypeArguments)
          types.Add(TryGetFromPredefinedTypeCache(typeArg.BaseType, out var cachedTypeArg)
            ? cachedTypeArg
            : GetTypeInternal(typeArg.BaseType));

        // All arguments must resolve before MakeGenericType is called.
        type = types.Contains(null) ? null : type.MakeGenericType(types.ToArray());
      }

      // An unresolved name ending in Designer returns FallbackDesignerFactory without the warning
      // below.
      if (type == null && codeTypeReference.BaseType.EndsWith("Designer"))
        return typeof(FallbackDesignerFactory);

      if (type == null)
        myLogger.Warn($"Unable to resolve type '{name}'");

      return type;
    }

    /// <summary>
    /// Resolves "Type, Assembly" strings. A cache hit returns at once. A name with no comma, or one
    /// starting with a comma, returns null.
    /// </summary>
    private Type GetTypeInternal(string name)
    {
      if (myTypeCache.TryGetValue(name, out var cachedType))
        return cachedType;

      var endTypePosition = name.IndexOf(",", StringComparison.Ordinal);
      if (endTypePosition <= 0)
        return null;

      var suggestedName = name;
      var typeName = suggestedName.Substring(0, endTypePosition);
      var assemblyName =
        suggestedName.Substring(endTypePosition + 1, name.Length - endTypePosition - 1).Trim();
      try
      {
        // in cases if name is "Type, <name of assembly without extension>" with has no directory info
        var assembly = Loader.SafeGetAssemblyByName(assemblyName);

        var type = Loader.SafeGetType(typeName, assembly);
        if (type == null)
          return null;

        // The result is cached under the whole qualified string, not the bare type name.
        myTypeCache[suggestedName] = type;
        return type;
      }
      catch (TypeLoadException)
      {
        // The retry uses the bare name, which has no comma, so it returns a cached type or null
        // without recursing further.
        return GetTypeInternal(typeName);
      }
      catch (BadImageFormatException)
      {
        return GetTypeInternal(typeName);
      }
    }

    /// <summary>
    /// The cache is keyed by name alone, so a hit ignores which assembly was passed.
    /// </summary>
    public Type GetType([NotNull] string name, [NotNull] Assembly assembly)
    {
      if (myTypeCache.TryGetValue(name, out var cachedType))
        return cachedType;

      var type = Loader.SafeGetType(name, assembly);
      if (type != null)
        myTypeCache[name] = type;

      return type;
    }

    /// <summary>
    /// Fires the signal only when the loader knows where this assembly was loaded from; otherwise
    /// nothing happens.
    /// </summary>
    public void ReferenceAssembly(AssemblyNameInfo name)
    {
      var assemblyLocation = Loader.GetLoadedAssemblyPath(name.FullName);
      if (assemblyLocation != null)
        myAddProjectAssembly.Fire(new FilePath(assemblyLocation.FullPath, false));
    }

    public void AddSearchableDirectory(FileSystemPath directoryPath)
    {
      Loader.AddDirectory(directoryPath);
    }

    public void ReferenceAssembly(AssemblyName name)
    {
      var assemblyLocation = GetPathOfAssembly(name);
      if (assemblyLocation != null)
        myAddProjectAssembly.Fire(new FilePath(assemblyLocation, false));
    }

    [CanBeNull]
    public string GetPathOfAssembly(AssemblyName name)
    {
      var location = Loader.GetLoadedAssemblyPath(name.FullName);
      return location?.FullPath;
    }

    /// <summary>
    /// For "Foo.Bar" mapped to "MyLib", resolves "Foo.Bar, MyLib" through GetTypeInternal, which
    /// caches it under that string.
    /// </summary>
    private bool TryGetFromPredefinedTypeCache(string name, out Type type)
    {
      type = null;

      // Names absent from the map fall through so the caller can use GetTypeInternal directly.
      if (!myTypeNameToAssemblyCache.ContainsKey(name))
        return false;

      var assemblyQualifiedName = name + ", " + myTypeNameToAssemblyCache[name];
      type = GetTypeInternal(assemblyQualifiedName);

      return type != null;
    }

    /// <summary>
    /// Each entry is "type|assembly"; later entries for the same type overwrite earlier ones.
    /// </summary>
    public void UpdateTypeToAssemblyCache(IEnumerable<string> typeToAssemblyCache)
    {
      foreach (var item in typeToAssemblyCache)
      {
        // Only the first and last segments are used, so an entry with no '|' maps a name to
        // itself.
        var type = item.Split('|').First();
        var assembly = item.Split('|').Last();
        myTypeNameToAssemblyCache[type] = assembly;
      }
    }
  }
}
