namespace Wrench_Utilities
{
    /// <summary>
    /// Named by a using directive of the callers; they use no member of it.
    /// </summary>
    public static class CException
    {
    }
}
