// Stand-in for the platform's Avalonia UI library (JetBrains.UI.Avalonia.*): the themes an
// application can follow, the arguments the IDE starts an off-screen application process with, and
// the rich-text presenter, showing the text plainly.
using System;
using System.Linq;
using System.Reflection;

namespace JetBrains.UI.Avalonia.OldTheming
{
  public enum SupportedThemes { Light, Darcula, LightContrast, DarkContrast, HighContrast, Follow }
}

namespace JetBrains.UI.Avalonia.Ide.Application.Rider
{
  /// <summary>Where the off-screen process finds the IDE: the loopback ports of its three protocols
  /// and the names its models are bound under.</summary>
  public class RiderProfilerProcessArguments
  {
    public string AppName { get; set; } = "";
    public int BackendProtocolPort { get; set; }
    public int RiderProtocolPort { get; set; }
    public int RenderProtocolPort { get; set; }
    public string WindowManagementModelLink { get; set; } = "WindowManagementModel";
    public string ProcessReadinessModelLink { get; set; } = "ExternalProcessReadinessModel";
    public string BackendAppModelLink { get; set; } = "BackendAppModel";
    public string RiderAppModelLink { get; set; } = "RiderAppModel";
    public string BackendActionModelLink { get; set; } = "ExternalActionBackendModel";
    public string BackgroundTasksModelLink { get; set; } = "BackgroundTasksModel";

    /// <summary>Reads "--Name=value" arguments into the properties of the same name.</summary>
    public static RiderProfilerProcessArguments Parse(string[] args)
    {
      var result = new RiderProfilerProcessArguments();
      foreach (var arg in args)
      {
        var parts = arg.TrimStart('-').Split(new[] { '=' }, 2);
        var property = typeof(RiderProfilerProcessArguments).GetProperties()
          .FirstOrDefault(p => string.Equals(p.Name, parts[0], StringComparison.OrdinalIgnoreCase))
          ?? throw new ArgumentException($"Unknown argument '{arg}'");
        if (parts.Length < 2) throw new ArgumentException($"Argument '{arg}' has no value");
        property.SetValue(result, property.PropertyType == typeof(int) ? (object) int.Parse(parts[1]) : parts[1]);
      }
      return result;
    }
  }
}

namespace JetBrains.UI.Avalonia.Controls.Text
{
  using global::Avalonia;
  using global::Avalonia.Controls;

  /// <summary>Shows a rich text as its plain text.</summary>
  public class RichTextPresenter : TextBlock
  {
    public static readonly StyledProperty<RichText.RichText> RichTextProperty = AvaloniaProperty.Register<RichTextPresenter, RichText.RichText>(nameof(RichText));

    static RichTextPresenter() => RichTextProperty.Changed.AddClassHandler<RichTextPresenter>((presenter, _) => presenter.Text = presenter.RichText?.Text);

    public RichText.RichText RichText { get => GetValue(RichTextProperty); set => SetValue(RichTextProperty, value); }
    public bool IsKeyAccessed { get; set; }
    public bool AllowAutomaticRevealing { get; set; }
  }
}
