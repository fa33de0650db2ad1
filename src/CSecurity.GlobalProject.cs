namespace PelvaNix
{
    public partial class CSecurity
    {
        #region Constants

        /// <summary>The object id a right is checked against when it is held for the whole system rather than a project (as CheckSecurity's callers pass -1).</summary>
        public const int GLOBAL_PROJECT_ID = -1;

        #endregion
    }
}
