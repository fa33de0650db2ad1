/*
 * Holds the process id of the request plus one InternalBatchMail entry per mail id.
 */
using System.Collections.Generic;
using Wrench_DataContract.Mail;
using Wrench_DataContract.Utilities;
using System.Runtime.Serialization;


namespace Wrench_DataContract.Mail
{
    [DataContract]
    public class BatchMailOutput : ProcessRequest
    {
        [DataMember]
        public List<InternalBatchMail> internalBatchMail { get; set; } = new List<InternalBatchMail>();
    }
}
