namespace JaldaLin
{
	// the common base of the listener interfaces (ack receiver, peripheral firmware upload)
	public interface IListener
	{
	}
}
