/*
 * Helpers over lists of arrays treated as one sequence, keeping position and result in
 * caller-owned ref cells so both carry across arrays and stay readable after return.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Chunking
{
    internal static class ListChunker
    {
        internal static FSharpList<T[]> TakeChunks<T>(FSharpRef<int> i, FSharpList<T[]> acc, FSharpList<T[]> remaining)
        {
            while (!remaining.IsEmpty)
            {
                T[] head = remaining.Head;

                // Example: i=5 over lengths 3 and 4 passes the first array (i becomes 2), then
                // stops in the second, setting i to 4-2=2; acc holds both arrays in reverse order.
                if (i.contents > head.Length)
                {
                    i.contents = i.contents - head.Length;
                    acc = FSharpList<T[]>.Cons(head, acc);
                    remaining = remaining.Tail;
                }
                else
                {
                    i.contents = head.Length - i.contents;
                    return FSharpList<T[]>.Cons(head, acc);
                }
            }

            return acc;
        }

        internal static bool AnyInChunks<T>(FSharpFunc<T, bool> f, FSharpRef<int> i, FSharpRef<bool> r, FSharpList<T[]> xs)
        {
            while (!xs.IsEmpty)
            {
                T[] head = xs.Head;

                // The caller's i is the start index only in the first array; the reset below makes
                // each later array scan from index 0.
                while (!r.contents && i.contents < head.Length)
                {
                    if (f.Invoke(head[i.contents]))
                    {
                        r.contents = true;
                    }

                    i.contents = i.contents + 1;
                }

                i.contents = 0;

                if (r.contents)
                {
                    return true;
                }

                xs = xs.Tail;
            }

            return r.contents;
        }
    }
}
