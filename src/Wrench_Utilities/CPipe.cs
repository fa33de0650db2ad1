using System;

namespace Wrench_Utilities
{
    /// <summary>
    /// Passes a value on to a function, so that a result can be shaped in one expression.
    /// </summary>
    public static class CPipe
    {
        /// <summary>The function applied to the value.</summary>
        public static TResult Pipe<T, TResult>(this T oValue, Func<T, TResult> fnNext)
        {
            return fnNext(oValue);
        }
    }
}
