/*
 * Holds a stored-document token with its creation time, storage type and file path.
 */
using System;

namespace Wrench_DataContract.Mail
{
    public class ENVELOPE_SAS_TOKEN
    {
        public string ENVELOPE_TOKEN { get; set; }
        public DateTime ENVELOPE_CREATED_DATE { get; set; }
        public string STORAGE_TYPE { get; set; }
        public string ENVELOPE_FILE_PATH { get; set; }

    }
}
