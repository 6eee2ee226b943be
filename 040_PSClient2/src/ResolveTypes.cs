/*
 * Defines a fixed catalogue of named groups of PSSDB.PSDBViolationResolve values and converts a
 * group to and from a single int. ResolveTypeItem.ToInt32 packs up to four resolve values into an
 * int's bytes, and ResolveTypes.FromInt32 decodes such an int back to one of the two entries built
 * by the static constructor. All ResolveTypes instances share that list and expose its first entry
 * as Default.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace PSClient2
{
    [Serializable()]
    public sealed class ResolveTypeItem: IEquatable<ResolveTypeItem>
    {
        public string Name {get; private set;}
        public PSSDB.PSDBViolationResolve[] Resolves {get; private set;}
        public ResolveTypeItem(string name, params PSSDB.PSDBViolationResolve[] resolves) {
            this.Name = name;
            this.Resolves = resolves;
        }
        public override string ToString()
        {
            return Name;
        }
        /// <summary>
        /// Name and the resolves are compared in order, so a reordered list is not equal.
        /// </summary>
        public bool Equals(ResolveTypeItem other) {
            if(other == null) return false;
            if(this.Name != other.Name) return false;
            if(this.Resolves.Length != other.Resolves.Length) return false;
            for(int i = 0; i < this.Resolves.Length; ++i) {
                if(this.Resolves[i] != other.Resolves[i]) return false;
            }
            return true;
        }
        public override bool Equals(object obj) {
            //if obj is provably of type ResolveTypeItem, then
            //casting could not fail
            if(!(obj is ResolveTypeItem)) return false;
            return this.Equals((ResolveTypeItem)obj);
        }
        /// <summary>
        /// The XOR combination is order-independent, which keeps it consistent with Equals.
        /// </summary>
        public override int GetHashCode() {
            int hash = Name.GetHashCode();
            foreach(PSSDB.PSDBViolationResolve resolve in this.Resolves)
            {
                hash = hash ^ resolve.GetHashCode();
            }
            return hash;
        }
        /// <summary>
        /// Value plus one per byte, zero for an empty slot. For example, a single resolve of value
        /// 0 yields bytes {1,0,0,0}, which is 1 on little-endian hardware.
        /// </summary>
        public int ToInt32() {
            if (this.Resolves.Length > 4)
                throw new InvalidOperationException("ResolveTypeItem: Resolves.Length must be <= 4.");
            byte[] t = new byte[4];
            for (int i = 0; i < this.Resolves.Length; ++i)
                t[i] = (byte)((int)this.Resolves[i] + 1);
            return BitConverter.ToInt32(t, 0);
        }
    }
    public sealed class ResolveTypes: IEnumerable<ResolveTypeItem>
    {
        static private ResolveTypeItem[] f_items;
        static private ResolveTypeItem f_default_item;
        static ResolveTypes()
        {
            List<ResolveTypeItem> list = new List<ResolveTypeItem>();
            list.Add(new ResolveTypeItem("Не разрешено",
                    PSSDB.PSDBViolationResolve.NonResolved));
            list.Add(new ResolveTypeItem("Разрешено",
                    PSSDB.PSDBViolationResolve.Resolved));
            // Default is the NonResolved entry.
            f_default_item = list[0];
            f_items = list.ToArray();
        }
        /// <summary>
        /// Nonzero bytes become resolve values (byte minus one), and zero bytes are dropped. The
        /// sequence must equal an item's Resolves in length and order, and the first such item is
        /// returned. The list capacity of 2 is only an initial size; up to four values can still be
        /// added.
        /// </summary>
        public static ResolveTypeItem FromInt32(int src)
        {
            List<PSSDB.PSDBViolationResolve> lst = new List<PSSDB.PSDBViolationResolve>(2);
            foreach(byte v in BitConverter.GetBytes(src))
            {
                if(v > 0)
                    lst.Add((PSSDB.PSDBViolationResolve)(v - 1));
            }
            var array = lst.ToArray();
            foreach(var item in f_items)
            {
                if(array.Length == item.Resolves.Length)
                {
                    bool equal = true;
                    for(int i = 0; i < array.Length; ++i)
                    {
                        if(array[i] != item.Resolves[i])
                        {
                            equal = false;
                            break;
                        }
                    }
                    if(equal)
                        return item;
                }
            }
            // Thrown for 0 and for any packed combination other than the two single-value entries.
            throw new KeyNotFoundException("ResolveTypes.FromInt32: Can not find states combination.");
        }
        public ResolveTypeItem Default {
            get {
                return f_default_item;
            }
        }
        /// <summary>
        /// All instances enumerate the same static array.
        /// </summary>
        public IEnumerator<ResolveTypeItem> GetEnumerator()
        {
            return ((IEnumerable<ResolveTypeItem>)f_items).GetEnumerator();
        }
        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return f_items.GetEnumerator();
        }
    }
}
