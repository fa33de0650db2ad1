/*
 * Task rule and notification query numbers 1 to 9, in listed order; a member is cast to int where
 * a query number is wanted.
 */
namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.GetNotification.cs.
    /// </summary>
    public enum CMethodSQL
    {
        BZ_GET_AT_EXIST_RULEID_FR_TASK = 1,
        BZ_GET_AT_EXIST_RULE_FR_TASK = 2,
        BZ_GET_EMPLOYEE_CONTACT_DETAILS = 3,
        BZ_GET_NEW_RULEID_SENO_FR_TASK = 4,
        BZ_GET_NOTIFICATION_CONTENTS = 5,
        BZ_GET_RULE_DETAILS = 6,
        BZ_GET_TASK_AUDIT = 7,
        BZ_GET_TASK_NOTIFICATION_DETAILS = 8,
        BZ_GET_TASK_RULE_NOTIFICATION_DETAILS = 9,
    }
}
