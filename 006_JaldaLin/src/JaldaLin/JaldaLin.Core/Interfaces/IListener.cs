namespace JaldaLin
{
	public interface IListener
	{
	}
}
