/*
 * Offers a nullable ASP outdate timeout and a Try-style lookup of the timeout for each issue type.
 */
using System;
using DPA.Core.Model;
using JetBrains.Collections.Viewable;

namespace DPA.Core.Presentation {
  public interface IOutdateSettings {
    IReadonlyProperty<TimeSpan?> AspIssuesOutdateTimeout { get; }
    bool TryGetOutdateTimeout(IssueType issueType, out TimeSpan timeout);
  }
}
