namespace Wrench_DataContract
{
    /// <summary>
    /// Object types of the sub-systems that attach to an object (the OBJECT_TYPE column of attachment rows),
    /// numbered as CEnumerator.Objects numbers them.
    /// </summary>
    public enum SubSystemObject
    {
        DOC_MASTER = (int)Wrench_Shared.CEnumerator.Objects.DOC_MASTER,
    }
}
