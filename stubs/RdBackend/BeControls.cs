// Stand-in for the IDE backend's control builders (JetBrains.IDE.UI.Extensions(.Validation)): labels,
// text boxes bound both ways to a property, grids, and validation of a text box's text.
using System;
using System.Linq;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.IDE.UI.Extensions
{
  public static class BeControls
  {
    public static BeGrid GetEmptyGrid() => new BeGrid();
    public static BeLabel GetLabel() => new BeLabel();

    public static T Init<T>(T control, ControlVisibility visibility = ControlVisibility.VISIBLE) where T : BeControl
    {
      control.Visible.Value = visibility;
      return control;
    }

    public static BeGrid GetAutoGrid(GridOrientation orientation, params BeControl[] controls) =>
      new BeGrid { Orientation = orientation }.AddElements(controls);

    public static BeGrid GetGrid(GridOrientation orientation, params (BeControl Control, BeSizingType Size)[] controls)
    {
      var grid = new BeGrid { Orientation = orientation };
      foreach (var (control, size) in controls) grid.AddElement(control, size);
      return grid;
    }

    public static BeGrid AddElement(this BeGrid grid, BeControl control, BeSizingType size = BeSizingType.Fit, BeAlignment alignment = BeAlignment.Left)
    {
      grid.Items.Add(new BeGridElement(control, size, alignment));
      return grid;
    }

    public static BeGrid AddElements(this BeGrid grid, params BeControl[] controls)
    {
      foreach (var control in controls) grid.AddElement(control);
      return grid;
    }

    public static BeLabel GetBeLabel(this string text)
    {
      var label = new BeLabel();
      label.Text.Value = text;
      return label;
    }

    /// <summary>A text box showing the property's value and writing its edits back.</summary>
    public static BeTextBox GetBeTextBox(this IProperty<string> property, Lifetime lifetime, bool isPassword = false, object completion = null)
    {
      // In this stub isPassword and completion are ignored, so the result is a plain text box with
      // no masking and no completion, unlike the IDE's builder, which applies them.
      var textBox = new BeTextBox();
      property.Bind(lifetime, textBox.Text);
      return textBox;
    }

    public static BeGrid InAutoGrid(this BeControl control) => GetAutoGrid(GridOrientation.Horizontal, control);

    public static BeGrid WithDescription(this BeControl control, string description, Lifetime lifetime) =>
      GetAutoGrid(GridOrientation.Horizontal, description.GetBeLabel(), control);

    public static void SetValue<T>(this IViewableProperty<T> property, T value) => property.Value = value;
  }
}

namespace JetBrains.IDE.UI.Extensions.Validation
{
  public static class ValidationEx
  {
    /// <summary>Shows the error while the text breaks the rule.</summary>
    public static BeTextBox WithValidationRule(this BeTextBox textBox, Lifetime lifetime, Func<string, bool> rule, string error)
    {
      textBox.Text.Advise(lifetime, text => textBox.ValidationError.Value = rule(text) ? null : error);
      return textBox;
    }
  }
}

namespace JetBrains.UI.PreviewControl.API { internal static class NamespaceMarker { } }
