namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>Numbers the back end and its callers exchange (CPersonalFolder.GetPersonalFolderAccessUserDetails.cs).</summary>
        public static class CP_BACKEND_COMMUNICATION_PROTOCOL
        {
            /// <summary>Status of a back-end process (Messages.ProcessStatus), read back as a ReturnCode.</summary>
            public enum CP_BACKEND_PROCESS_STATUS
            {
                SUCCESS = ReturnCode.Success,
                FAILED = ReturnCode.Failure,
            }
        }

        /// <summary>Numbers of the personal folder requests (CPersonalFolder.GetPersonalFolderAccessUserDetails.cs).</summary>
        public static class CPersonalFolderCommunicationProtocol
        {
            /// <summary>
            /// Kinds of share whose users are looked up (the numbers CPersonalFolder.PublishChild.cs passes: 2 a child
            /// folder's parent, 3 a document class, 4 one class of it).
            /// </summary>
            public enum PERSONAL_FOLDER_TYPE
            {
                FACILITY = 1,
                FOLDER = 2,
                DOCUMENT = 3,
                INFOPOD = 4,
            }
        }
    }
}
