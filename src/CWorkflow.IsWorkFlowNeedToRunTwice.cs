using System;
using System.Configuration;

namespace PelvaNix
{
    public partial class CWorkflow
    {
        #region Settings

        /// <summary>
        /// Whether a full task's workflow runs twice (the host setting WorkflowRunsTwice is "true"), so
        /// that its version and workflow step are updated short of the last pass too.
        /// </summary>
        public static bool IsWorkFlowNeedToRunTwice()
        {
            return string.Equals(ConfigurationManager.AppSettings["WorkflowRunsTwice"], "true", StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}
