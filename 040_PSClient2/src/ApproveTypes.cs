/*
 * Defines a fixed catalogue of named groups of PSSDB.PSDBViolationState values and converts a
 * group to and from a single int. ApproveTypeItem.ToInt32 packs up to four states into the bytes
 * of an int, and ApproveTypes.FromInt32 unpacks such an int and returns the matching entry from
 * the static list built by the static constructor. Every ApproveTypes instance shares that one
 * list, enumerates it, and exposes its second entry as Default.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace PSClient2
{
    [Serializable()]
    public sealed class ApproveTypeItem: IEquatable<ApproveTypeItem>
    {
        public string Name {get; private set;}
        public PSSDB.PSDBViolationState[] States {get; private set;}
        /// <summary>
        /// The params array is kept as passed, so the order of the states is part of the item's
        /// identity for Equals and ToInt32.
        /// </summary>
        public ApproveTypeItem(string name, params PSSDB.PSDBViolationState[] states) {
            this.Name = name;
            this.States = states;
        }
        public override string ToString()
        {
            return Name;
        }
        /// <summary>
        /// States are compared position by position, so the same states listed in a different order
        /// make the items unequal.
        /// </summary>
        public bool Equals(ApproveTypeItem other) {
            if(other == null) return false;
            if(this.Name != other.Name) return false;
            if(this.States.Length != other.States.Length) return false;
            for(int i = 0; i < this.States.Length; ++i) {
                if(this.States[i] != other.States[i]) return false;
            }
            return true;
        }
        public override bool Equals(object obj) {
            //if obj is provably of type ApproveTypeItem, then
            //casting could not fail
            if(!(obj is ApproveTypeItem)) return false;
            return this.Equals((ApproveTypeItem)obj);
        }
        /// <summary>
        /// XOR of the element hashes ignores order, so items that Equals treats as equal always get
        /// equal hashes; items that differ only in state order collide.
        /// </summary>
        public override int GetHashCode() {
            int hash = Name.GetHashCode();
            foreach(PSSDB.PSDBViolationState state in this.States)
            {
                hash = hash ^ state.GetHashCode();
            }
            return hash;
        }
        /// <summary>
        /// Each state is stored as its numeric value plus one in successive bytes, so zero marks an
        /// unused slot. For example, states with values 2 and 1 give bytes {3,2,0,0}, which is 515
        /// on a little-endian machine.
        /// </summary>
        public int ToInt32() {
            if (this.States.Length > 4)
                throw new InvalidOperationException("ApproveTypeItem: States.Length must be <= 4.");
            byte[] t = new byte[4];
            for (int i = 0; i < this.States.Length; ++i)
                t[i] = (byte)((int)this.States[i] + 1);
            return BitConverter.ToInt32(t, 0);
        }
    }
    public sealed class ApproveTypes: IEnumerable<ApproveTypeItem>
    {
        static private ApproveTypeItem[] f_items;
        static private ApproveTypeItem f_default_item;
        /// <summary>
        /// Builds the shared list exactly once, before any static member or instance is used.
        /// </summary>
        static ApproveTypes()
        {
            List<ApproveTypeItem> list = new List<ApproveTypeItem>();
            list.Add(new ApproveTypeItem("Все",
                    PSSDB.PSDBViolationState.NonExamined,
                    PSSDB.PSDBViolationState.Deflected,
                    PSSDB.PSDBViolationState.Approved));
            list.Add(new ApproveTypeItem("Необработанные",
                    PSSDB.PSDBViolationState.NonExamined));
            list.Add(new ApproveTypeItem("Обработанные",
                    PSSDB.PSDBViolationState.Deflected,
                    PSSDB.PSDBViolationState.Approved));
            list.Add(new ApproveTypeItem("Подтвержденные",
                    PSSDB.PSDBViolationState.Approved));
            list.Add(new ApproveTypeItem("Отклоненные",
                    PSSDB.PSDBViolationState.Deflected));
            // Default is the entry holding only NonExamined.
            f_default_item = list[1];
            f_items = list.ToArray();
        }
        /// <summary>
        /// Reverses ToInt32 by turning each nonzero byte, in BitConverter order, into a state with
        /// value byte minus one; zero bytes are skipped wherever they sit. The resulting sequence
        /// is then compared in order with each item's States, ignoring Name, and the first match is
        /// returned.
        /// </summary>
        public static ApproveTypeItem FromInt32(int src)
        {
            List<PSSDB.PSDBViolationState> lst = new List<PSSDB.PSDBViolationState>(4);
            foreach(byte v in BitConverter.GetBytes(src))
            {
                if(v > 0)
                    lst.Add((PSSDB.PSDBViolationState)(v - 1));
            }
            var array = lst.ToArray();
            foreach(var item in f_items)
            {
                if(array.Length == item.States.Length)
                {
                    bool equal = true;
                    for(int i = 0; i < array.Length; ++i)
                    {
                        if(array[i] != item.States[i])
                        {
                            equal = false;
                            break;
                        }
                    }
                    if(equal)
                        return item;
                }
            }
            // Also reached for 0, because every listed item has at least one state.
            throw new KeyNotFoundException("ApproveTypes.FromInt32: Can not find states combination.");
        }
        public ApproveTypeItem Default {
            get {
                return f_default_item;
            }
        }
        /// <summary>
        /// Each instance enumerates the same static array.
        /// </summary>
        public IEnumerator<ApproveTypeItem> GetEnumerator()
        {
            return ((IEnumerable<ApproveTypeItem>)f_items).GetEnumerator();
        }
        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return f_items.GetEnumerator();
        }
    }
}
