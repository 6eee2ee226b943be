/*
 * Abstract base for tables of typed entity records, which exposes the inherited definition as an
 * EntityTableDef and leaves the record type, selector property and typed query building to
 * subclasses.
 */
namespace TORDENO.DataModel {
	using System;
	using System.Reflection;

	public abstract class BaseEntityTable : Table {
		/// <summary>
		/// Hides the base property with a typed view; both constructors pass an EntityTableDef to
		/// the base.
		/// </summary>
		public EntityTableDef Defination { get { return (EntityTableDef)base.Defination; } }
		public abstract Type RecordType { get; }
		public abstract PropertyInfo SelectorProperty { get; }

		public abstract BaseEntityCompiledQuery TypedSelect(params object[] parts);
		public abstract BaseEntityCompiledQuery TypedSelectWithAutoSort();

		protected BaseEntityTable(EntityTableDef defination) : base(defination) {
		}
		/// <summary>
		/// Passes the reference field and the referenced record through to the base Table
		/// constructor.
		/// </summary>
		protected BaseEntityTable(EntityTableDef defination, FieldDef reference_field_def, Record referenced_record) : base(defination, reference_field_def, referenced_record) {
		}
	}
}
