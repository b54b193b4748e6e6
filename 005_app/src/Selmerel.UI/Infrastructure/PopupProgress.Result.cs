namespace JaldaLin
{
	public partial class PopupProgress<T>
	{
		string FormatResult()
		{
			return _result?.ToString() ?? "";
		}
	}
}
