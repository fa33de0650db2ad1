namespace Wrench_Shared
{
    /// <summary>
    /// Facts of a signed-in user's request that the business classes read by name.
    /// </summary>
    public class CLoginInfo
    {
        #region Enums

        /// <summary>What the client asks for a row it sends back (its OPERATION_ID).</summary>
        public enum ActionType
        {
            INSERT = 1,
            DELETE = 3,
        }

        #endregion
    }
}
