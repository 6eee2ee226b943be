using System.Collections.Generic;
using System.Linq;

using PSServerIntrf;

namespace PSServerBase
{
	/// <summary>
	/// Keeps one child filter (context) per channel ident: the first data of a channel makes its
	/// context with CreateChild and starts it, and all data of the channel goes to that context.
	/// A context is stopped and dropped on NotifyContextDead of its channel and when the
	/// distributor stops.
	/// </summary>
	public abstract class PSContextDistributor : PSFilter, IPSDestinationFilter
	{
		private readonly PSFilterDirection f_direction;
		private readonly Dictionary<PSChannelIdent, IPSDestinationFilter> f_children;

		protected PSContextDistributor(string name, PSFilterDirection direction)
			: base(name)
		{
			f_direction = direction;
			f_children = new Dictionary<PSChannelIdent, IPSDestinationFilter>();
		}

		public override PSFilterDirection Direction
		{
			get { return f_direction; }
		}

		public void PushData(PSData data)
		{
			using (GetReaderStateLock())
			{
				if (State != PSFilterState.Running)
					return;

				GetChild(data.ChannelIdent).PushData(data);
			}
		}

		public virtual void NotifyContextDead(PSChannelIdent ident)
		{
			IPSDestinationFilter child;
			lock (f_children)
			{
				if (!f_children.TryGetValue(ident, out child))
					return;
				f_children.Remove(ident);
			}
			LogDebug("Контекст {0} удален.", ident);
			child.Stop();
		}

		/// <summary>
		/// Makes the context of a channel.
		/// </summary>
		protected abstract IPSDestinationFilter CreateChild(PSChannelIdent ident);

		private IPSDestinationFilter GetChild(PSChannelIdent ident)
		{
			lock (f_children)
			{
				IPSDestinationFilter child;
				if (!f_children.TryGetValue(ident, out child))
				{
					child = CreateChild(ident);
					child.Start();
					f_children.Add(ident, child);
					LogDebug("Контекст {0} создан.", ident);
				}
				return child;
			}
		}

		/// <summary>
		/// Contexts are made as data comes.
		/// </summary>
		protected override void FilterStart()
		{
		}

		protected override void FilterAskStop()
		{
			lock (f_children)
			{
				foreach (var child in f_children.Values)
					child.AskStop();
			}
		}

		protected override void FilterStop()
		{
			IPSDestinationFilter[] children;
			lock (f_children)
			{
				children = f_children.Values.ToArray();
				f_children.Clear();
			}
			foreach (var child in children)
				child.Stop();
		}

		protected override void StartChildren()
		{
		}
	}
}
