/*
 * Handler signatures taking an AutoEvent or a removed description's car id.
 */
using System;
using Alrelin.AutoClient.Controls.ClientListView;

namespace Alrelin.AutoClient.EventTableView
{
	public delegate void AutoEventHandler(AutoEvent autoEvent);

	public delegate void DescriptionRemovedHandler(UInt64 carId);
}
