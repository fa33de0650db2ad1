namespace PelvaNix
{
    public partial class CUtility
    {
        #region Constants

        /// <summary>
        /// The flag value 1 (a database flag that is set), as the link checks compare it.
        /// </summary>
        private const int GSB_ONE = 1;

        #endregion
    }
}
