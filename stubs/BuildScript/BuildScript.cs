// Stand-in for the product's build system (JetBrains.Build, JetBrains.Application.BuildScript.*,
// JetBrains.Util.Storage): build steps are static methods marked [BuildStep] whose parameters are
// the artifacts they need and whose results are the artifacts they make. A product is split into
// subplatforms, each a folder of the sources with its assemblies.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Application.BuildScript.Solution;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Utils;
using JetBrains.Util;
using JetBrains.Util.Storage;

namespace JetBrains.Build
{
  [AttributeUsage(AttributeTargets.Method)]
  public sealed class BuildStepAttribute : Attribute
  {
  }
}

namespace JetBrains.Build.Serialization
{
  /// <summary>A method named by its type, its name and the assembly that holds the type.</summary>
  public sealed class AssemblyQualifiedTypeMemberName
  {
    public AssemblyQualifiedTypeMemberName(string typeName, string memberName, AssemblyNameInfo assembly)
    {
      TypeName = typeName;
      MemberName = memberName;
      Assembly = assembly;
    }

    public string TypeName { get; }
    public string MemberName { get; }
    public AssemblyNameInfo Assembly { get; }
    public override string ToString() => $"{TypeName}::{MemberName}, {Assembly.Name}";
  }
}

namespace JetBrains.Util.Storage
{
  /// <summary>A file's content, read when the item is made.</summary>
  public sealed class ImmutableFileItem
  {
    private ImmutableFileItem(FileSystemPath source, byte[] content)
    {
      Source = source;
      Content = content;
    }

    public FileSystemPath Source { get; }
    public byte[] Content { get; }

    public static ImmutableFileItem CreateFromDisk(FileSystemPath path) => new ImmutableFileItem(path, File.ReadAllBytes(path.FullPath));
  }
}

namespace JetBrains.Application.BuildScript.Solution
{
  public sealed class SubplatformName : IEquatable<SubplatformName>
  {
    public SubplatformName(string relativePath) { RelativePath = RelativePath.Parse(relativePath); }
    public RelativePath RelativePath { get; }
    public bool Equals(SubplatformName other) => other != null && RelativePath.Path == other.RelativePath.Path;
    public override bool Equals(object obj) => Equals(obj as SubplatformName);
    public override int GetHashCode() => RelativePath.Path.GetHashCode();
    public override string ToString() => RelativePath.Path;
  }

  /// <summary>Every subplatform of the product.</summary>
  public class AllAssembliesOnEverything
  {
    public AllAssembliesOnEverything(IEnumerable<Subplatform> subplatforms) { Subplatforms = subplatforms.ToList(); }
    public IReadOnlyList<Subplatform> Subplatforms { get; }
  }

  /// <summary>A part of the product and the names of its assemblies.</summary>
  public class Subplatform
  {
    public Subplatform(SubplatformName name, IEnumerable<string> assemblyNames)
    {
      Name = name;
      AssemblyNames = assemblyNames.ToList();
    }

    public SubplatformName Name { get; }
    public IReadOnlyList<string> AssemblyNames { get; }
  }

  /// <summary>A subplatform built from the sources, as opposed to one taken prebuilt.</summary>
  public class SubplatformOnSources : Subplatform
  {
    public SubplatformOnSources(SubplatformName name, IEnumerable<string> assemblyNames) : base(name, assemblyNames) { }
  }

  public enum PackageFileRole { ProductBinary, Other }

  /// <summary>A file that goes into a subplatform's package.</summary>
  public sealed class SubplatformFileForPackagingFast
  {
    public SubplatformFileForPackagingFast(SubplatformName subplatform, ImmutableFileItem file, PackageFileRole role)
    {
      Subplatform = subplatform;
      File = file;
      Role = role;
    }

    public SubplatformName Subplatform { get; }
    public ImmutableFileItem File { get; }
    public PackageFileRole Role { get; }
  }
}

namespace JetBrains.Application.BuildScript
{
  public static class AllAssembilesEx
  {
    /// <summary>The subplatform that holds the class's assembly; null when none does.</summary>
    public static Subplatform FindSubplatformByClass<T>(this AllAssembliesOnEverything all) =>
      all.Subplatforms.FirstOrDefault(subplatform => subplatform.AssemblyNames.Contains(typeof(T).Assembly.GetName().Name));
  }
}

namespace JetBrains.Application.BuildScript.Compile
{
  /// <summary>The product built from the sources under its home folder.</summary>
  public class AllAssembliesOnSources
  {
    public AllAssembliesOnSources(FileSystemPath productHomeDir) { ProductHomeDir = productHomeDir; }
    public FileSystemPath ProductHomeDir { get; }
  }
}

namespace JetBrains.Application.BuildScript.DepsJson
{
  /// <summary>A request for the deps.json of a host executable of a subplatform.</summary>
  public class DepsJsonFile
  {
    public string Host { get; set; }
    public SubplatformName Subplatform { get; set; }
  }
}

namespace JetBrains.Application.BuildScript.Application
{
  public static class GlobalDefines
  {
    public static readonly Version SemanticVersion = new Version(1, 0, 0);
  }

  public sealed class ProductNameAndVersionArtifact
  {
    public ProductNameAndVersionArtifact(string companyNameShort, string companyNameLegal, string productName, Version version)
    {
      CompanyNameShort = companyNameShort;
      CompanyNameLegal = companyNameLegal;
      ProductName = productName;
      Version = version;
    }

    public string CompanyNameShort { get; }
    public string CompanyNameLegal { get; }
    public string ProductName { get; }
    public Version Version { get; }
  }
}

namespace JetBrains.Application.BuildScript.Helpers.Icons
{
  public static class CoreImages
  {
    public const string GenericProductIcon = "GenericProductIcon.ico";
  }
}

namespace JetBrains.Application.BuildScript.Install.Launcher
{
  using JetBrains.Application.BuildScript.Application;

  public enum JetRid { LinuxGlibcArm64, LinuxGlibcX64, MacOsArm64, MacOsX64, WindowsArm64, WindowsX64 }

  public enum LauncherSubsystem { Console, Windows }

  public sealed class LauncherConfig
  {
    private LauncherConfig(JetRid rid, LauncherSubsystem subsystem)
    {
      Rid = rid;
      Subsystem = subsystem;
    }

    public JetRid Rid { get; }
    public LauncherSubsystem Subsystem { get; }
    public static LauncherConfig CreateNative(JetRid rid, LauncherSubsystem subsystem) => new LauncherConfig(rid, subsystem);
    public override string ToString() => $"{Rid} ({Subsystem})";
  }

  /// <summary>The launcher file name of each configuration, without the extension.</summary>
  public sealed class LauncherNamingScheme
  {
    public LauncherNamingScheme(IDictionary<LauncherConfig, string> names) { Names = new Dictionary<LauncherConfig, string>(names); }
    public IReadOnlyDictionary<LauncherConfig, string> Names { get; }
  }

  /// <summary>Makes the native launchers that start a managed executable of a subplatform.</summary>
  public class LauncherInstallHelper
  {
    /// <summary>What the launchers are made from; every With* gives a changed copy.</summary>
    public sealed class StuffingParams
    {
      public RelativePath CoreClrExecuteAssembly { get; private set; }
      public SubplatformName Subplatform { get; private set; }
      public IReadOnlyList<LauncherConfig> LauncherConfigurations { get; private set; } = new LauncherConfig[0];
      public string AppIcon { get; private set; }
      public ProductNameAndVersionArtifact Product { get; private set; }
      public LauncherNamingScheme NamingScheme { get; private set; }

      private StuffingParams With(Action<StuffingParams> change)
      {
        var copy = (StuffingParams) MemberwiseClone();
        change(copy);
        return copy;
      }

      public StuffingParams WithCoreClrExecuteAssembly(RelativePath assembly) => With(p => p.CoreClrExecuteAssembly = assembly);
      public StuffingParams WithSubplatform(SubplatformName subplatform) => With(p => p.Subplatform = subplatform);
      public StuffingParams WithConfigurations(params LauncherConfig[] configurations) => With(p => p.LauncherConfigurations = configurations);
      public StuffingParams WithAppIcon(string icon) => With(p => p.AppIcon = icon);
      public StuffingParams WithProduct(ProductNameAndVersionArtifact product) => With(p => p.Product = product);
      public StuffingParams WithNamingScheme(LauncherNamingScheme scheme) => With(p => p.NamingScheme = scheme);
    }

    private readonly FileSystemPath myOutputDir;

    public LauncherInstallHelper(FileSystemPath outputDir) { myOutputDir = outputDir; }

    /// <summary>Writes one launcher file per configuration, naming the assembly it starts, into the
    /// output folder's runtime folder, and gives them as files of the subplatform.</summary>
    public Task<IReadOnlyCollection<SubplatformFileForPackagingFast>> EmbedInSubplatformAsync(Lifetime lifetime, StuffingParams stuff, ILogger logger)
    {
      var files = new List<SubplatformFileForPackagingFast>();
      foreach (var config in stuff.LauncherConfigurations)
      {
        lifetime.ThrowIfNotAlive();
        var name = stuff.NamingScheme?.Names.TryGetValue(config, out var n) == true && n.Length > 0 ? n : stuff.Product?.ProductName ?? "launcher";
        var path = myOutputDir / config.Rid.ToString() / (name + (config.Rid.ToString().StartsWith("Windows") ? ".exe" : ""));
        Directory.CreateDirectory(path.Parent.FullPath);
        File.WriteAllText(path.FullPath, $"{stuff.CoreClrExecuteAssembly} {config.Subsystem}");
        logger.Info($"Launcher {path} for {config}");
        files.Add(new SubplatformFileForPackagingFast(stuff.Subplatform, ImmutableFileItem.CreateFromDisk(path), PackageFileRole.ProductBinary));
      }
      return Task.FromResult<IReadOnlyCollection<SubplatformFileForPackagingFast>>(files);
    }
  }
}
