namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMeeting.ValidateCommentMinutes.cs.
    /// </summary>
    public enum CCode
    {
        LOW = 1,
    }
}
