// Stand-in for the platform's compiled icons (JetBrains.UI.Icons, JetBrains.Application.Icons.CompiledIconsCs):
// an icon id names a class marked [CompiledIconCs]; its themed SVG images are the class's Image_<Theme>
// constants, and a class without them is a blank icon.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace JetBrains.UI.Icons
{
  public abstract class IconId
  {
    public abstract string Name { get; }
    public override string ToString() => Name;
  }
}

namespace JetBrains.Application.Icons.CompiledIconsCs
{
  using JetBrains.UI.Icons;

  [AttributeUsage(AttributeTargets.Class)]
  public sealed class CompiledIconCsAttribute : Attribute
  {
  }

  public abstract class CompiledIconCsClass
  {
  }

  public sealed class CompiledIconCsId : IconId
  {
    public CompiledIconCsId(Type type) { Type = type; }

    public Type Type { get; }
    public override string Name => Type.FullName;

    /// <summary>The SVG of one theme ("Color", "Gray", "GrayDark"); empty for a blank icon.</summary>
    public string GetImage(string theme) =>
      Type.GetField("Image_" + theme, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static)?.GetValue(null) as string ?? "";

    public override bool Equals(object obj) => obj is CompiledIconCsId other && other.Type == Type;
    public override int GetHashCode() => Type.GetHashCode();

    /// <summary>The icons an assembly holds: its classes marked with the attribute.</summary>
    public static IEnumerable<CompiledIconCsId> FindIcons(Assembly assembly) =>
      assembly.GetTypes().Where(t => t.GetCustomAttribute<CompiledIconCsAttribute>() != null).Select(t => new CompiledIconCsId(t));
  }
}
