/*
 * Finds the closest spelling among candidate strings: nearest scores each candidate against the
 * term with EditDistance, a two-row Levenshtein count capped at limit + 1, and keeps the lowest
 * score not above limit.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Fantomas.Extensions
{
    internal static class EditorConfig
    {
    }
}

namespace Fantomas
{
    public static class Suggestion
    {
        public static FSharpOption<string> nearest(int limit, FSharpList<string> candidates, string term)
        {
            string best = null;
            var bestDistance = 0;

            foreach (var candidate in candidates)
            {
                var distance = EditDistance(limit, term, candidate);

                // Strict less-than keeps the earliest candidate on ties, and while best is null
                // the first in-range candidate wins regardless of bestDistance.
                if (distance <= limit && (best == null || distance < bestDistance))
                {
                    best = candidate;
                    bestDistance = distance;
                }
            }

            // F# represents None as null, so no candidate within limit yields None.
            return best == null ? null : FSharpOption<string>.Some(best);
        }

        internal static int EditDistance(int limit, string left, string right)
        {
            var lastRow = new int[right.Length + 1];
            for (var index = 0; index < lastRow.Length; index++)
            {
                lastRow[index] = index;
            }

            var current = new int[right.Length + 1];

            for (var leftIndex = 1; leftIndex <= left.Length; leftIndex++)
            {
                current[0] = leftIndex;

                for (var rightIndex = 1; rightIndex <= right.Length; rightIndex++)
                {
                    var substitution =
                        left[leftIndex - 1] == right[rightIndex - 1]
                            ? lastRow[rightIndex - 1]
                            : lastRow[rightIndex - 1] + 1;

                    // The cheapest of an insertion (left cell), a deletion (cell above) and a
                    // substitution or free match (diagonal).
                    current[rightIndex] =
                        Math.Min(
                            Math.Min(current[rightIndex - 1] + 1, lastRow[rightIndex] + 1),
                            substitution);
                }

                var previous = lastRow;

                lastRow = current;
                current = previous;
            }

            var distance = lastRow[right.Length];

            // e.g. "kitten" vs "sitting" is 3, so with limit 2 this returns 3 and nearest rejects
            // it.
            return distance < limit + 1 ? distance : limit + 1;
        }
    }
}
