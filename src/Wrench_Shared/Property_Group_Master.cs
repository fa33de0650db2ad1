namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CUtility.GetCalendarDetails.cs.
    /// </summary>
    public enum Property_Group_Master
    {
        GROUP_TYPE = 1,
        PROPERTY_GROUP_ID = 2,
        PROPERTY_GROUP_NAME = 3,
    }
}
