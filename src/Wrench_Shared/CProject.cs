/*
 * Six enums name the tables, fields and operations for resource loading and order file paths, each
 * counting from 1 in alphabetical order. An enum member carries two values, its name (what
 * ToString returns) and its number, and they change independently: renaming alters the first,
 * renumbering the second.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CProjects.ManageResourceloadingBulk.cs, CProjects.ManageFilePath.cs.
    /// </summary>
    public static class CProject
    {
        public enum DBTables
        {
            ORDER_FILE_PATH = 1,
            ORDER_GENEALOGY = 2,
            ORDER_MASTER = 3,
        }
        public enum Fields
        {
            ACTIVITY_ID = 1,
            ACTUAL_DATE = 2,
            ACTUAL_DURATION = 3,
            BOOKING_CODE_ID = 4,
            DISCIPLINE_CODE = 5,
            GROUP_ID = 6,
            ORDER_GROUP_ACTUAL_ID = 7,
            /// <summary>
            /// ORDER_ID is 8 here, 4 in ManageFilePath and 3 in ManageGenealogy. INPUT_MAIN is 2 in
            /// both InputTables and Tables, but only by chance. Values from different enums line up
            /// by name, not by number.
            /// </summary>
            ORDER_ID = 8,
            PROCESS_ID = 9,
            TIME_BOOKING_LEVEL = 10,
            VALIDATE_RESOURCE_BOOKING = 11,
        }
        public enum InputTables
        {
            ADD_GENEALOGY = 1,
            INPUT_MAIN = 2,
            REMOVE_GENEALOGY = 3,
            UPDATE_GENEALOGY = 4,
        }
        public enum ManageFilePath
        {
            FILE_PATH = 1,
            OPERATION = 2,
            ORDER_FILE_PATH_ID = 3,
            ORDER_ID = 4,
            PROCESS_ID = 5,
        }
        public enum ManageGenealogy
        {
            GENO_KEY = 1,
            ORDER_GENO_ID = 2,
            ORDER_ID = 3,
            ORD_LCS_ID = 4,
            WF_TEAM_ID = 5,
        }
        public enum Tables
        {
            INPUT_ADD_ROLE_ACTUAL_DURATION = 1,
            INPUT_MAIN = 2,
            INPUT_REMOVE_ROLE_ACTUAL_DURATION = 3,
            INPUT_UPDATE_ROLE_ACTUAL_DURATION = 4,
            ORDER_GROUP_ACTUAL = 5,
        }
    }
}
