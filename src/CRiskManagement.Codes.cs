namespace PelvaNix
{
    public partial class CRiskManagement
    {
        #region Risk action details codes

        /// <summary>Message numbers (module RISK_MANAGEMENT) of a call made without its request.</summary>
        public enum RISK_CONTROL_SCREEN_CODES_CALLERROR
        {
            MISSING_PARAM = 101,
        }

        /// <summary>Message numbers of the risk action details screen.</summary>
        public enum RISK_CONTROL_SCREEN_CODES
        {
            MISSING_REQ_PARAM = 102,
            GENERAL_ERROR = 103,
        }

        /// <summary>Request property names of a risk action details request.</summary>
        public enum RISK_ACTION_COLUMNS
        {
            RISK_ACTION_ID = 1,
        }

        /// <summary>
        /// The detail sets a risk action details request may ask for (its query types), and the
        /// property that carries them; each set's result is keyed by its name.
        /// </summary>
        public enum RISK_METADATA_COLUMNS
        {
            RISK_ACTION = 1,
            RISK_ACTIONEE_DTL = 2,
            RISK_NOTIFY_DTL = 3,
            RISK_ACTION_PROPERTIES = 4,
        }

        /// <summary>SQL bank numbers (module RISK_MANAGEMENT) of the detail sets: {0} is a risk action id or a list of them.</summary>
        public enum QUERY_TYPE
        {
            RISK_ACTION = 101,
            RISK_ACTIONEE_DTL = 102,
            RISK_NOTIFY_DTL = 103,
        }

        #endregion
    }
}
