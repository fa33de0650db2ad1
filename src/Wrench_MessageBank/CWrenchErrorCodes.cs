using System;

namespace Wrench_MessageBank
{
    /// <summary>Message numbers of the work breakdown structure summaries (bank Modules.WORK_BREAKDOWN_STRUCTURE).</summary>
    public static partial class CWrenchErrorCodes
    {
        /// <summary>WrenchErrorCode numbers as the callers name them; each names its own entry.</summary>
        public enum WrenchErrorCode
        {
            INVALID_INPUT_VALUES = 20532,
            DATABASE_ERROR = 20533,
            NO_QUERY_FOR_SUMMARY_TASK = 20534,
            EXCEPTION = 20535,
            WBS_LOCKED_BY = 20536,
        }
    }
}
