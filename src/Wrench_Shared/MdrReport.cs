namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CDocument_Delete.cs.
    /// </summary>
    public static class MdrReport
    {
        public enum Report
        {
            DeleteMDRReport = 1,
            DeleteMDRReportSettingsVerHist = 2,
            DeleteMDRReportVerHist = 3,
        }
    }
}
