namespace PelvaNix
{
    public partial class CPart
    {
        #region Constants

        /// <summary>Namespace that prefixes the trace names (METHOD_NAME) of the part methods.</summary>
        private const string NAMESPACE_CONTROLLER = nameof(PelvaNix);

        #endregion
    }
}
