namespace Wrench_SQLBank
{
    /// <summary>Query numbers of the GENERAL_SETTINGS module of the SQL bank.</summary>
    public static class NmGENERAL_SETTINGS
    {
        /// <summary>General-settings queries: the value is the query number in the bank file of GENERAL_SETTINGS.</summary>
        public enum EnmQueries
        {
            GET_USR_SETTINGS = 1,
            DELETE_CUSTOM_CHR_PROJECT_LOV = 2,
        }
    }
}
