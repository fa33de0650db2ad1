namespace PelvaNix
{
    public partial class CMail
    {
        #region Input table names

        /// <summary>The main table of a mail operation's input schema (GetInputSchema names it INPUT_MAIN).</summary>
        public const string TABLE_INPUT_MAIN = "INPUT_MAIN";

        #endregion
    }
}
