using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>_Modules values as the callers name them; spellings of one name are aliases.</summary>
        public enum _Modules
        {
            Tender = 1,
        }
    }
}
