using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ErrorType = Wrench_Shared.CEnumerator.ErrorType;
using MessageType = Wrench_Shared.CEnumerator.MessageType;
using Modules = Wrench_Shared.CEnumerator.Modules;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace Wrench_Shared
{
    /// <summary>
    /// The messages of one call, with the status of each process (input row) it ran.
    /// </summary>
    public class CMessages : CMessagesCodes, IEnumerable<CMessage>
    {
        #region Constants

        /// <summary>An object type/id not given (same as CMessage.UNASSIGNED).</summary>
        public const int NOPARAMETER = CMessage.UNASSIGNED;

        #endregion

        #region Private Members

        private readonly List<CMessage> moMessages = new List<CMessage>();
        private int miProcessStatus = (int)ReturnCode.Success;
        private bool mbProcessStatusSet;

        #endregion

        #region Properties

        /// <summary>Status of the current process; setting it also records it for ProcessId.</summary>
        public int ProcessStatus
        {
            get { return miProcessStatus; }
            set
            {
                miProcessStatus = value;
                mbProcessStatusSet = true;
                ResponseProcessStatus[ProcessId] = value;
            }
        }

        /// <summary>True once a caller has set ProcessStatus.</summary>
        public bool IsProcessStatusSet
        {
            get { return mbProcessStatusSet; }
        }

        /// <summary>Process id (input row) the following messages belong to.</summary>
        public int ProcessId { get; set; }

        /// <summary>Status recorded for each process id.</summary>
        public Dictionary<int, int> ResponseProcessStatus { get; } = new Dictionary<int, int>();

        /// <summary>Per-object details of the messages.</summary>
        public List<CMessageDetail> MessageDetails { get; set; } = new List<CMessageDetail>();

        /// <summary>Number of messages.</summary>
        public int Count
        {
            get { return moMessages.Count; }
        }

        /// <summary>The message at an index.</summary>
        public CMessage this[int iIndex]
        {
            get { return moMessages[iIndex]; }
            set { moMessages[iIndex] = value; }
        }

        #endregion

        #region Add

        /// <summary>
        /// Adds a message, placed by source, object type, object id, object name, level, error code,
        /// message type, row, return code and sub objects.
        /// </summary>
        public CMessage Add(CMessage messages, string MessageLocation = "", int MessageLine = CMessage.UNASSIGNED, int MessageColumn = CMessage.UNASSIGNED,
                            string Terminator = "", int MessageLevel = 1, int? iErrorCode = null, MessageType MessageType = MessageType.Error,
                            int? iRowNumber = null, ReturnCode returnCode = ReturnCode.Failure, List<SubObject> subObjects = null)
        {
            CMessage oMessage = new CMessage(messages, MessageLocation, MessageLine, MessageColumn, Terminator, MessageLevel, iErrorCode,
                                             MessageType, iRowNumber, returnCode, subObjects);
            oMessage.ProcessId = ProcessId;
            moMessages.Add(oMessage);
            return oMessage;
        }

        /// <summary>Adds a message of a given type.</summary>
        public CMessage Add(CMessage messages, MessageType type)
        {
            return Add(messages, MessageType: type);
        }

        /// <summary>Adds a message with a given return code.</summary>
        public CMessage Add(CMessage messages, ReturnCode returnCode)
        {
            return Add(messages, MessageType: MessageType.Error, returnCode: returnCode);
        }

        /// <summary>Adds a message raised at a trace level (the side of the call it comes from), kept as its level.</summary>
        public CMessage Add(CMessage messages, string MessageLocation, CEnumerator.TraceLevel eTraceLevel)
        {
            return Add(messages, MessageLocation, MessageLevel: (int)eTraceLevel);
        }

        /// <summary>Adds a message at a given level.</summary>
        public CMessage Add(CMessage messages, int count)
        {
            return Add(messages, MessageLevel: count);
        }

        /// <summary>Adds a message at a given level with an error code.</summary>
        public CMessage Add(CMessage messages, int count, int iErrorCode)
        {
            return Add(messages, MessageLevel: count, iErrorCode: iErrorCode);
        }

        /// <summary>Adds a placed message (the form with level, amount, icon and row).</summary>
        public CMessage Add(CMessage MessageText, string MessageDetail, int intChildLevel, int intParentLevel, string DiagnosisNo, int Order,
                            int? Amount, MessageType MsgIconType, int? intRowNumber)
        {
            return Add(MessageText, MessageDetail, intChildLevel, intParentLevel, DiagnosisNo, Order, Amount, MsgIconType, intRowNumber, ReturnCode.Failure, null);
        }

        /// <summary>Adds a placed message (the form with field, status and type).</summary>
        public CMessage Add(CMessage messages, string sSource, int iObjectType, int iObjectId, string strMessageField, int intStatus,
                            int? iErrorCode, MessageType intMessageType)
        {
            return Add(messages, sSource, iObjectType, iObjectId, strMessageField, intStatus, iErrorCode, intMessageType, null, ReturnCode.Failure, null);
        }

        /// <summary>Adds a placed message of a given type and return code (the form with type and XCode).</summary>
        public CMessage Add(CMessage messages, string MessageLocation, int MessageLine, int MessageColumn, string Terminator, int MessageLevel,
                            MessageType type, ReturnCode XCode)
        {
            return Add(messages, MessageLocation, MessageLine, MessageColumn, Terminator, MessageLevel, null, type, null, XCode, null);
        }

        /// <summary>Adds a message of a given type whose code is a return code given as an int.</summary>
        public CMessage Add(CMessage messages, string MessageLocation, MessageType type, int code)
        {
            return Add(messages, MessageLocation, MessageType: type, returnCode: (ReturnCode)code);
        }

        /// <summary>Adds a message raised by a module (its source) for the current user (the baton's own, not kept again).</summary>
        public CMessage Add(CMessage messages, Modules sourceModule, string currentUser, MessageType messageType, ReturnCode returnCode = ReturnCode.Failure)
        {
            return Add(messages, sourceModule.ToString(), MessageType: messageType, returnCode: returnCode);
        }

        /// <summary>Adds a placed message whose level is the kind of validation error.</summary>
        public CMessage Add(CMessage messages, string MessageLocation, int MessageLine, int MessageColumn, string Terminator, ErrorType ValidationErrorType)
        {
            return Add(messages, MessageLocation, MessageLine, MessageColumn, Terminator, (int)ValidationErrorType);
        }

        /// <summary>Adds a placed message with a return code (the form with process click and container).</summary>
        public CMessage Add(CMessage messages, string sProcessClick, int iSubProcessID, int iAddToContainerID, string sAddToContainerType, int iDBErrCode,
                            ReturnCode iReturnCode)
        {
            return Add(messages, sProcessClick, iSubProcessID, iAddToContainerID, sAddToContainerType, iDBErrCode, null, MessageType.Error, null, iReturnCode, null);
        }

        /// <summary>Adds a message as an error, else as information.</summary>
        public CMessage Add(CMessage messages, bool addAsError)
        {
            return Add(messages, MessageType: addAsError ? MessageType.Error : MessageType.Information);
        }

        /// <summary>Adds a placed message of a given type and result code.</summary>
        public CMessage Add(CMessage messages, string MessageLocation, int MessageLine, int MessageColumn, string Terminator, MessageType oMsgType,
                            ReturnCode oResultCode)
        {
            return Add(messages, MessageLocation, MessageLine, MessageColumn, Terminator, MessageType: oMsgType, returnCode: oResultCode);
        }

        /// <summary>Adds a placed message of a given type (the form with module, menu and sequence).</summary>
        public CMessage Add(CMessage messages, string Source, int ModuleId, int MenuId, int iReverseExeSequence, MessageType optMessageType)
        {
            return Add(messages, Source, ModuleId, MenuId, "", iReverseExeSequence, MessageType: optMessageType);
        }

        /// <summary>Adds a placed message of a given type and return code (the form with direction and format).</summary>
        public CMessage Add(CMessage messages, string MessageLocation, int MessageLine, int MessageColumn, string Terminator, int MessageLevel,
                            int? iErrorCode, MessageType direction, ReturnCode format)
        {
            return Add(messages, MessageLocation, MessageLine, MessageColumn, Terminator, MessageLevel, iErrorCode, direction, null, format, null);
        }

        /// <summary>Adds a message of a given type and final return code.</summary>
        public CMessage Add(CMessage messages, MessageType iFailureReasonType, ReturnCode eFinalReturnCode)
        {
            return Add(messages, MessageType: iFailureReasonType, returnCode: eFinalReturnCode);
        }

        /// <summary>Adds a placed message about sub objects with a return code.</summary>
        public CMessage Add(CMessage messages, string MessageLocation, int subObjectID, int subObjectCode, string inserts, ReturnCode returnCode,
                            List<SubObject> subObjects)
        {
            return Add(messages, MessageLocation, subObjectID, subObjectCode, inserts, 1, null, MessageType.Error, null, returnCode, subObjects);
        }

        /// <summary>Adds a placed message (the form with time stamp, source, warp and clone).</summary>
        public CMessage Add(CMessage messages, string sTimeStamp, int nSource, int nWarpId, string sWarpSource, int nComponent, int? nExternalId,
                            MessageType eMessageType, int? nCloneId, ReturnCode eReturnCode)
        {
            return Add(messages, sTimeStamp, nSource, nWarpId, sWarpSource, nComponent, nExternalId, eMessageType, nCloneId, eReturnCode, null);
        }

        /// <summary>Adds a message about an object (type, id, name) at a level, with no source.</summary>
        public CMessage Add(CMessage messages, int MessageLine, int MessageColumn, string Terminator, int MessageLevel)
        {
            return Add(messages, "", MessageLine, MessageColumn, Terminator ?? "", MessageLevel);
        }

        /// <summary>Adds a message from a source with a return code.</summary>
        public CMessage Add(CMessage messages, string MessageLocation, ReturnCode returnCode)
        {
            return Add(messages, MessageLocation, CMessage.UNASSIGNED, CMessage.UNASSIGNED, "", 1, null, MessageType.Error, null, returnCode, null);
        }

        /// <summary>Adds a placed message of a given type.</summary>
        public CMessage Add(CMessage messages, string MessageLocation, int MessageLine, int MessageColumn, string Terminator, MessageType MessageType)
        {
            return Add(messages, MessageLocation, MessageLine, MessageColumn, Terminator, 1, null, MessageType, null, ReturnCode.Failure, null);
        }

        /// <summary>Adds a placed message whose object type is given as an enum member.</summary>
        public CMessage Add<TLine>(CMessage messages, string MessageLocation, TLine MessageLine, int MessageColumn = CMessage.UNASSIGNED, string Terminator = "",
                                   int MessageLevel = 1, int? iErrorCode = null, MessageType MessageType = MessageType.Error, int? iRowNumber = null,
                                   ReturnCode returnCode = ReturnCode.Failure, List<SubObject> subObjects = null) where TLine : struct, Enum
        {
            return Add(messages, MessageLocation, Convert.ToInt32(MessageLine), MessageColumn, Terminator, MessageLevel, iErrorCode, MessageType, iRowNumber,
                       returnCode, subObjects);
        }

        /// <summary>Adds a placed message whose object type and object id are given as enum members.</summary>
        public CMessage Add<TLine, TColumn>(CMessage messages, string MessageLocation, TLine MessageLine, TColumn MessageColumn, string Terminator = "",
                                            int MessageLevel = 1, int? iErrorCode = null, MessageType MessageType = MessageType.Error, int? iRowNumber = null,
                                            ReturnCode returnCode = ReturnCode.Failure, List<SubObject> subObjects = null)
            where TLine : struct, Enum where TColumn : struct, Enum
        {
            return Add(messages, MessageLocation, Convert.ToInt32(MessageLine), Convert.ToInt32(MessageColumn), Terminator, MessageLevel, iErrorCode,
                       MessageType, iRowNumber, returnCode, subObjects);
        }

        /// <summary>Adds a placed message whose level is given as an enum member.</summary>
        public CMessage Add<TLevel>(CMessage messages, string MessageLocation, int MessageLine, int MessageColumn, string Terminator, TLevel MessageLevel,
                                    int? iErrorCode = null, MessageType MessageType = MessageType.Error, int? iRowNumber = null,
                                    ReturnCode returnCode = ReturnCode.Failure, List<SubObject> subObjects = null) where TLevel : struct, Enum
        {
            return Add(messages, MessageLocation, MessageLine, MessageColumn, Terminator, Convert.ToInt32(MessageLevel), iErrorCode, MessageType, iRowNumber,
                       returnCode, subObjects);
        }

        /// <summary>Adds a placed message whose object type and id may be null (not given).</summary>
        public CMessage Add(CMessage messages, string MessageLocation, int? MessageLine, int? MessageColumn, string Terminator, int MessageLevel)
        {
            return Add(messages, MessageLocation, MessageLine ?? CMessage.UNASSIGNED, MessageColumn ?? CMessage.UNASSIGNED, Terminator, MessageLevel);
        }

        /// <summary>Adds messages.</summary>
        public void AddRange(IEnumerable<CMessage> oMessages)
        {
            foreach (CMessage oMessage in oMessages)
            {
                Add(oMessage);
            }
        }

        /// <summary>Adds message texts.</summary>
        public void AddRange(IEnumerable<string> oMessages)
        {
            foreach (string sMessage in oMessages)
            {
                Add(sMessage);
            }
        }

        /// <summary>Adds the messages of message details.</summary>
        public void AddRange(IEnumerable<CMessageDetail> oDetails)
        {
            foreach (CMessageDetail oDetail in oDetails)
            {
                MessageDetails.Add(oDetail);
                if (oDetail.Message != null)
                {
                    Add(oDetail.Message);
                }
            }
        }

        #endregion

        #region Find and Remove

        /// <summary>True when a message with the same text is present.</summary>
        public bool Contains(CMessage oMessage)
        {
            return oMessage != null && Contains(oMessage.Message);
        }

        /// <summary>True when a message with this text is present.</summary>
        public bool Contains(string sMessage)
        {
            return moMessages.Any(x => x.Message == sMessage);
        }

        /// <summary>Index of the first message with this text, or -1.</summary>
        public int IndexOf(string sMessage)
        {
            return moMessages.FindIndex(x => x.Message == sMessage);
        }

        /// <summary>Removes a message (the same one, else the first with its text).</summary>
        public void Remove(CMessage oMessage)
        {
            if (!moMessages.Remove(oMessage) && oMessage != null)
            {
                Remove(oMessage.Message);
            }
        }

        /// <summary>Removes the first message with this text.</summary>
        public void Remove(string sMessage)
        {
            int iIndex = IndexOf(sMessage);
            if (iIndex >= 0)
            {
                moMessages.RemoveAt(iIndex);
            }
        }

        /// <summary>Removes the message at an index.</summary>
        public void RemoveAt(int iIndex)
        {
            moMessages.RemoveAt(iIndex);
        }

        /// <summary>Removes every message.</summary>
        public void Clear()
        {
            moMessages.Clear();
        }

        /// <summary>Removes every message, detail and process status.</summary>
        public void ClearAll()
        {
            moMessages.Clear();
            MessageDetails.Clear();
            ResponseProcessStatus.Clear();
            miProcessStatus = (int)ReturnCode.Success;
            mbProcessStatusSet = false;
        }

        /// <summary>
        /// Adds a placed message and gives back through returnCode the code it stands for: an error sets Failure,
        /// any other type leaves the code as it was.
        /// </summary>
        public CMessage Add(CMessage messages, string MessageLocation, int MessageLine, int MessageColumn, string Terminator, int MessageLevel,
                            int? iErrorCode, MessageType MessageType, int? iRowNumber, ref ReturnCode returnCode)
        {
            if (MessageType == MessageType.Error)
            {
                returnCode = ReturnCode.Failure;
            }
            return Add(messages, MessageLocation, MessageLine, MessageColumn, Terminator, MessageLevel, iErrorCode, MessageType, iRowNumber, returnCode, null);
        }

        /// <summary>
        /// Adds a message whose level (CMessage.SILENT, ...) comes first, before the object it is about; iOrder is the
        /// place it takes, which the list keeps by the order of adding.
        /// </summary>
        public CMessage Add(CMessage messages, int iMessageLevel, int MessageLine, int MessageColumn, string Terminator, int iOrder,
                            int? iErrorCode, MessageType MessageType)
        {
            return Add(messages, "", MessageLine, MessageColumn, Terminator, iMessageLevel, iErrorCode, MessageType);
        }

        #endregion

        #region Enumeration

        /// <summary>Enumerates the messages.</summary>
        public IEnumerator<CMessage> GetEnumerator()
        {
            return moMessages.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return moMessages.GetEnumerator();
        }

        #endregion

        #region Insert

        /// <summary>
        /// Inserts a placed message at an index (the place of a message it replaces), with its object type given as an enum
        /// member and its level as the kind of validation error.
        /// </summary>
        public CMessage Insert<TLine>(int iIndex, CMessage messages, string MessageLocation, TLine MessageLine, int MessageColumn, string Terminator,
                                      ErrorType ValidationErrorType) where TLine : struct, Enum
        {
            CMessage oMessage = Add(messages, MessageLocation, Convert.ToInt32(MessageLine), MessageColumn, Terminator, ValidationErrorType);
            moMessages.RemoveAt(moMessages.Count - 1);
            moMessages.Insert(iIndex, oMessage);
            return oMessage;
        }

        #endregion
    }
}
