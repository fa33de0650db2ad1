namespace PelvaNix
{
    public partial class CPart
    {
        #region Constants

        /// <summary>
        /// The namespace the method names of CPart begin with (METHOD_NAME = namespace.class.method).
        /// </summary>
        private const string NAMESPACE_CONTROLLER = "PelvaNix";

        #endregion
    }
}
