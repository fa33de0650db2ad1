namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>
        /// View modes a personal folder may be updated to (its VIEW_MODE column; numbered after the
        /// modes of PersonalFolder.ViewMode, which share the column).
        /// </summary>
        public enum PersonalFolderViewMode
        {
            Table = 9,
            Kanban = 10,
            ChartReport = 11,
            Calendar = 12,
        }

        /// <summary>What a personal folder rule row asks for (OPERATION_ID): SELECTIVE rows name stored criteria.</summary>
        public enum PersonalFolderRuleOperators
        {
            SELECTIVE = 1,
        }

        /// <summary>
        /// How ValidatePersonalFolderRuleCriteria builds its check (its view mode): EXPORT takes the
        /// folder's access statement and the folder itself (mode 0).
        /// </summary>
        public enum PersonalFolderModuleConfig
        {
            EXPORT = 0,
        }
    }
}
