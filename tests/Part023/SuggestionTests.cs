/*
 * Checks that Suggestion.nearest picks the closest candidate within an inclusive distance limit,
 * keeps the earliest on ties, and gives None otherwise.
 */
using Fantomas;
using Microsoft.FSharp.Collections;
using Xunit;

namespace Tests.Part023
{
  public class SuggestionTests
  {
    /// <summary>
    /// F# None reaches C# as null, which ?. turns into a null result.
    /// </summary>
    private static string Nearest(int limit, string term, params string[] candidates) =>
      Suggestion.nearest(limit, ListModule.OfArray(candidates), term)?.Value;

    [Fact]
    public void NearestPicksTheClosestCandidateWithinTheLimit()
    {
      Assert.Equal("mitten", Nearest(3, "kitten", "sitting", "mitten"));
      Assert.Equal("abc", Nearest(3, "", "abcd", "abc"));
    }

    [Fact]
    public void NearestKeepsTheEarliestOnTiesAndGivesNoneBeyondTheLimitOrForNoCandidates()
    {
      Assert.Equal("cat", Nearest(1, "cab", "cat", "car"));
      Assert.Null(Nearest(2, "kitten", "sitting"));
      Assert.Null(Nearest(5, "kitten"));
    }
  }
}
