/*
 * PasteOptions numbers twelve parts of a task that can be pasted, 1 to 12 in alphabetical order.
 * They are not bit flags: AreaCodes | Correspondance gives 3, which is CustomProperties, so a set
 * of options cannot be packed into one value.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.PasteTask.cs.
    /// </summary>
    public static class CTask
    {
        public enum PasteOptions
        {
            AreaCodes = 1,
            Correspondance = 2,
            CustomProperties = 3,
            Objects = 4,
            OrgUnit = 5,
            Remarks = 6,
            ResourceCalendar = 7,
            SystemCode = 8,
            TaskDates = 9,
            TaskTransmittalStatus = 10,
            WBSRule = 11,
            WorkflowTeam = 12,
        }
    }
}
