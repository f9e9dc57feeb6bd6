// Stand-in for the Lime engine: members that CyvaNex.Common calls and the other stand-in files lack; editor metadata only.
namespace Lime
{
	public partial class TangerineFilePropertyAttribute
	{
		public readonly string StringToValueMethodName;

		public TangerineFilePropertyAttribute(string[] allowedFileTypes, string valueToStringMethodName, string stringToValueMethodName)
			: this(allowedFileTypes, valueToStringMethodName)
		{
			StringToValueMethodName = stringToValueMethodName;
		}
	}
}
