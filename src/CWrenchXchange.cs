/*
 * Gives this partial class a private CBaton field, which starts out null.
 */
using Wrench_DataContract;
using Wrench_Shared;
using Wrench_Utilities;
namespace PelvaNix
{
	public partial class CWrenchXchange
	{
		private CBaton moBaton = null;
	}
}
