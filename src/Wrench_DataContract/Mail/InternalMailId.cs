using System.Collections.Generic;
using Wrench_DataContract.Utilities;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Post reads only the first entry of mailIds.
    /// </summary>
    public class InternalMailId : ProcessRequest
    {
        public List<int> mailIds { get; set; }
        public int isSinglemail { get; set; }
        public string OUTPUT_EMAIL_ID { get; set; }
        public string tlToken { get; set; }
    }
}
