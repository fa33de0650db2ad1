using System.Collections.Generic;
using MessageType = Wrench_Shared.CEnumerator.MessageType;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace Wrench_Shared
{
    /// <summary>
    /// One user message: its text, the bank entry it came from and where it belongs (source, object,
    /// type, return code). It reads as its text wherever a string is wanted.
    /// </summary>
    public partial class CMessage : CMessageCodes
    {
        #region Constants

        /// <summary>Object id/type not given.</summary>
        public const int UNASSIGNED = -1;
        /// <summary>Level of a message that stops the process.</summary>
        public const int CATEGORY_FATAL = 0;
        /// <summary>Level of a message kept but not shown.</summary>
        public const int SILENT = -2;
        /// <summary>Object name given to a message that carries a stack trace.</summary>
        public const string STACK_TRACE = "STACK_TRACE";
        /// <summary>Error code of a failure.</summary>
        public const int FAILURE = -1;

        #endregion

        #region Constructors

        /// <summary>An empty message.</summary>
        public CMessage()
        {
        }

        /// <summary>A message with this text.</summary>
        public CMessage(string sMessage)
        {
            Message = sMessage ?? string.Empty;
        }

        /// <summary>
        /// Copies a bank message and places it: source, object type, object id, object name, level,
        /// error code, message type, row, return code and sub objects (the form of CMessages.Add).
        /// </summary>
        public CMessage(CMessage oMessage, string sSource = "", int iObjectType = UNASSIGNED, int iObjectId = UNASSIGNED,
                        string sObjectName = "", int iLevel = 1, int? iErrorCode = null, CEnumerator.MessageType eMessageType = CEnumerator.MessageType.Error,
                        int? iRowNumber = null, ReturnCode eReturnCode = ReturnCode.Failure, List<SubObject> oSubObjects = null)
        {
            if (oMessage != null)
            {
                Message = oMessage.Message;
                Code = oMessage.Code;
                Module = oMessage.Module;
                Number = oMessage.Number;
                Parameters = oMessage.Parameters;
            }
            Source = sSource;
            ObjectType = iObjectType;
            ObjectId = iObjectId;
            ObjectName = sObjectName;
            Level = iLevel;
            if (iErrorCode.HasValue)
            {
                Code = iErrorCode.Value;
            }
            Type = eMessageType;
            RowNumber = iRowNumber;
            ReturnCode = eReturnCode;
            SubObjects = oSubObjects;
        }

        #endregion

        #region Properties

        /// <summary>The message text.</summary>
        public string Message { get; set; } = string.Empty;
        /// <summary>The message text (same value as Message).</summary>
        public string Text { get { return Message; } set { Message = value; } }
        /// <summary>Length of the message text (callers test a message like a string: empty when 0).</summary>
        public int Length { get { return Message.Length; } }
        /// <summary>Error code: the bank number of the message unless the caller gives one.</summary>
        public int Code { get; set; }
        /// <summary>Module of the bank entry.</summary>
        public int Module { get; set; }
        /// <summary>Number of the bank entry.</summary>
        public int Number { get; set; }
        /// <summary>Arguments filled into the text.</summary>
        public List<string> Parameters { get; set; }
        /// <summary>Where the message comes from.</summary>
        public string Source { get; set; } = string.Empty;
        /// <summary>Object type the message is about.</summary>
        public int ObjectType { get; set; } = UNASSIGNED;
        /// <summary>Object id the message is about.</summary>
        public int ObjectId { get; set; } = UNASSIGNED;
        /// <summary>Object name the message is about.</summary>
        public string ObjectName { get; set; } = string.Empty;
        /// <summary>Level (1 = normal).</summary>
        public int Level { get; set; } = 1;
        /// <summary>Message type.</summary>
        public CEnumerator.MessageType Type { get; set; } = CEnumerator.MessageType.Error;
        /// <summary>Input row the message is about.</summary>
        public int? RowNumber { get; set; }
        /// <summary>Return code that goes with the message.</summary>
        public ReturnCode ReturnCode { get; set; } = ReturnCode.Failure;
        /// <summary>Sub objects the message is about.</summary>
        public List<SubObject> SubObjects { get; set; }
        /// <summary>Process id current when the message was added.</summary>
        public int ProcessId { get; set; }

        #endregion

        #region Methods

        /// <summary>Adds this message to the baton's messages.</summary>
        public void Add(ref CBaton roBaton)
        {
            roBaton.Messages.Add(this);
        }

        /// <summary>The message text.</summary>
        public override string ToString()
        {
            return Message;
        }

        /// <summary>A message reads as its text.</summary>
        public static implicit operator string(CMessage oMessage)
        {
            return oMessage?.Message;
        }

        /// <summary>A text becomes a message.</summary>
        public static implicit operator CMessage(string sMessage)
        {
            return sMessage == null ? null : new CMessage(sMessage);
        }

        #endregion
    }
}
