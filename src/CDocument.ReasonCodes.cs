namespace PelvaNix
{
    public partial class CDocument
    {
        #region Reason codes

        /// <summary>Document module message numbers that give the reason an operation on a document is refused.</summary>
        public enum ReasonCodes
        {
            OP_OBJ_DO_NOT_HAVE_ACCESS = 401,
        }

        #endregion
    }
}
