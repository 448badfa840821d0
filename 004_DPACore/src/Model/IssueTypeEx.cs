using System;
using System.Linq;

namespace DPA.Core.Model
{
  public static class IssueTypeEx
  {
    /// <summary>
    /// The largest IssueType value, so that an array indexed by issue type has room for every type.
    /// </summary>
    public static readonly int MaxIssueTypeValue = Enum.GetValues(typeof(IssueType)).Cast<int>().Max();
  }
}
