using ErrorType = Wrench_Shared.CEnumerator.ErrorType;
using Objects = Wrench_Shared.CEnumerator.Objects;

namespace Wrench_Shared
{
    /// <summary>
    /// A message about one object of one process (input row).
    /// </summary>
    public class CMessageDetail
    {
        /// <summary>An empty detail.</summary>
        public CMessageDetail()
        {
        }

        /// <summary>A detail of a message about an object.</summary>
        public CMessageDetail(string sMessage, int iProcessId, string sProcessDesc, Objects eObjectType, int iObjectId, string sObjectDesc,
                              int iCode, ErrorType eErrorType)
        {
            Message = new CMessage(sMessage) { Code = iCode };
            ProcessId = iProcessId;
            ProcessDesc = sProcessDesc;
            ObjectType = eObjectType;
            ObjectId = iObjectId;
            ObjectDesc = sObjectDesc;
            ErrorType = eErrorType;
        }

        /// <summary>The message.</summary>
        public CMessage Message { get; set; }
        /// <summary>Process id (input row).</summary>
        public int ProcessId { get; set; }
        /// <summary>What the process did.</summary>
        public string ProcessDesc { get; set; }
        /// <summary>Object type.</summary>
        public Objects ObjectType { get; set; }
        /// <summary>Object id (-1 not known yet).</summary>
        public int ObjectId { get; set; } = CMessage.UNASSIGNED;
        /// <summary>Object description.</summary>
        public string ObjectDesc { get; set; }
        /// <summary>Kind of error.</summary>
        public ErrorType ErrorType { get; set; }
    }
}
