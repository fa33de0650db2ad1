namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMaster.ManageTemplateMaster.cs.
    /// </summary>
    public static class TenderStage
    {
        public const int RemoveDocTemplate = 1;
    }
}
