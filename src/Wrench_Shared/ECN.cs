namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CChangeManagement.ValidateApproveCR.cs.
    /// </summary>
    public static class ECN
    {
        public enum ECO
        {
            Select_eco_Details = 1,
        }
    }
}
