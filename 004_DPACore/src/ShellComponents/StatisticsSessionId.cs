/*
 * Wraps an int activity id as a value type whose equality and hash code depend only on that int.
 * Two predefined instances use -1 and -2 as marker values, and the debugger shows the id directly.
 */
using System;
using System.Diagnostics;
namespace DPA.Core.ShellComponents;

[DebuggerDisplay("Id = {ActivityId}")]
public readonly struct StatisticsSessionId : IEquatable<StatisticsSessionId>
{
  public static StatisticsSessionId Invalid = new(-1);
  public static StatisticsSessionId Null = new(-2);

  public readonly int ActivityId; 

  public StatisticsSessionId(int activityId) {
    ActivityId = activityId;
  }

  #region Equality members

  public override string ToString() => ActivityId.ToString();

  public bool Equals(StatisticsSessionId other) => ActivityId == other.ActivityId;

  public override bool Equals(object? obj) => obj is StatisticsSessionId statisticsSessionId && Equals(statisticsSessionId);

  /// <summary>
  /// The hash code is the id itself, so equal ids always hash alike; for example, Invalid hashes to
  /// -1.
  /// </summary>
  public override int GetHashCode() => ActivityId;
  
  #endregion
}
