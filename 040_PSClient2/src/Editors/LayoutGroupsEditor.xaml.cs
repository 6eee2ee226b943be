/*
 * Edits a layout group and its layouts. Setting the record binds the group and a sorted copy of
 * its layouts to a grid. Added or edited layouts are recorded in f_editlayouts_dic by ID and
 * removed ones in lst_lout_del, each change raising Changed. Nothing is written until Refresh,
 * which stores the group, saves every recorded layout and deletes the removed ones, in both the
 * database and the client content.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using PS3Intrf;
using PSClientBase;
using PSSDB;

namespace PSClient2.Editors
{
	/// <summary>
	/// Логика взаимодействия для LayoutGroupsEditor.xaml
	/// </summary>
	public partial class LayoutGroupsEditor : UserControl, IPSRecordEditor, IPSRecordStorage
	{
		private PSDBLayoutGroup f_layout_group = null;
		private List<PSDBLayout> f_layouts = null;
		/// <summary>
		/// The view bound to the grid; its CollectionChanged reports rows the user deletes.
		/// </summary>
		private ListCollectionView f_layouts_bind = null;
		/// <summary>
		/// Layouts to save, keyed by ID so each is saved once however often it changes.
		/// </summary>
		private Dictionary<Guid, PSDBLayout> f_editlayouts_dic = new Dictionary<Guid, PSDBLayout>();
		/// <summary>
		/// Layouts removed from the grid, deleted on Refresh.
		/// </summary>
		private List<PSDBLayout> lst_lout_del = new List<PSDBLayout>();

		public LayoutGroupsEditor()
		{
			InitializeComponent();
		}

		public object Record
		{
			get { return f_layout_group; }
			set
			{
					// Only a layout group or null is accepted; any other type throws.
					if (value == null || value is PSDBLayoutGroup)
					{
						f_layout_group = (PSDBLayoutGroup)value;

						if (f_layout_group == null)
						{
							DataContext = null;
							layouts.ItemsSource = null;
							return;
						}

						// A group without a POS object gets the active one, and every group is set
						// to all users before binding.
						if (f_layout_group.POSObject.TypedRecord == null)
							f_layout_group.POSObject.TypedKey = PSClientStatic.Database.ActivePOSObject.Code;

						f_layout_group.AllUsers = true;

						DataContext = f_layout_group;

						// Layouts are copied in Sorter order, so the grid edits this list rather
						// than the group's query.
						f_layouts = new List<PSDBLayout>(f_layout_group.Layouts.Select().OrderBy(i => i.Sorter));
						f_layouts_bind = new ListCollectionView(f_layouts);
					    ((INotifyCollectionChanged)f_layouts_bind).CollectionChanged += LayoutGroupsEditor_CollectionChanged;
					    layouts.ItemsSource = f_layouts_bind;

                        // Every loaded layout is recorded as edited, so Refresh saves all of them
                        // even if unchanged.
                        foreach (var lout in f_layouts)
						    f_editlayouts_dic.Add(lout.ID, lout);
					}
					else
						throw new InvalidCastException("Ожидалось PSDBLayoutGroup");
			}
		}

	    private void LayoutGroupsEditor_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	    {
            // Only removals are handled here; additions arrive through layouts_AddingNewItem.
            if (e.Action != NotifyCollectionChangedAction.Remove)
                return;

            if (e.OldItems != null)
            {
                foreach (PSDBLayout lout in e.OldItems.OfType<PSDBLayout>())
                {
                    lst_lout_del.Add(lout);
                    // Dropping the ID keeps Refresh from saving a layout it is about to delete.
                    f_editlayouts_dic.Remove(lout.ID);
                }
            }

            if (Changed != null)
                Changed(this, e);
	    }

	    public event EventHandler Changed;

		private void ChangedHandler(object sender, EventArgs e)
		{
			if (Changed != null)
				Changed(this, e);
		}

		/// <summary>
		/// Writes the group first, then the edited layouts, then the deletions.
		/// </summary>
		public void Refresh()
		{
			PSClientStatic.ClientContent.InsertOrUpdate(f_layout_group);

			foreach (var lout in f_editlayouts_dic.Values)
			{
				lout.InsertOrUpdate();
				PSClientStatic.ClientContent.InsertOrUpdate(lout);
			}
			foreach (var lout in lst_lout_del)
			{
				PSClientStatic.ClientContent.Remove(lout);
				lout.Delete();
			}
		}



		private void layouts_AddingNewItem(object sender, AddingNewItemEventArgs e)
		{
			var lout = PSClientStatic.Database.Layouts.CreateEntityRecord();
			lout.LayoutGroup.TypedKey = f_layout_group.ID;
			// The name takes one above the highest number in existing "Раскладка N" names, e.g. 2
			// and 5 give "Раскладка 6", none gives "Раскладка 1"; names without a trailing number
			// are ignored.
			Int32 c = 1;
			foreach (var l in f_layouts)
			{
				Int32 n;
				if (l.Name.StartsWith("Раскладка ") && Int32.TryParse(l.Name.Substring("Раскладка ".Length), out n))
				{
					if (n >= c)
						c = n + 1;
				}
			}
			lout.Name = "Раскладка " + c.ToString();
			e.NewItem = lout;
			UpdateDicEdit(lout);
			if (Changed != null)
				Changed(this, e);
		}

		private void layouts_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
		{
				UpdateDicEdit((PSDBLayout)e.Row.Item);
				if (Changed != null)
					Changed(this, e);
		}

		/// <summary>
		/// A layout's size and order (its row details) count as an edit of the layout.
		/// </summary>
		private void layout_param_Changed(object sender, EventArgs e)
		{
			var layout = ((FrameworkElement)sender).DataContext as PSDBLayout;
			if (layout == null)
				return;
			UpdateDicEdit(layout);
			if (Changed != null)
				Changed(this, e);
		}

		private void UpdateDicEdit(PSDBLayout lout)
		{
			if (!f_editlayouts_dic.ContainsKey(lout.ID))
				f_editlayouts_dic.Add(lout.ID, lout);
			else
				f_editlayouts_dic[lout.ID] = lout;
		}

		#region IPSRecordStorage Members

		/// <summary>
		/// Saving is done in Refresh, so nothing happens here.
		/// </summary>
		public void InsertOrUpdate(object obj)
		{
		}

		public void Delete(object obj)
		{
			// Removes the group from the client content and deletes all of its layouts from the
			// database.
			PSClientStatic.ClientContent.Remove(f_layout_group);
			PSClientStatic.Database.Layouts.Delete(i => i.LayoutGroup.TypedKey == f_layout_group.ID);
		}

		#endregion

        public void CheckValues()
        {

        }
	}
}
