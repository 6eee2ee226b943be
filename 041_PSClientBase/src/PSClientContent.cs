/*
 * Keeps an in-memory copy of several database tables (operators, layouts, layout groups and their
 * data, cashes, cameras, titlers, violation types), each in its own concurrent dictionary. Reload
 * fills every dictionary from PSClientStatic.Database. InsertOrUpdate and Remove then apply
 * single-record changes by choosing the dictionary from the record's runtime type. Readers get
 * either one record by key or a fresh array snapshot of a whole table. Operators, titlers and
 * violation types are keyed by their int Code; all other tables are keyed by their Guid ID.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using PSSDB;
using SOLLERO;

namespace PSClientBase
{
    public class PSClientContent
    {
        /// <summary>
        /// Every dictionary is replaced whole by Reload, so code must not keep a reference to one
        /// across a reload.
        /// </summary>
        private ConcurrentDictionary<int, PSDBOper> f_dic_opers = new ConcurrentDictionary<int, PSDBOper>();
        private ConcurrentDictionary<Guid, PSDBLayout> f_dic_layouts = new ConcurrentDictionary<Guid, PSDBLayout>();
        private ConcurrentDictionary<Guid, PSDBLayoutData> f_dic_layout_data = new ConcurrentDictionary<Guid, PSDBLayoutData>();
        private ConcurrentDictionary<Guid, PSDBLayoutGroup> f_dic_layout_groups = new ConcurrentDictionary<Guid, PSDBLayoutGroup>();
        private ConcurrentDictionary<Guid, PSDBLayoutGroupData> f_dic_layout_group_data = new ConcurrentDictionary<Guid, PSDBLayoutGroupData>();
        private ConcurrentDictionary<Guid, PSDBCash> f_dic_cashes = new ConcurrentDictionary<Guid, PSDBCash>();
        private ConcurrentDictionary<Guid, PSDBCamera> f_dic_cameras = new ConcurrentDictionary<Guid, PSDBCamera>();
        private ConcurrentDictionary<int, PSDBTitler> f_dic_titlers = new ConcurrentDictionary<int, PSDBTitler>();
        private ConcurrentDictionary<int, PSDBViolationType> f_dic_viol_types = new ConcurrentDictionary<int, PSDBViolationType>();

        /// <summary>
        /// Construction queries the database at once, so PSClientStatic.Database must be usable
        /// before this object is created.
        /// </summary>
        public PSClientContent()
        {
            this.Reload();
        }

        /// <summary>
        /// Each table is read in full and swapped in as a new dictionary, one table at a time. A
        /// reader between two swaps can see fresh cameras with old layouts. ToDictionary throws on
        /// a duplicate key, which stops Reload part way and leaves the earlier tables already
        /// replaced. The "where true" clauses keep every row.
        /// </summary>
        public void Reload()
        {
            this.f_dic_layout_groups = new ConcurrentDictionary<Guid, PSDBLayoutGroup>((
                from item in PSClientStatic.Database.LayoutGroups.SelectWithAutoSort()
                where true
                select item)
                .ToDictionary(item => item.ID, item => item));
            this.f_dic_cameras = new ConcurrentDictionary<Guid, PSDBCamera>((
                from item in PSClientStatic.Database.Cameras.SelectWithAutoSort()
                where true
                select item)
                .ToDictionary(item => item.ID, item => item));
            this.f_dic_layout_group_data = new ConcurrentDictionary<Guid, PSDBLayoutGroupData>((
                from item in PSClientStatic.Database.LayoutGroupData.SelectWithAutoSort()
                where true
                select item)
                .ToDictionary(item => item.ID, item => item));
            this.f_dic_layouts = new ConcurrentDictionary<Guid, PSDBLayout>((
                from item in PSClientStatic.Database.Layouts.SelectWithAutoSort()
                where true
                select item)
                .ToDictionary(item => item.ID, item => item));
            this.f_dic_layout_data = new ConcurrentDictionary<Guid, PSDBLayoutData>((
                from item in PSClientStatic.Database.LayoutData.SelectWithAutoSort()
                where true
                select item)
                .ToDictionary(item => item.ID, item => item));
            // Keyed by Code, not ID, matching GetOper and the PSDBOper branches of InsertOrUpdate
            // and Remove.
            this.f_dic_opers = new ConcurrentDictionary<int, PSDBOper>((
                from item in PSClientStatic.Database.Opers.SelectWithAutoSort()
                where true
                select item)
                .ToDictionary(item => item.Code, item => item));
            this.f_dic_cashes = new ConcurrentDictionary<Guid, PSDBCash>((
                from item in PSClientStatic.Database.Cashes.SelectWithAutoSort()
                where true
                select item)
                .ToDictionary(item => item.ID, item => item));
            this.f_dic_titlers = new ConcurrentDictionary<int, PSDBTitler>((
                from item in PSClientStatic.Database.Titlers.SelectWithAutoSort()
                where true
                select item)
                .ToDictionary(item => item.Code, item => item));
            this.f_dic_viol_types = new ConcurrentDictionary<int, PSDBViolationType>((
                from item in PSClientStatic.Database.ViolationTypes.SelectWithAutoSort()
                where true
                select item)
                .ToDictionary(item => item.Code, item => item));
        }

        /// <summary>
        /// The first type check that matches picks the dictionary. An existing entry with the same
        /// key is replaced by obj itself, not merged. A null record, or one of a type not listed,
        /// is ignored silently. Example: a PSDBCamera whose ID is already cached overwrites the
        /// cached camera.
        /// </summary>
        public void InsertOrUpdate(PSDBRecord obj)
        {
            if (obj == null) return;
            if (obj is PSDBLayout)
            {
                var id = (obj as PSDBLayout).ID;
                this.f_dic_layouts.AddOrUpdate(id, (obj as PSDBLayout), (key, oldValue) => (obj as PSDBLayout));
            }
            else if (obj is PSDBLayoutData)
            {
                var id = (obj as PSDBLayoutData).ID;
                this.f_dic_layout_data.AddOrUpdate(id, (obj as PSDBLayoutData), (key, oldValue) => (obj as PSDBLayoutData));
            }
            else if (obj is PSDBLayoutGroup)
            {
                var id = (obj as PSDBLayoutGroup).ID;
                this.f_dic_layout_groups.AddOrUpdate(id, (obj as PSDBLayoutGroup), (key, oldValue) => (obj as PSDBLayoutGroup));
            }
            else if (obj is PSDBLayoutGroupData)
            {
                var id = (obj as PSDBLayoutGroupData).ID;
                this.f_dic_layout_group_data.AddOrUpdate(id, (obj as PSDBLayoutGroupData), (key, oldValue) => (obj as PSDBLayoutGroupData));
            }
            else if (obj is PSDBCash)
            {
                var id = (obj as PSDBCash).ID;
                this.f_dic_cashes.AddOrUpdate(id, (obj as PSDBCash), (key, oldValue) => (obj as PSDBCash));
            }
            else if (obj is PSDBCamera)
            {
                var id = (obj as PSDBCamera).ID;
                this.f_dic_cameras.AddOrUpdate(id, (obj as PSDBCamera), (key, oldValue) => (obj as PSDBCamera));
            }
            else if (obj is PSDBTitler)
            {
                var id = (obj as PSDBTitler).Code;
                this.f_dic_titlers.AddOrUpdate(id, (obj as PSDBTitler), (key, oldValue) => (obj as PSDBTitler));
            }
            else if (obj is PSDBViolationType)
            {
                var id = (obj as PSDBViolationType).Code;
                this.f_dic_viol_types.AddOrUpdate(id, (obj as PSDBViolationType), (key, oldValue) => (obj as PSDBViolationType));
            }
            else if (obj is PSDBOper)
            {
                var id = (obj as PSDBOper).Code;
                this.f_dic_opers.AddOrUpdate(id, (obj as PSDBOper), (key, oldValue) => (obj as PSDBOper));
            }
        }

        /// <summary>
        /// Removal goes by the record's key only, so any instance carrying the same ID or Code
        /// removes the cached entry. The removed value is discarded, and a key that is not present
        /// is a no-op.
        /// </summary>
        public void Remove(PSDBRecord obj)
        {
            if (obj == null) return;
            if (obj is PSDBLayoutData)
            {
                var id = (obj as PSDBLayoutData).ID;
                PSDBLayoutData o;
                this.f_dic_layout_data.TryRemove(id, out o);
            }
            else if (obj is PSDBLayoutGroup)
            {
                var id = (obj as PSDBLayoutGroup).ID;
                PSDBLayoutGroup o;
                this.f_dic_layout_groups.TryRemove(id, out o);
            }
            else if (obj is PSDBLayout)
            {
                var id = (obj as PSDBLayout).ID;
                PSDBLayout o;
                this.f_dic_layouts.TryRemove(id, out o);
            }
            else if (obj is PSDBCamera)
            {
                var id = (obj as PSDBCamera).ID;
                PSDBCamera o;
                this.f_dic_cameras.TryRemove(id, out o);
            }
            else if (obj is PSDBCash)
            {
                var id = (obj as PSDBCash).ID;
                PSDBCash o;
                this.f_dic_cashes.TryRemove(id, out o);
            }
            else if (obj is PSDBTitler)
            {
                var id = (obj as PSDBTitler).Code;
                PSDBTitler o;
                this.f_dic_titlers.TryRemove(id, out o);
            }
            else if (obj is PSDBViolationType)
            {
                var id = (obj as PSDBViolationType).Code;
                PSDBViolationType o;
                this.f_dic_viol_types.TryRemove(id, out o);
            }
            else if (obj is PSDBOper)
            {
                var id = (obj as PSDBOper).Code;
                PSDBOper o;
                this.f_dic_opers.TryRemove(id, out o);
            }
        }

        /// <summary>
        /// Builds a new array on every read, sorted by Name. Enumerating a ConcurrentDictionary
        /// does not throw while other threads write, but the snapshot may or may not include those
        /// writes.
        /// </summary>
        public PSDBOper[] Opers
        {
            get
            {
                return this.f_dic_opers
                    .Select(z => z.Value)
                    .OrderBy(i => i.Name)
                    .ToArray();
            }
        }

        /// <summary>
        /// Returns null when no operator has that code.
        /// </summary>
        public PSDBOper GetOper(int key)
        {
            PSDBOper result;
            this.f_dic_opers.TryGetValue(key, out result);
            return result;
        }

        /// <summary>
        /// Not sorted, unlike Opers, Cashes, Cameras, Titlers and ViolationTypes. The order follows
        /// dictionary enumeration and is not guaranteed to match the database order from Reload.
        /// </summary>
        public PSDBLayout[] Layouts
        {
            get
            {
                return this.f_dic_layouts
                    .Select(z => z.Value)
                    .ToArray();
            }
        }

        /// <summary>
        /// Returns null when the ID is not cached.
        /// </summary>
        public PSDBLayout GetLayout(Guid id)
        {
            PSDBLayout result;
            this.f_dic_layouts.TryGetValue(id, out result);
            return result;
        }

        /// <summary>
        /// Unsorted snapshot, built anew on each read.
        /// </summary>
        public PSDBLayoutData[] LayoutData
        {
            get
            {
                return this.f_dic_layout_data
                    .Select(z => z.Value)
                    .ToArray();
            }
        }

        /// <summary>
        /// Returns null for an unknown ID.
        /// </summary>
        public PSDBLayoutData GetLayoutData(Guid id)
        {
            PSDBLayoutData result;
            this.f_dic_layout_data.TryGetValue(id, out result);
            return result;
        }

        /// <summary>
        /// Unsorted snapshot of layout groups.
        /// </summary>
        public PSDBLayoutGroup[] LayoutGroups
        {
            get
            {
                return this.f_dic_layout_groups
                    .Select(z => z.Value)
                    .ToArray();
            }
        }

        /// <summary>
        /// Returns null when the group ID is not cached.
        /// </summary>
        public PSDBLayoutGroup GetLayoutGroup(Guid id)
        {
            PSDBLayoutGroup result;
            this.f_dic_layout_groups.TryGetValue(id, out result);
            return result;
        }

        /// <summary>
        /// Unsorted snapshot of layout group data.
        /// </summary>
        public PSDBLayoutGroupData[] LayoutGroupsData
        {
            get
            {
                return this.f_dic_layout_group_data
                    .Select(z => z.Value)
                    .ToArray();
            }
        }

        /// <summary>
        /// Returns null for an unknown ID.
        /// </summary>
        public PSDBLayoutGroupData GetLayoutGroupData(Guid id)
        {
            PSDBLayoutGroupData result;
            this.f_dic_layout_group_data.TryGetValue(id, out result);
            return result;
        }

        /// <summary>
        /// Snapshot sorted by Name. OrderBy is stable, so records with equal names keep their
        /// enumeration order.
        /// </summary>
        public PSDBCash[] Cashes
        {
            get
            {
                return this.f_dic_cashes
                    .Select(z => z.Value)
                    .OrderBy(i => i.Name)
                    .ToArray();
            }
        }

        /// <summary>
        /// Returns null when the cash ID is not cached.
        /// </summary>
        public PSDBCash GetCash(Guid id)
        {
            PSDBCash result;
            this.f_dic_cashes.TryGetValue(id, out result);
            return result;
        }

        /// <summary>
        /// Snapshot sorted by Name, rebuilt on each read.
        /// </summary>
        public PSDBCamera[] Cameras
        {
            get
            {
                return this.f_dic_cameras
                    .Select(z => z.Value)
                    .OrderBy(i => i.Name)
                    .ToArray();
            }
        }

        /// <summary>
        /// Returns null for an unknown camera ID.
        /// </summary>
        public PSDBCamera GetCamera(Guid id)
        {
            PSDBCamera result;
            this.f_dic_cameras.TryGetValue(id, out result);
            return result;
        }

        /// <summary>
        /// Snapshot sorted by Name.
        /// </summary>
        public PSDBTitler[] Titlers
        {
            get
            {
                return this.f_dic_titlers
                    .Select(z => z.Value)
                    .OrderBy(i => i.Name)
                    .ToArray();
            }
        }

        /// <summary>
        /// Looks up by Code, the same key used by Reload and InsertOrUpdate. Returns null when the
        /// code is missing.
        /// </summary>
        public PSDBTitler GetTitler(int id)
        {
            PSDBTitler result;
            this.f_dic_titlers.TryGetValue(id, out result);
            return result;
        }

        /// <summary>
        /// Snapshot sorted by Name.
        /// </summary>
        public PSDBViolationType[] ViolationTypes
        {
            get
            {
                return this.f_dic_viol_types
                    .Select(z => z.Value)
                    .OrderBy(i => i.Name)
                    .ToArray();
            }
        }

        /// <summary>
        /// The parameter is the Code, not a Guid. The method returns null when no violation type
        /// has it.
        /// </summary>
        public PSDBViolationType GetViolationType(int id)
        {
            PSDBViolationType result;
            this.f_dic_viol_types.TryGetValue(id, out result);
            return result;
        }
    }
}
