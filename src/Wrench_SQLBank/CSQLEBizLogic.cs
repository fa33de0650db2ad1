/*
 * Property security removal query numbers; they form no run: the group detail and header ones are
 * 30029 and 30030, the user ones 9 and 4.
 */
namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CSecurity.RemoveUserPropertySecurityUserWise.cs.
    /// </summary>
    public static class CSQLEBizLogic
    {
        public const int PROPERTY_SEC_REMOVE_GROUP_DTL_DEP = 30029;
        public const int PROPERTY_SEC_REMOVE_HDR_DEP = 30030;
        public const int PROPERTY_SEC_REMOVE_USER_DTL_DEP = 9;
        public const int PROPERTY_SEC_REMOVE_USER_HDR_DEP = 4;
    }
}
