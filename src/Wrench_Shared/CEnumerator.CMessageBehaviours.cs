namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>How a message asks the user to go on (given as the message level, CPersonalFolder.ValidateLinkPersonalFolderCustomCharacteristic.cs).</summary>
        public enum CMessageBehaviours
        {
            INSERT_AUTO_FIELD_CHANGED = 1,
            RETRY_ABORT = 2,
        }
    }
}
