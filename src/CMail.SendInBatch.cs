/*
 * Builds a batch output from the internal mail ids that CRUDMail.GetInternalMailId returns for the
 * request, wrapping each id in an InternalBatchMail and keeping the result's PROCESS_ID.
 */
using System.Linq;
using Wrench_DataContract.Mail;
using Wrench_DataContract.Repository;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank.ProcessManager;
using System.Data;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CMail
    {
        public BatchMailOutput SendInBatch(InternalMailId request)
        {
            // Pipe applies the lambda to the lookup result, so the list order follows the returned
            // mailIds.
            BatchMailOutput output = CRUDMail.GetInternalMailId(request)
            .Pipe(x => new BatchMailOutput()
            {
                PROCESS_ID = x.PROCESS_ID,
                internalBatchMail = x.mailIds.Select(y => new InternalBatchMail { mailId = y }).ToList()
            });
            return output;

        }
    }
}
