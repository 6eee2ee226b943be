/*
 * Shows a grid of CameraControl cells whose size and contents follow the chosen layout, and saves
 * or restores each cell's camera, mode and archive position per layout. Setting LayoutGroup picks
 * a layout: the group's remembered last layout, or else its lowest-Sorter layout. Setting Layout
 * first saves the outgoing layout's cells and the group's last-layout id. It then resizes the grid
 * and, when the control is visible, reads the new layout's binary blob back into the cells. The
 * two property callbacks set each other, so f_layout_group_lock stops the group callback from
 * choosing a layout while the layout callback syncs the group. CashDataCollector checks a cash id
 * and a queue capacity and filters pushed records to that cash.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using PSClientBase;
using PSClientIntrf;
using PSSDB;
using PSVideoIntrf;
using Microsoft.Win32;
using System.Data;

namespace PSClient2
{
	/// <summary>
	/// Interaction logic for CamerGrid.xaml
	/// </summary>
	public partial class CameraGrid : UserControl, IMediaState, IPSDBParamSupport
	{
		#region properties

		/// <summary>
		/// Cell-state record most recently loaded or built for the current Layout; reset to null
		/// whenever Layout changes.
		/// </summary>
		PSDBLayoutData f_layout_data = null;
		/// <summary>
		/// True only after LayoutLoad has run for the current Layout; saving is gated on it, so
		/// cells that were never restored cannot overwrite the stored blob with empty state.
		/// </summary>
		bool f_layout_loaded = false;

		public static readonly DependencyProperty IsTitlerVisibleProperty =
			DependencyProperty.Register("IsTitlerVisible",
				typeof(bool),
				typeof(CameraGrid),
				new PropertyMetadata(false, IsTitlerVisibleChanged));

		/// <summary>
		/// Holds the value most recently set on any instance; stays null until a change callback
		/// has run.
		/// </summary>
		public static bool? CGTitlerVisible { get; set; }

		public static readonly DependencyProperty IsOverlayTitlerVisibleProperty =
			DependencyProperty.Register("IsOverlayTitlerVisible",
				typeof(bool),
				typeof(CameraGrid),
				new PropertyMetadata(false, IsOverlayTitlerVisibleChanged));

		public static bool? CGOverlayTitlerVisible { get; set; }

		/// <summary>
		/// Pushes the new value to every existing cell; cells added later get the current value in
		/// InsertCameraControls.
		/// </summary>
		private static void IsOverlayTitlerVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var cg = (CameraGrid)d;
			var value = (bool)e.NewValue;
			CGOverlayTitlerVisible = value;
			foreach (var cc in cg.cam_grid.Children.OfType<CameraControl>())
				cc.IsOverlayTitlerVisible = value;
		}

		private static void IsTitlerVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var cg = (CameraGrid)d;
			var value = (bool)e.NewValue;
			CGTitlerVisible = value;
			foreach (var cc in cg.cam_grid.Children.OfType<CameraControl>())
				cc.IsTitlerVisible = value;
		}

		public static readonly DependencyProperty LayoutGroupProperty =
			DependencyProperty.Register("LayoutGroup",
										typeof(PSDBLayoutGroup),
										typeof(CameraGrid),
										new PropertyMetadata(_LayoutGroupChanged));

		public PSDBLayoutGroup LayoutGroup
		{
			get { return (PSDBLayoutGroup)GetValue(LayoutGroupProperty); }
			set { SetValue(LayoutGroupProperty, value); }
		}

		public static readonly DependencyProperty LayoutProperty =
			DependencyProperty.Register("Layout",
										typeof(PSDBLayout),
										typeof(CameraGrid),
										new PropertyMetadata(_LayoutChanged));

		public PSDBLayout Layout
		{
			get { return (PSDBLayout)GetValue(LayoutProperty); }
			set { SetValue(LayoutProperty, value); }
		}

		public event EventHandler LayoutChanged;
		public event EventHandler LayoutGroupChanged;

		static void _LayoutGroupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var cg = (CameraGrid)d;
			cg._LayoutGroupChanged((PSDBLayoutGroup)e.OldValue, (PSDBLayoutGroup)e.NewValue);
		}

		/// <summary>
		/// The event fires before the lock check, so listeners also hear about group changes made
		/// from _LayoutChanged.
		/// </summary>
		void _LayoutGroupChanged(PSDBLayoutGroup old_value, PSDBLayoutGroup new_value)
		{
			if (old_value != null && new_value != null && old_value.Equals(new_value))
				return;
			if (LayoutGroupChanged != null) LayoutGroupChanged(this, new EventArgs());
			if (f_layout_group_lock)
				return;
			if (new_value != null)
			{
				// Group-state rows are keyed by the user's ID for individual-camera groups and by
				// Guid.Empty for shared ones; LayoutSaveID uses the same keying.
				var user = new_value.IndividualCameras ? PSClientStatic.User.ID : Guid.Empty;
				var lgd = PSClientStatic.ClientContent.LayoutGroupsData.Where(i => 
					i.User == user &&
					i.LayoutGroup.TypedKey == new_value.ID).SingleOrDefault();
				PSDBLayout layout = null;
				if (lgd != null && lgd.LastLayout != Guid.Empty)
					layout = PSClientStatic.ClientContent.GetLayout(lgd.LastLayout);
				// Falls back when nothing is remembered or the remembered layout no longer
				// resolves, e.g. layouts with Sorter 2 and 1 give the Sorter-1 one.
				if (layout == null)
					layout = new_value?.Layouts.Select(new_value.Layouts.GetFieldIdent<int>(i => i.Sorter)).FirstOrDefault();
				Layout = layout;
			}
			else
				Layout = null;
		}

		static void _LayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var cg = (CameraGrid)d;
			cg._LayoutChanged((PSDBLayout)e.OldValue, (PSDBLayout)e.NewValue);
		}

		void _LayoutChanged(PSDBLayout old_value, PSDBLayout new_value)
		{
			if (old_value != null && new_value != null && old_value.Equals(new_value))
				return;
			// The old layout must be saved before f_layout_loaded is reset below, or its cell
			// state would be lost.
			if (old_value != null)
			{
				if (f_layout_loaded)
					LayoutSaveData(LayoutSave(old_value));
				LayoutSaveID(old_value);
			}
			f_layout_data = null;
			f_layout_loaded = false;
			if (new_value == null)
			{
				// A null layout collapses the grid to one cell; SetSize(1, 1) leaves exactly one
				// child, so index 0 exists.
				SetSize(1, 1);
				((CameraControl)cam_grid.Children[0]).Clear();
				// Clearing the group under the lock keeps _LayoutGroupChanged from choosing a
				// layout and re-setting Layout.
				f_layout_group_lock = true;
				try
				{
					LayoutGroup = null;
				}
				finally
				{
					f_layout_group_lock = false;
				}
			}
			else
			{
				f_layout_group_lock = true;
				try
				{
					// Syncs the group to the one owning the new layout without triggering layout
					// selection.
					LayoutGroup = PSClientStatic.ClientContent.GetLayoutGroup(new_value.LayoutGroup.TypedKey);
				}
				finally
				{
					f_layout_group_lock = false;
				}
				SetSize(new_value.Width, new_value.Height);
				// When hidden, loading waits for UserControl_Loaded, which checks f_layout_loaded.
				if (IsVisible)
					LayoutLoad();
			}
			if (LayoutChanged != null) LayoutChanged(this, new EventArgs());
		}

		/// <summary>
		/// Returns the stored cell-state row for this user key and layout, or null; SingleOrDefault
		/// throws if more than one row matches.
		/// </summary>
		static PSDBLayoutData LayoutLoadData(PSDBLayout l)
		{
			if (l == null)
				return null;
			var lg = PSClientStatic.ClientContent.GetLayoutGroup(l.LayoutGroup.TypedKey);
			var user = !lg.IndividualCameras ? Guid.Empty : PSClientStatic.User.ID;
			var layout_data = PSClientStatic.ClientContent.LayoutData.Where(i => 
				i.User == user && 
				i.Layout.TypedKey == l.ID).SingleOrDefault();
			return layout_data;
		}

		/// <summary>
		/// Persists a cell-state record. Non-admins may only save layouts of individual-camera
		/// groups; shared groups store under Guid.Empty.
		/// </summary>
		static void LayoutSaveData(PSDBLayoutData data)
		{
			if (data == null || data.Layout?.TypedKey == null)
				return;
			var l = PSClientStatic.ClientContent.GetLayout(data.Layout.TypedKey);
			if (l == null)
				return;
			var lg = PSClientStatic.ClientContent.GetLayoutGroup(l.LayoutGroup.TypedKey);
			if (lg == null || (!PSClientStatic.User.Role.Layout.IsAdmin && !lg.IndividualCameras))
				return;
			var user = !lg.IndividualCameras ? Guid.Empty : PSClientStatic.User.ID;
			data.User = user;
			if (user == Guid.Empty && !PSClientStatic.User.Role.Layout.IsAdmin)
				return;
			// Drops the cached row and deletes this user's database rows for the layout before
			// inserting, so one row per user and layout remains.
			PSClientStatic.ClientContent.Remove(PSClientStatic.ClientContent.LayoutData.Where(i => 
				i.User == user && 
				i.Layout.TypedKey == l.ID).SingleOrDefault());

			l.LayoutData.Delete(l.LayoutData.Filter(i => i.User == user));
			// A failed insert is only written to the trace; the cached row removed above is not
			// put back.
			try
			{
				data.InsertOrUpdate();
				PSClientStatic.ClientContent.InsertOrUpdate(data);
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(string.Format("Failed to save layout data to db: {0}", e.Message));
			}
		}

		/// <summary>
		/// Reads cells in child order, which must match the order LayoutSave writes. Per cell: a
		/// mode byte; for non-empty modes, 16 bytes of camera Guid; for Archive, a bool, then 8
		/// bytes of position and a 4-byte state when it is true. An archive cell with a position
		/// takes 1+16+1+8+4 = 30 bytes, a live one 17, an empty one 1.
		/// </summary>
		void LayoutLoad()
		{
			foreach (CameraControl cc in cam_grid.Children)
				cc.Clear();
			if (Layout == null)
				return;
			f_layout_data = LayoutLoadData(Layout);
			if (f_layout_data != null)
			{
				var buf = f_layout_data.Data;
				if (buf == null)
				{
					foreach (var cc in cam_grid.Children.OfType<CameraControl>())
						cc.Clear();
					return;
				}
				var mem = new MemoryStream(buf, false);
				var reader = new BinaryReader(mem);
				// Any read error ends restoring silently, e.g. a blob saved for fewer cells than
				// the grid now has; the cells it does not reach stay cleared.
				try
				{
					foreach (var cc in cam_grid.Children.OfType<CameraControl>())
					{
						CameraControlMode mode = (CameraControlMode)reader.ReadByte();
						if (mode != CameraControlMode.Empty)
						{
							var cam_id = new Guid(reader.ReadBytes(16));
							cc.Camera = PSClientStatic.ClientContent.GetCamera(cam_id);
							if (mode == CameraControlMode.Archive)
							{
								if (reader.ReadBoolean())
								{
									var value = DateTime.FromBinary(reader.ReadInt64());
									var st = (PSMediaSourceState)reader.ReadInt32();
									// The second argument is true when the saved state was
									// anything other than Connected.
									cc.OpenArchive(value, st != PSMediaSourceState.Connected, false, false);
								}
								else
									cc.Mode = mode;
							}
							if (mode == CameraControlMode.Live)
							{
								cc.OpenLive(false);
							}
						}
						else
							cc.Clear();
					}
				}
				catch { }
			}
			// Set even when no stored row exists, so a later save writes this layout's current
			// cells.
			f_layout_loaded = true;
		}

		/// <summary>
		/// Builds a new, unsaved record from the current cells. Non-empty cells are expected to
		/// have a Camera.
		/// </summary>
		PSDBLayoutData LayoutSave(PSDBLayout l)
		{
			var layout_data = l.LayoutData.CreateEntityRecord();
			layout_data.Layout.TypedKey = l.ID;
			var mem = new MemoryStream();
			var writer = new BinaryWriter(mem);
			foreach (var cc in cam_grid.Children.OfType<CameraControl>())
			{
				writer.Write((byte)cc.Mode);
				if (cc.Mode != CameraControlMode.Empty)
				{
					writer.Write(cc.Camera.ID.ToByteArray());
					if (cc.Mode == CameraControlMode.Archive)
					{
						writer.Write(cc.Position.HasValue);
						if (cc.Position.HasValue)
						{
							writer.Write(cc.Position.Value.ToBinary());
							writer.Write((int)cc.State);
						}
					}
				}
			}
			writer.Flush();
			layout_data.Data = mem.ToArray();
			return layout_data;
		}

		/// <summary>
		/// Saves the current layout's cells (only if they were restored) and the group's
		/// last-layout id.
		/// </summary>
		void LayoutSave()
		{
			if (Layout != null)
			{
				if (f_layout_loaded)
				{
					f_layout_data = LayoutSave(Layout);
					LayoutSaveData(f_layout_data);
				}
				LayoutSaveID(Layout);
			}
			else
				f_layout_data = null;
		}

		/// <summary>
		/// Records layout as the group's last layout, creating the group-state row when it is
		/// missing. Non-admins skip shared groups; nothing happens when the group does not resolve.
		/// </summary>
		public static void LayoutSaveID(PSDBLayout layout)
		{
			var lg = PSClientStatic.ClientContent.GetLayoutGroup(layout.LayoutGroup.TypedKey);
			if (lg != null && !PSClientStatic.User.Role.Layout.IsAdmin && !lg.IndividualCameras)
				return;
			if (lg != null)
			{
				var user = lg.IndividualCameras ? PSClientStatic.User.ID : Guid.Empty;
				var lgd = PSClientStatic.ClientContent.LayoutGroupsData.Where(i =>
					i.User == user &&
					i.LayoutGroup.TypedKey == lg.ID).SingleOrDefault();
				if (lgd == null)
				{
					lgd = lg.LayoutGroupData.CreateEntityRecord();
					lgd.LayoutGroup.TypedKey = lg.ID;
					lgd.User = user;
				}
				lgd.LastLayout = layout.ID;
				lgd.InsertOrUpdate();
				PSClientStatic.ClientContent.InsertOrUpdate(lgd);
			}
		}

		public int ColCount
		{
			get
			{
				return cam_grid.Columns;
			}
		}

		public int RowCount
		{
			get
			{
				return cam_grid.Rows;
			}
		}

		public bool IsTitlerVisible
		{
			get { return (bool)GetValue(IsTitlerVisibleProperty); }
			set { SetValue(IsTitlerVisibleProperty, value); }
		}

		public bool IsOverlayTitlerVisible
		{
			get { return (bool)GetValue(IsOverlayTitlerVisibleProperty); }
			set { SetValue(IsOverlayTitlerVisibleProperty, value); }
		}

		public bool UseLowQuality { get; set; }

		public event EventHandler CameraChanged;

		private bool f_layout_group_lock = false;

		#endregion properties

		#region construct/destruct

		/// <summary>
		/// Skipped in the designer; at runtime the grid starts with one cell.
		/// </summary>
		public CameraGrid()
		{
			InitializeComponent();
			if (DesignerProperties.GetIsInDesignMode(this)) return;
			SetSize(1, 1);
		}

		#endregion construct/destruct

		#region methods

		public void SetSize(int new_col_count, int new_row_count)
		{
			// For example, 3x3 = 9 cells against a limit of 4 turns low quality on for every cell.
			UseLowQuality = new_col_count * new_row_count > PSClientConfig.Current.MaxCamsInViewHighQuality;
			var old_col_count = cam_grid.Columns;
			var old_row_count = cam_grid.Rows;
			cam_grid.Columns = new_col_count;
			cam_grid.Rows = new_row_count;
			// Children are row-major with old_col_count per row. Rows are trimmed from the last
			// one up so earlier indices stay valid. For example, 3x2 to 2 columns removes index 5,
			// then index 2, leaving 4 cells.
			if (new_col_count < old_col_count)
			{
				var delta = old_col_count - new_col_count;
				for (int i = old_row_count - 1; i >= 0; i--)
				{
					var index = i * old_col_count + new_col_count;
					for (int j = 0; j < delta; j++)
						((CameraControl)cam_grid.Children[index + j]).Clear();
					cam_grid.Children.RemoveRange(index, delta);
				}
			}
			else if (new_col_count > old_col_count)
			{
				// Rows are widened top-down with the new stride, since earlier rows already have
				// new_col_count cells. For example, 2x2 to 3 columns inserts at 2, then at 5,
				// giving 6 cells.
				var delta = new_col_count - old_col_count;
				for (int i = 0; i < old_row_count; i++)
				{
					var index = (i) * new_col_count + old_col_count;
					InsertCameraControls(index, delta);
				}
			}
			// Runs after the column pass, so Children.Count is old_row_count * new_col_count here;
			// everything past new_col_count * new_row_count is cleared and removed.
			if (new_row_count < old_row_count)
			{
				var index = new_col_count * new_row_count;
				for (int i = 0; i < cam_grid.Children.Count - index; i++)
					((CameraControl)cam_grid.Children[index + i]).Clear();
				cam_grid.Children.RemoveRange(index, cam_grid.Children.Count - index);
			}
			else if (new_row_count > old_row_count)
			{
				// New rows are appended at the end of the children.
				InsertCameraControls(old_row_count * new_col_count, (new_row_count - old_row_count) * new_col_count);
			}
			// Runs last so cells created above also get the quality flag.
			foreach (var cc in cam_grid.Children.OfType<CameraControl>())
				cc.UseLowQuality = UseLowQuality;
		}

		/// <summary>
		/// Only transactions, violations and documents carry a cash id here; other records are
		/// ignored. Each matching record goes to every cell whose camera covers that cash.
		/// </summary>
		public void ProcessRecord(PSDBRecord record)
		{
			Guid cash_id;
			if (record is PSDBTransaction)
				cash_id = ((PSDBTransaction)record).Cash.TypedKey;
			else if (record is PSDBViolation)
				cash_id = ((PSDBViolation)record).Cash.TypedKey;
			else if (record is PSDBDocument)
				cash_id = ((PSDBDocument)record).Cash.TypedKey;
			else
				return;

			foreach (var cc in cam_grid.Children)
			{
				if (((CameraControl)cc).Camera != null && ((CameraControl)cc).ContainsCash(cash_id))
				{
					((CameraControl)cc).ProcessRecord(record);
				}
			}
		}

		/// <summary>
		/// Every new cell is inserted at the same index; the cells are identical, so their relative
		/// order does not matter.
		/// </summary>
		void InsertCameraControls(int index, int count)
		{
			for (int i = 0; i < count; i++)
			{
				CameraControl cc = new CameraControl();
				cc.IsTitlerVisible = IsTitlerVisible;
				cc.IsOverlayTitlerVisible = IsOverlayTitlerVisible;
				cc.CameraChanged += new EventHandler(cc_CameraChanged);
				cc.ArchiveCamerasPlayClick += Cc_ArchiveCamerasPlayClick;
				cc.UCParentType = CameraControlParent.Standart;
				cam_grid.Children.Insert(index, cc);
			}
		}

		/// <summary>
		/// Opens the date in archive mode on every non-empty cell, live ones included.
		/// </summary>
		private void Cc_ArchiveCamerasPlayClick(object sender, DateTime date)
		{
			foreach (CameraControl item in cam_grid.Children)
			{
				if (item.Mode != CameraControlMode.Empty)
					item.OpenArchive(date,false,false,false);
			}
		}

		public void ArchiveCamerasPause()
		{
			foreach (CameraControl item in cam_grid.Children)
			{
				if (item.Mode == CameraControlMode.Archive)
					item.Disconnect();
			}
		}

		public void ArchiveCamerasPlay()
		{
			foreach (CameraControl item in cam_grid.Children)
			{
				// Cells with no position, or with DateTime.MinValue, are left alone.
				if (item.Mode == CameraControlMode.Archive && item.Position.HasValue && item.Position != DateTime.MinValue)
					item.OpenArchive(item.Position.Value,false,false,false);
			}
		}

		public void ArchiveCamerasToLive()
		{
			foreach (CameraControl item in cam_grid.Children)
			{
				if (item.Mode == CameraControlMode.Archive)
					item.OpenLive(false);
			}
		}

		private void cc_CameraChanged(object sender, EventArgs e)
		{
			RaiseCameraChanged();
		}

		public void SaveVideoState()
		{
			foreach (var cc in cam_grid.Children)
				((CameraControl)cc).SaveVideoState();
		}

		public void LoadVideoState()
		{
			// Skips while a layout is set but not yet restored, because LayoutLoad will set the
			// cells itself.
			if (Layout != null && !f_layout_loaded)
				return;
			foreach (var cc in cam_grid.Children)
				((CameraControl)cc).LoadVideoState();
		}

		/// <summary>
		/// Returns true when any cell covers the record's cash.
		/// </summary>
		public bool OnlineFilter(TitlerItem item)
		{
			return this.cam_grid.Children.OfType<CameraControl>().Any(i => i.ContainsCash(item.Record.CashID));
		}

		#endregion methods

		#region helpers

		protected void RaiseCameraChanged()
		{
			if (CameraChanged != null)
				CameraChanged(this, new EventArgs());
		}

		#endregion helpers

		#region GUI event handlers

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Performs the load that _LayoutChanged deferred while the control was hidden.
			if (IsVisible && Layout != null && !f_layout_loaded)
				LayoutLoad();
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			LayoutSave();
		}

		#endregion GUI event handlers

		public void SaveParams(PSDBParamManager manager)
		{
			LayoutSave();
		}

		public void LoadParams(PSDBParamManager manager)
		{
		}
	}

	/// <summary>
	/// Tracks records for one cash register. The constructor rejects an empty id and a non-positive
	/// max_count, which is also the queue's initial capacity.
	/// </summary>
	class CashDataCollector
	{
		Guid f_id;
		int f_max_count;

		PSDBRecord f_last_record = null;
		PSDBTransaction f_last_transaction = null;
		PSDBViolation f_last_violation = null;

		DateTime f_last_activity = DateTime.MinValue;

		Queue<PSDBRecord> f_queue;

		public Guid ID { get { return f_id; } }
		public int MaxCount { get { return f_max_count; } }

		public PSDBRecord LastRecord { get { return f_last_record; } }
		public PSDBTransaction LastTransaction { get { return f_last_transaction; } }
		public PSDBViolation LastViolation { get { return f_last_violation; } }

		public DateTime LastActivity { get { lock (f_lock) { return f_last_activity; } } }
		/// <summary>
		/// With no activity recorded, LastActivity is DateTime.MinValue, so this span is very
		/// large.
		/// </summary>
		public TimeSpan SleepTime { get { return DateTime.Now - LastActivity; } }

		object f_lock = new object();

		public CashDataCollector(Guid id, int max_count)
		{
			if (max_count <= 0)
				throw new ArgumentOutOfRangeException("max_count");
			if (id == Guid.Empty)
				throw new ArgumentOutOfRangeException("id");
			f_id = id;
			f_max_count = max_count;

			f_last_record = null;
			f_last_transaction = null;
			f_last_violation = null;

			f_last_activity = DateTime.MinValue;

			f_queue = new Queue<PSDBRecord>(f_max_count);
		}

		public void Push(PSDBRecord record)
		{
			// Records that are not IPSDBEvent, or that belong to another cash, are ignored.
			if (!(record is PS3Intrf.IPSDBEvent))
				return;
			if (((PS3Intrf.IPSDBEvent)record).CashID != ID)
				return;
		}
	}
}
