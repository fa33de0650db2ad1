/*
 * Two nested enums: the message codes ERROR and MISSING_DATA, and twelve SQL mapping keys numbered
 * 1 to 12.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CGenealogy.GetGenealogySettings.cs.
    /// </summary>
    public static class CBizLogic_Expid_Enums
    {
        public enum Message_Codes
        {
            ERROR = 1,
            MISSING_DATA = 2,
        }
        /// <summary>
        /// The numbers follow ordinal name order, where "DOCTYPE" sorts before "DOC_" because T
        /// comes before the underscore. Adding a name in the middle would shift every later value.
        /// </summary>
        public enum SQLMapping
        {
            GET_DP_LEVEL_STAGE_RESPONSE_DOC_TYPES = 1,
            GET_GENEALOGY_CHECKOUT_PATH_CONFIG = 2,
            GET_GENEALOGY_COPYOUT_PATH_CONFIG = 3,
            GET_GENEALOGY_DETAILS = 4,
            GET_GENEALOGY_DISTRIBUTION_OPTION = 5,
            GET_GENEALOGY_DOCTYPE_DEFAULT_GENOKEY = 6,
            GET_GENEALOGY_DOC_APPR_MAP = 7,
            GET_GENEALOGY_DOC_GRP_RESOURCE_POOL = 8,
            GET_GENEALOGY_DOC_NOTIFICATION_GROUP_POOL = 9,
            GET_GENEALOGY_DOC_NOTIFICATION_RESOURCE_POOL = 10,
            GET_GENEALOGY_DOC_NUMBERING_OPTION = 11,
            GET_GENEALOGY_DOC_RESOURCE_POOL = 12,
        }
    }
}
