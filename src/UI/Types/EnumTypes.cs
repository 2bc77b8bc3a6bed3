/*
 * Declares two public enums; None and Category each hold value zero.
 */
namespace IxlaRia.UI.Types
{
	public enum AFDialogResult
	{
		None,
		Yes,
		No,
		Ok,
		Cancel,
		Retry,
		Ignore
	}

	public enum AFUIType
	{
		Category,
		Element,
		Property
	}

}
