/*
 * Two violation filters share one shape. The control's value selects an approval or resolve type,
 * and that type's listed states become DB_State equality filters joined by Or. A null value falls
 * back to the type's Default.
 */
using System;
using System.Linq;
using TORDENO.DataModel.Visualization;
using TORDENO.DataModel;
using PSClientBase;
using System.Windows.Controls;
using PSSDB;

namespace PSClient2
{
    public sealed class ViolationStateFilter : AutoFilter
    {
        public ViolationStateFilter(FieldDef fd) : base(fd, FilterType.Range, false)
        {
            Name = fd.FilterName;
        }

        protected override Control InternalCreateControl()
        {
            var c = new ViolationStateControl(false);
            c.Init(FieldDef.FilterName, null, null);
            return c;
        }

        /// <summary>
        /// v1 is unboxed straight to int, so it must be a boxed Int32. If the selected type lists
        /// states 1 and 2, the result matches violations whose DB_State is 1 or 2.
        /// </summary>
        internal override IDataFilter InternalCreateFilter(object v1, object v2, bool is_negate)
        {
            ApproveTypeItem ap;
            if (v1 != null)
            {
                ap = ApproveTypes.FromInt32((int)v1);
            }
            else
            {
                ap = new ApproveTypes().Default;
            }
            return new DataFilters.Or(ap.States.Select(i => PSClientStatic.Database.Violations.Filter(r => r.DB_State == (int)i)).ToArray());
        }
    }

    public sealed class ViolationResolveFilter : AutoFilter
    {
        public ViolationResolveFilter(FieldDef fd)
            : base(fd, FilterType.Range, false)
        {
            Name = fd.FilterName;
        }

        protected override Control InternalCreateControl()
        {
            var c = new ViolationStateControl(true);
            c.Init(FieldDef.FilterName, null, null);
            return c;
        }

        internal override IDataFilter InternalCreateFilter(object v1, object v2, bool is_negate)
        {
            ResolveTypeItem ap;
            if (v1 != null)
            {
                ap = ResolveTypes.FromInt32((int)v1);
            }
            else
            {
                ap = new ResolveTypes().Default;
            }
            // Resolve values are compared with DB_State, the same column that the approval filter
            // matches.
            return new DataFilters.Or(ap.Resolves.Select(i => PSClientStatic.Database.Violations.Filter(r => r.DB_State == (int)i)).ToArray());
        }
    }
}
