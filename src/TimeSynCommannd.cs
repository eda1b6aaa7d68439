/*
 * A command whose Execute does nothing with its notification.
 */
using PureMVC.Patterns;
using PureMVC.Interfaces;

public class TimeSynCommannd : SimpleCommand
{
	public override void Execute (INotification notification)
	{
	}
}
