/*
 * Event data pairing a timestamp with an archive node, raised by the titler control when a drawn
 * row is clicked.
 */
using System;
using SELRABEX.Controls;

namespace SELRABEX
{
	public class CheckTVArchiveNodeArgs:
		EventArgs
	{
		public DateTime DateTime
		{
			get;
			private set;
		}

		public TitlerCtrl.ArchiveNode Node
		{
			get;
			private set;
		}

		public CheckTVArchiveNodeArgs(DateTime dt, TitlerCtrl.ArchiveNode node)
		{
			DateTime = dt;
			Node = node;
		}
	}
}
