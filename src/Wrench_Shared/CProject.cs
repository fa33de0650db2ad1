namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CProjects.ManageFilePath.cs.
    /// </summary>
    public static class CProject
    {
        public enum DBTables
        {
            ORDER_FILE_PATH = 1,
            ORDER_GENEALOGY = 2,
            ORDER_MASTER = 3,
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
    }
}
