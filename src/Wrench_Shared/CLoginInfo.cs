namespace Wrench_Shared
{
    /// <summary>
    /// Facts of a signed-in user's request that the business classes read by name.
    /// </summary>
    public class CLoginInfo
    {
        #region Enums

        /// <summary>What the client asks for a row it sends back (its OPERATION_ID): 0 a new link (ValidateManageCustomCharLOVProjectLink), 2 a removal, as the other custom property requests number them.</summary>
        public enum ActionType
        {
            INSERT = 0,
            DELETE = 2,
        }

        #endregion
    }
}
