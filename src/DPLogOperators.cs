namespace PelvaNix
{
    /// <summary>
    /// Names and numbers read by CGenealogy.InheritOrExtendGenealogySettings.cs.
    /// </summary>
    public enum DPLogOperators
    {
        ALL = 1,
    }
}
