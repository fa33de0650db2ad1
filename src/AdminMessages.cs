namespace PelvaNix
{
    /// <summary>
    /// Names and numbers read by CGenealogy.InheritOrExtendGenealogySettings.cs.
    /// </summary>
    public enum AdminMessages
    {
        ACCESS_PRIVILAGES_ERROR = 1,
        INHERNENT_ERROR = 2,
        METHOD_FAILED = 3,
        NO_DP_FOR_GENO = 4,
        NO_DP_FOR_LVL = 5,
        NO_OBJ_FOR_VAULT = 6,
    }
}
