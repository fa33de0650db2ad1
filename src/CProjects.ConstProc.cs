namespace PelvaNix
{
    public partial class CProjects
    {
        #region Constants

        /// <summary>
        /// The location the correspondence methods give their messages (class of the procedure).
        /// </summary>
        private const string CONST_PROC = "PelvaNix.CProjects";

        #endregion
    }
}
