using System.Collections.Generic;
using Wrench_DataContract.Repository;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Result of CMail.Post, which fills the token, single-mail flag, API flag, process id, log ids
    /// and substituted fields; mailIds and isReply are not set there.
    /// </summary>
    public class PostMailOutput 
    {
        public List<int> mailIds { get; set; }
        public string isReply { get; set; }
        public int isSinglemail { get; set; }
        public int isAPIRequired { get; set; }
        public string tlToken { get; set; }
        public string formFieldNames { get; set; }
        public int? PROCESS_ID { get; set; }
        public string EmailLogIds { get; set; }
        public List<TransmissionEmailLogInfo> substitutedFields { get; set; }

    }
}
