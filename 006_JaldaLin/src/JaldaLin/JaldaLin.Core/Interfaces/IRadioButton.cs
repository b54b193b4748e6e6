/*
 * A radio button whose selected state can be read and set.
 */
namespace JaldaLin
{
	public interface IRadioButton
	{
		bool IsSelected { get; set; }
	}
}
