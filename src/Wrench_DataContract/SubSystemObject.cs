namespace Wrench_DataContract
{
    /// <summary>
    /// Object types of the sub-systems that attach to an object (the OBJECT_TYPE column of attachment rows).
    /// </summary>
    public enum SubSystemObject
    {
        /// <summary>A file attached to a commitment: UpdateCommitment stores it (an upload, or the stored file it names) where
        /// ValidateUpdateCommitment checks it as ObjectTypes.FILE (a stored FILE_INDEX id, or a new file's name and path).</summary>
        DOC_MASTER = (int)Wrench_Shared.CEnumerator.ObjectTypes.FILE,
    }
}
