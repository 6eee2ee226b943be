/*
 * Bundles the database, table, record, holder, field definition and field into one value for a
 * restore step.
 */
namespace TORDENO.DataModel
{
	public struct DMRestoreContext
	{
		public Database Database { get; set; }
		public Table Table { get; set; }
		public Record Record { get; set; }
		public object Holder { get; set; }
		public FieldDef FieldDef { get; set; }
		public Field Field { get; set; }
	}
}
