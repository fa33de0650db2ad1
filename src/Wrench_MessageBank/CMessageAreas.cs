namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CGenealogy.SaveGenealogySettings.cs.
    /// </summary>
    public static class CMessageAreas
    {
        public const int TARGETS = 9;
    }
}
