// Stand-in for the platform's zones (JetBrains.Application.BuildScript.Application.Zones): the
// marker attribute and interfaces by which components say which product zones they belong to.
// The stand-in container does not filter by zone; every marked component of the loaded parts is
// created.
using System;

namespace JetBrains.Application.BuildScript.Application.Zones
{
  [AttributeUsage(AttributeTargets.Class)]
  public sealed class ZoneMarkerAttribute : Attribute
  {
    public ZoneMarkerAttribute(params Type[] zones) { Zones = zones; }
    public Type[] Zones { get; }
  }

  public interface IZone
  {
  }

  public interface IRequire<TZone> where TZone : IZone
  {
  }

  /// <summary>The memory profiler's zone, and the Avalonia UI environment (standalone or not).</summary>
  public interface IDotMemoryRiderZone : IZone
  {
  }

  public interface IAvaloniaUIEnvZone : IZone
  {
  }

  public interface IStandaloneAvaloniaUIEnvZone : IAvaloniaUIEnvZone
  {
  }
}

namespace JetBrains.ProjectModel
{
  using JetBrains.Application.BuildScript.Application.Zones;

  public interface IProjectModelZone : IZone
  {
  }
}

namespace JetBrains.Platform.RdFramework
{
  using JetBrains.Application.BuildScript.Application.Zones;

  public interface IRdFrameworkZone : IZone
  {
  }
}

namespace JetBrains.Rider.Backend.Env
{
  using JetBrains.Application.BuildScript.Application.Zones;

  public interface IRiderModelZone : IZone
  {
  }

  public interface IRiderFeatureZone : IZone
  {
  }
}
