/*
 * A command whose Execute does nothing with its notification.
 */
using UnityEngine;
using PureMVC.Patterns;
using PureMVC.Interfaces;

public class Command_InitGame : SimpleCommand
{
	public override void Execute (INotification notification)
	{		
	}
}
