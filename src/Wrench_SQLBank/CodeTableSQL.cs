namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CPersonalFolder.34.cs.
    /// </summary>
    public enum CodeTableSQL
    {
        CT_SEL_CHAR_LIST = 1,
    }
}
