namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CUtility.CheckViewLinkAffectivity.cs.
    /// </summary>
    public static class Structures
    {
        public const string Genealogy = "GENEALOGY";
    }
}
