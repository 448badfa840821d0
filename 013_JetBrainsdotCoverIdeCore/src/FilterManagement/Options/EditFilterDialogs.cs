/*
 * Builds dialog contents for editing filters. One builder lays out three fields (assembly, class,
 * method) for a coverage filter, and the other shows a single text box for a plain string value.
 * Each text box is bound to a property supplied by the caller. Each box also carries a validation
 * rule that rejects null or empty text, using either a resource message or the caller's message.
 */
using JetBrains.DataFlow;
using JetBrains.dotCover.Interactive.Core.FilterManagement.Model;
using JetBrains.IDE.UI.Extensions;
using JetBrains.IDE.UI.Extensions.Validation;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.Util;
using static JetBrains.dotCover.Ide.Core.FilterManagement.Options.FilterOptionPageHelper;

namespace JetBrains.dotCover.Ide.Core.FilterManagement.Options
{
  internal static class EditFilterDialogs
  {
    public static BeControl GetCoverageFilterDialogContent(Lifetime lifetime, bool isIncludeFilter,
      CoverageFilterData data)
    {
      // All three boxes write straight into the properties of the CoverageFilterData passed in.
      var assemblyTextBox = data.AssemblyName.GetBeTextBox(lifetime, false, default).WithNotEmptyValue(lifetime, Core.Resources.Strings.EditFilterDialogs_AssemblyError);
      var classTextBox = data.ClassName.GetBeTextBox(lifetime).WithNotEmptyValue(lifetime, Core.Resources.Strings.EditFilterDialogs_ClassError);
      var methodTextBox = data.MethodName.GetBeTextBox(lifetime).WithNotEmptyValue(lifetime, Core.Resources.Strings.EditFilterDialogs_MethodError);
      // The heading switches between analyze and don't-analyze wording on isIncludeFilter. Below
      // it, each row is a fit-sized label followed by a box that fills the remaining width.
      return BeControls.GetAutoGrid(GridOrientation.Vertical,
        isIncludeFilter ? Core.Resources.Strings.EditFilterDialogs_AnalyzeCode.GetBeLabel() : Core.Resources.Strings.EditFilterDialogs_DontAnalyzeCode.GetBeLabel(),
        BeControls.GetGrid(GridOrientation.Horizontal,
          (Core.Resources.Strings.EditFilterDialogs_Assembly.GetBeLabel().InAutoGrid().AddElement(assemblyTextBox, BeSizingType.Fill), BeSizingType.Fit),
          (Core.Resources.Strings.EditFilterDialogs_Class.GetBeLabel().InAutoGrid().AddElement(classTextBox, BeSizingType.Fill), BeSizingType.Fit),
          (Core.Resources.Strings.EditFilterDialogs_Method.GetBeLabel().InAutoGrid().AddElement(methodTextBox, BeSizingType.Fill), BeSizingType.Fit)
          ));
    }

    /// <summary>
    /// The description text is shown together with the validated box.
    /// </summary>
    public static BeControl GetSimpleStringDialogContent(Lifetime lifetime, IProperty<string> data, string valueDescription, string emptyValueError)
    {
      var textBox = data.GetBeTextBox(lifetime).WithNotEmptyValue(lifetime, emptyValueError);
      return textBox.WithDescription(valueDescription, lifetime).InAutoGrid();
    }

    /// <summary>
    /// The rule is registered for the given lifetime and fails on null or empty text.
    /// </summary>
    internal static BeTextBox WithNotEmptyValue(this BeTextBox textBox, Lifetime lifetime, string error)
    {
      return textBox.WithValidationRule(lifetime, v => !v.IsNullOrEmpty(), error);
    }
  }
}
