/*
 * Defines a stored filter record that belongs to a filter group and is kept in the "filter" table
 * with a non-unique index on its sort number. Each filter has a text identifier, a sort position,
 * an inversion flag and sub-group fields. It also holds two operand values, which are stored as
 * raw byte arrays. The V1 and V2 properties turn those bytes into objects and back through
 * TypedBitConverter, so callers work with plain objects and never touch the bytes directly.
 */
using System;
using LORSAVIO;
using TORDENO.DataModel;

namespace PSSDB
{
    ///  Фильтр
    [DMRecord("filter", "Фильтры", null)]

    // Index
    [DMIndex("sorter", false, null)]

    public class PSDBFilter : PSDBGUIDRecord
    {
        /// <summary>
        /// Links each filter to its owning PSDBFilterGroup through the "group" field; the private
        /// setter stops outside code from replacing the reference object itself.
        /// </summary>
        [DMMasterReference("filter_group", "group")]
        public EntityMasterReference<Guid, PSDBFilterGroup> Group { get; private set; }

        /// <summary>
        /// Идентификатор фильтра
        /// </summary>
        [DMDataField("filter_id", null, null, 512)]
        public string FilterID { get; set; }

        /// <summary>
        /// Порядковый номер фильтра
        /// </summary>
        [DMDataField("sorter", null, null, 0)]
        public int Sorter { get; set; }
        /// <summary>
        /// Данные
        /// </summary>
        [DMDataField("data1", null, null, 1024)]
        public byte[] Data1 { get; private set; }
        /// <summary>
        /// Data1 and Data2 have private setters, so from outside the class they can only be changed
        /// by assigning V1 or V2.
        /// </summary>
        [DMDataField("data2", null, null, 1024)]
        public byte[] Data2 { get; private set; }
        /// <summary>
        /// Инверсия
        /// </summary>
        [DMDataField("is_negate", null, null, 0)]
        public bool IsNegate { get; set; }

        [DMDataField("sub_group", null, null, 10, true)]
        public string SubGroupID { get; set; }

        [DMDataField("sub_group_type", null, null, 0)]
        public int SubGroupType { get; set; }

        public object V1
        {
            // If TypedBitConverter.ToObject throws for any reason, the getter returns null, so a
            // bad stored value reads as "no value" instead of raising an exception.
            get
            {
                try
                {
                    return TypedBitConverter.ToObject(Data1);
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                // Whatever object is assigned is encoded by TypedBitConverter; the type you get
                // back on reading is decided by that converter, not by this class.
                Data1 = TypedBitConverter.GetBytes(value);
            }
        }
        public object V2
        {
            get
            {
                try
                {
                    return TypedBitConverter.ToObject(Data2);
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                Data2 = TypedBitConverter.GetBytes(value);
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public PSDBFilter(EntityRecord<PSDBFilter> wrapper)
            : base(wrapper)
        {
        }
    }
}
