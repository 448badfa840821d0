using System;
using JetBrains.Application;
using JetBrains.DataFlow;
using JetBrains.dotCover.Workspace.Contract.Infrastructure;
using JetBrains.Util;

namespace JetBrains.dotCover.Interactive.Core.Infrastructure.Model.Interface
{
  public interface ICustomWebProxySettingsProvider
  {
    CustomWebProxySettings GetSettings();
  }

  /// <summary>
  /// The proxy that reports with web resources go through: the one the environment names, if any.
  /// </summary>
  [ShellComponent]
  public class CustomWebProxySettingsProvider : ICustomWebProxySettingsProvider
  {
    public CustomWebProxySettings GetSettings() => new CustomWebProxySettings(Environment.GetEnvironmentVariable("HTTPS_PROXY"));
  }
}

namespace JetBrains.dotCover.Interactive.Core.DocumentsMarkup.Model.Interface
{
  public interface IPathMappingRootProvider
  {
    /// <summary>The folder that source paths of the snapshot are mapped under; null for none.</summary>
    IProperty<FileSystemPath> RootPath { get; }
  }

  [ShellComponent]
  public class PathMappingRootProvider : IPathMappingRootProvider
  {
    public IProperty<FileSystemPath> RootPath { get; } = new Property<FileSystemPath>("PathMappingRootProvider.RootPath", null);
  }
}
