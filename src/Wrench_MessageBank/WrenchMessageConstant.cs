namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CProjects.ValidateAddOrderTransTypeDistributionList.cs.
    /// </summary>
    public static class WrenchMessageConstant
    {
        public const int ProjectCodeDoesntExists = 1;
    }
}
