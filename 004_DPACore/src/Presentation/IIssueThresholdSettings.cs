/*
 * Describes one threshold setting: its units, name and default, plus conversions between the
 * stored long and the displayed int.
 */
using JetBrains.Collections.Viewable;

namespace DPA.Core.Presentation
{
  public interface IIssueThresholdSettings {
    string Units { get; }

    string Name { get; }

    int ConvertModel2Present(long value);

    long ConvertPresent2Model(int value);

    int ConvertModel2IgnoreThreshold(long value);

    long DefaultValue { get; }
  }
}
