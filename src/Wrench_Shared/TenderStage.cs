namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMaster.51.cs.
    /// </summary>
    public static class TenderStage
    {
        public const int RemoveDocTemplate = 1;
    }
}
