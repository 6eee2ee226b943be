/*
 * Maps a good_ref row linking one good to one good list. The list name and good name are resolved
 * through lookups built in InitRecord over the two references. The good's name also serves as this
 * link's display name through ToString and IPSNamedItem.
 */
namespace PSSDB
{
    using System;
    using System.Linq.Expressions;
    using System.Security.Cryptography;
    using System.ComponentModel;

    using TORDENO.DataModel;
    using PS3Intrf;


    [DMRecord("good_ref", "Список товаров")]
    [DMIndex(fields: "list;good", is_unique: true)]
    public sealed class PSDBGoodReference : PSDBGUIDRecord, IPSNamedItem
    {
        /// <summary>
        /// Both lookups are created in InitRecord; the name properties depend on them.
        /// </summary>
        private PSLookup<int, PSDBGoodList, string> f_lookup_good_list_name;
        private PSLookup<string, PSDBGood, string> f_lookup_good_name;
        
        [DMMasterReference("good_list", "list", "Список товаров")]
        [DMColumn(null, null, DMVisualizationLevel.Standart)]
        public EntityMasterReference<int, PSDBGoodList> GoodList { get; private set; }

        [DMLookup("list->name", "good_list_name", "Список товаров")]
        [DMColumn(null, null, DMVisualizationLevel.Standart)]
        public string GoodListName
        {
            get { return f_lookup_good_list_name.Value; }
            private set { f_lookup_good_list_name.Value = value; }
        }

        /// <summary>
        /// Keyed by the good's string code column, with the same 50-character length as
        /// PSDBGood.Code.
        /// </summary>
        [DMMasterReference("good", "good", "Код товара", null, 50)]
        [DMColumn(null, null, DMVisualizationLevel.Compact)]
        public EntityMasterReference<string, PSDBGood> Good { get; private set; }

        [DMLookup("good->name", "good_name", "Товар")]
        [DMColumn(null, null, DMVisualizationLevel.VisitCard)]
        public string GoodName
        {
            get { return f_lookup_good_name.Value; }
            private set { f_lookup_good_name.Value = value; }
        }

        public PSDBGoodReference(EntityRecord<PSDBGoodReference> wrapper) : base(wrapper)
        {
        }

        public override void InitRecord()
        {
            base.InitRecord();

            // Each lookup reads Name from the record its reference points to.
            f_lookup_good_list_name = new PSLookup<int, PSDBGoodList, string>(this.GoodList, i => i.Name);
            f_lookup_good_name = new PSLookup<string, PSDBGood, string>(this.Good, i => i.Name);
        }

        public override string ToString()
        {
            return this.GoodName;
        }

        #region IPSNamedItem Members

        /// <summary>
        /// Name and FriendlyName both map to the good's name, so the link shows the same text as
        /// the good.
        /// </summary>
        string IPSNamedItem.Name
        {
            get { return GoodName; }
            set { GoodName = value; }
        }

        string IPSNamedItem.FriendlyName
        {
            get { return GoodName; }
            set { GoodName = value; }
        }

        string IPSNamedItem.Description
        {
            // Links have no description: reading gives null and writing throws.
            get { return null; }
            set { throw new NotSupportedException(); }
        }
        #endregion
    }
}
