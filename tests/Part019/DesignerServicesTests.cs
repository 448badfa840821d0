/*
 * Checks the WinForms designer's helper services. Type resolution runs over assemblies written on
 * the fly with Mono.Cecil, and the tests check how a vendor's extended designer is chosen over the
 * fallback designer factory. Key bindings must act on a service taken from a service container.
 * Each assembly goes into its own temporary folder under a Guid-based name, so runs do not collide
 * on file or assembly names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Designers;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Designers.Fallback;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Commands;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Keyboard;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Loading;
using JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Cecil;
using Xunit;

namespace Tests.Part019
{
  public class DesignerServicesTests
  {
    /// <summary>Writes an assembly file holding one empty public class.</summary>
    private static string WriteAssembly(string directory, string name, string typeNamespace, string typeName)
    {
      Directory.CreateDirectory(directory);
      using var assembly = AssemblyDefinition.CreateAssembly(new AssemblyNameDefinition(name, new Version(1, 0)), name, ModuleKind.Dll);
      var module = assembly.MainModule;
      // The one class is public and derives from object.
      module.Types.Add(new TypeDefinition(typeNamespace, typeName, Mono.Cecil.TypeAttributes.Public | Mono.Cecil.TypeAttributes.Class, module.TypeSystem.Object));
      var path = Path.Combine(directory, name + ".dll");
      assembly.Write(path);
      return path;
    }

    private static JetTypeResolutionService CreateService(string reference, DesignerMode mode, List<FilePath> fired)
    {
      var signal = new Signal<FilePath>();
      // Every path the service raises is appended to fired, which the caller inspects.
      signal.Advise(Lifetime.Eternal, fired.Add);
      // One reference path and an empty second path array.
      return new JetTypeResolutionService(new[] {FileSystemPath.Parse(reference)}, new FileSystemPath[0], signal, mode,
        new WinFormsDesignerAssemblyLoader(), Logger.GetLogger("Tests019"));
    }

    [Fact]
    public void ResolvesReferencedTypesFallsBackForDesignersAndReportsTheAssembly()
    {
      var name = "Widgets" + Guid.NewGuid().ToString("N");
      var path = WriteAssembly(Path.Combine(Path.GetTempPath(), name), name, "Widgets", "Gauge");
      var fired = new List<FilePath>();
      var service = CreateService(path, DesignerMode.AUTO, fired);

      Assert.Equal("Widgets.Gauge", service.GetType("Widgets.Gauge, " + name, false).FullName);
      // Unlike Widgets.Missing, the unknown Widgets.MissingDesigner resolves to the fallback
      // factory instead of null.
      Assert.Equal(typeof(FallbackDesignerFactory), service.GetType("Widgets.MissingDesigner", false));
      Assert.Null(service.GetType("Widgets.Missing", false));
      // A generic whose argument cannot be resolved gives null rather than throwing.
      Assert.Null(service.GetType("System.Collections.Generic.List`1[[Widgets.Missing]]", false));

      // Referencing the assembly by name raises the signal once with the full path of its file.
      service.ReferenceAssembly(new AssemblyName(name));
      Assert.Equal(FileSystemPath.Parse(path).FullPath, Assert.Single(fired).Path);
    }

    [Theory]
    [InlineData("Telerik", DesignerMode.AUTO, true)]
    [InlineData("DevExpress", DesignerMode.AUTO, false)]
    [InlineData("Telerik", DesignerMode.STANDARD, false)]
    public void ExtendedDesignersComeFromTheServerFolderForTheVendorOrMode(string vendor, DesignerMode mode, bool extended)
    {
      var id = Guid.NewGuid().ToString("N");
      var root = Path.Combine(Path.GetTempPath(), id);
      var reference = WriteAssembly(root, vendor + ".Controls" + id, vendor, "Grid");
      // The designer assembly sits under Design/WinForms/Server beside the reference, in a
      // namespace made unique by the id.
      WriteAssembly(Path.Combine(root, "Design", "WinForms", "Server"), "Server" + id, "Design" + id, "GridDesigner");

      var type = CreateService(reference, mode, new List<FilePath>()).GetType($"Design{id}.GridDesigner", false);

      // Telerik in AUTO mode takes the designer from the server folder; another vendor or STANDARD
      // mode resolves it from the fallback factory's assembly.
      Assert.Equal(extended ? "Server" + id : typeof(FallbackDesignerFactory).Assembly.GetName().Name, type.Assembly.GetName().Name);
    }

    [Fact]
    public void BoundKeysRunWithTheServiceAndTheClipboardKeepsTheLastObject()
    {
      var clipboard = new JetClipboard();
      var services = new ServiceContainer();
      services.AddService(typeof(JetClipboard), clipboard);
      var keyboard = new JetKeyboardService(services);
      // Each binding names the service type it needs, which is looked up in the container when its
      // key is handled.
      keyboard.AddBinding<JetClipboard>(Keys.C, c => c.SetData("first"));
      keyboard.AddBinding<JetClipboard>(Keys.V, c => c.SetData(c.GetData() + " second"));

      keyboard.HandleKey(Keys.C);
      keyboard.HandleKey(Keys.V);
      // Delete has no binding and leaves the clipboard as it was.
      keyboard.HandleKey(Keys.Delete);

      // SetData replaces the content, so V reads "first" and stores "first second".
      Assert.Equal("first second", clipboard.GetData());
    }
  }
}
