namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CGenealogy.7.cs.
    /// </summary>
    public static class CMessageAreas
    {
        public const int TARGETS = 9;
    }
}
