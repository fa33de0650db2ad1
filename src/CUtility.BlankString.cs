namespace PelvaNix
{
    public partial class CUtility
    {
        #region BlankString

        /// <summary>The empty text that stands for "none" (no message location or terminator).</summary>
        public const string BlankString = "";

        #endregion BlankString
    }
}
