/*
 * Event delegate for touch actions, with a sender and TouchActionEventArgs.
 */
namespace JaldaLin
{
	public delegate void TouchActionEventHandler(object sender, TouchActionEventArgs args);
}
