/*
 * Declares a settings key with one boolean entry for the GPU renderer.
 */
using System.Reflection;
using JetBrains.Application.Settings;

namespace JetBrains.DotMemory.Ide.Rider.Options;

[SettingsKey(typeof(Missing), "Settings that belong only to Rider part of DotMemory")]
public class DotMemoryRiderSettings
{
  /// <summary>
  /// Defaults to true until a stored value overrides it.
  /// </summary>
  [SettingsEntry(true, "Use GPU renderer")]
  public readonly bool UseGpuRenderer;
}
