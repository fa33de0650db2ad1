/*
 * Twelve named query numbers, 1 to 12, one value per member with none repeated, listed
 * alphabetically; inserting a member mid-list and renumbering would change what an existing name
 * means.
 */
namespace PelvaNix
{
    /// <summary>
    /// Names and numbers read by CGenealogy.InheritOrExtendGenealogySettings.cs.
    /// </summary>
    public enum AdminSQLs
    {
        DELETE_CONFIG_VALUES = 1,
        GET_CONFIG_ATTRIBUTES = 2,
        GET_CONFIG_IN_USE_LIST = 3,
        GET_CONFIG_IN_USE_LIST_OPTION2 = 4,
        GET_CONFIG_IN_USE_LIST_OPTION3 = 5,
        GET_DATA_PRIVILEGE_FOR_OBJ_TYPE = 6,
        GET_DP_PRIVILEGE = 7,
        GET_GENEALOGY_HEADER = 8,
        INHERIT_FROM_PARENT_OPTION2 = 9,
        INSERT_DATA_PRIVILEGE = 10,
        UPDATE_CONFIG_OVERRIDE = 11,
        UPDATE_CONFIG_VALUES = 12,
    }
}
