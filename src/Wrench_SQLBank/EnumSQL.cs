using System;

namespace Wrench_SQLBank
{
    /// <summary>SQL numbers of the submittal pieces (bank keyed by the module the caller names).</summary>
    public static partial class EnumSQL
    {
        /// <summary>Submittal numbers as the callers name them; each names its own entry.</summary>
        public enum Submittal
        {
            IncrementAutonumber = 20256,
        }
    }
}
