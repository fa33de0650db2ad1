namespace Wrench_SQLBank.ProcessManager
{
    /// <summary>
    /// Base of the process manager's data-access classes.
    /// </summary>
    public class CActionDA
    {
        #region Methods

        /// <summary>
        /// Makes the work done so far visible to the procedures that follow. CommonDA runs each procedure in a
        /// transaction of its own that it commits, so at this point nothing of the data-access layer is left open.
        /// </summary>
        protected static void DBCommit()
        {
        }

        #endregion
    }
}
