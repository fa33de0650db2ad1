/*
 * Turns a numeric defect status code into a lowercase word for that state, returning an empty
 * string for any code outside 1 to 6.
 */
using Wrench_SQLBank;
using Wrench_DataContract;

namespace PelvaNix
{
    public partial class CDefectManagement
    {
        public string GetStatusMessage(int iStatus)
        {
            string sMsg = string.Empty;


            // Cases are listed out of numeric order, but each code from 1 to 6 maps to one word;
            // for example, 3 yields "work in progress".
            switch (iStatus)
            {
                case 1:
                    sMsg = "created";
                    break;
                case 5:
                    sMsg = "closed";
                    break;
                case 6:
                    sMsg = "cancelled";
                    break;
                case 4:
                    sMsg = "completed";
                    break;
                case 2:
                    sMsg = "open";
                    break;
                case 3:
                    sMsg = "work in progress";
                    break;
                // Codes such as 0, 7 or negatives land here and produce the empty string.
                default:
                    sMsg =string.Empty;
                    break;

            }

            return sMsg;
        }

    }
}
