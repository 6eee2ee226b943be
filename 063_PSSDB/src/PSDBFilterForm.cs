/*
 * Maps one row of the filter_form table to a saved filter form that owns exactly one filter group.
 * Saving and deleting cascade to that group. Insert requires the group to be set, writes the group
 * (and through it the group's filters) first, and then writes the form. Delete removes the form
 * first and then its group. General updates are blocked, so a stored form can only be renamed
 * through Rename.
 */
namespace PSSDB
{
    using System;
    using System.Linq.Expressions;
    using System.Security.Cryptography;
    using System.Text.RegularExpressions;

    using TORDENO.DataModel;
    using PS3Intrf;

    /// <summary>
    /// Because filter_group is uniquely indexed, a group can back at most one form. The unique
    /// (mode, name) pair lets the same name repeat only across different modes.
    /// </summary>
    [DMRecord("filter_form", "Формы фильтров")]
    [DMIndex(fields: "mode;name", is_unique: true, name: "IX_by_name")]
    [DMIndex(fields: "filter_group", is_unique: true, name: "IX_by_filter_group")]
    public class PSDBFilterForm : PSDBGUIDRecord
    {
        [DMDataField("name", "Имя", null, 255, false, false, false, false, true, false, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, null, null, null, null, SqlTypeCode.Auto, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.VisitCard)]
        public string Name { get; set; }

        /// <summary>
        /// The group that holds this form's filters; Insert refuses to run without it, and Delete
        /// removes it together with the form.
        /// </summary>
        [DMMasterReference("filter_group", "filter_group", "Главная группа")]
        [DMColumn(null, null, DMVisualizationLevel.Administration)]
        public EntityMasterReference<Guid, PSDBFilterGroup> Group { get; private set; }

        /// <summary>
        /// Part of the unique (mode, name) key, so two forms with equal names must differ in Mode.
        /// </summary>
        [DMDataField("mode", "Режим", null, 0, false, false, false, false, false, false, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, null, null, null, null, SqlTypeCode.Auto, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Administration)]
        public int Mode { get; set; }

        [DMDataField("table", "Таблица", null, 50, true, false, false, false, false, false, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, null, null, null, null, SqlTypeCode.Auto, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Administration)]
        public string MainTable { get; set; }

        [DMDataField("vfields", "Вертикальные поля", null, 2048, true, false, false, false, false, false, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, null, null, null, null, SqlTypeCode.Auto, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Administration)]
        public string VFields { get; set; }

        [DMDataField("hfields", "Горизонтальные поля", null, 2048, true, false, false, false, false, false, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, null, null, null, null, SqlTypeCode.Auto, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Administration)]
        public string HFields { get; set; }

        [DMDataField("Columns", "Столбцы", null, 2048, true, false, false, false, false, false, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, NBOOL.Null, null, null, null, null, SqlTypeCode.Auto, NBOOL.Null, NBOOL.Null)]
        [DMColumn(null, null, DMVisualizationLevel.Administration)]
        public string Columns { get; set; }

        /// <summary>
        /// Every new form gets the same default name, so a second unsaved form in the same mode
        /// must be renamed before Insert, or the unique (mode, name) index rejects it.
        /// </summary>
        public PSDBFilterForm(EntityRecord<PSDBFilterForm> wrapper) : base(wrapper)
        {
            this.Name = "Новая форма фильтров";
        }

        public override bool Delete()
        {
            // The group record is taken from the reference before the form row is deleted, so the
            // group can still be deleted afterwards.
            var entity = Group.TypedRecord;

            var retval = base.Delete();
            // The group is removed after the form, and the group's own Delete also deletes its
            // filters first.
            entity.Delete();
            
            // The result reports only the form's deletion; whatever the group's Delete returns is
            // discarded.
            return retval;
        }

        public override bool Update()
        {
            // Blocks generic saving of changed fields; Rename reaches the base Update directly and
            // is the only update path.
            throw new InvalidOperationException("Форма фильтров не может быть изменена.");
        }

        public override void InsertOrUpdate()
        {
            throw new InvalidOperationException("Форма фильтров не может быть изменена.");
        }

        public override object Insert()
        {
            // Precondition: the form row cannot be written without a group key to point at.
            if(Group.HasReference == false)
                throw new InvalidOperationException("Перед сохранением в БД форме фильтров должна быть задана основная группа.");

            // The group goes in before the form so the referenced group row already exists when
            // the form row is written; the group's Insert then writes its filters.
            this.Group.TypedRecord.Insert();
            
            return base.Insert();
        }
        
        /// <summary>
        /// Sets the name and saves it through base.Update, skipping this class's throwing override.
        /// The result is whatever the base update returns.
        /// </summary>
        public bool Rename(string name)
        {
            this.Name = name;
            return base.Update();
        }
        
        public override string ToString()
        {
            return this.Name;
        }
    }
}
