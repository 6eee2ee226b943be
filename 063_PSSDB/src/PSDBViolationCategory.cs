/*
 * Maps the violation-category table, which has a unique index on name and a nested table of
 * violation types linked through their category column. New categories get a placeholder name.
 * Through IPSNamedItem the name is readable and writable, while the description always reads as
 * null and cannot be set.
 */
using System;
using System.Linq;
using TORDENO.DataModel;
using PS3Intrf;

namespace PSSDB
{
    #region Категория нарушений

    /// <summary>
    /// Отображение таблицы категории нарушений
    /// </summary>
    [DMRecord("violation_category", "Категории нарушений")]
    [DMIndex("name", is_unique: true)]
    public class PSDBViolationCategory : PSDBIntRecord, IPSNamedItem
    {
        #region Поля

        /// <summary>
        /// Имя категории
        /// </summary>
        [DMDataField("name", "Наименование", length: 255)]
        [DMColumn(visualization_level: DMVisualizationLevel.VisitCard)]
        public String Name { get; set; }

        /// <summary>
        /// Типы событий категории
        /// </summary>
        [DMNestedTable("violation_type", "category")]
        public EntityTable<PSDBViolationType> ViolationTypes { get; private set; }

        #endregion

        #region Конструктор

        public PSDBViolationCategory(EntityRecord<PSDBViolationCategory> wrapper)
            : base(wrapper)
        {
            // A placeholder name; because the name index is unique, it should be changed before a
            // second new category uses the same default.
            Name = "Новая категория нарушения";
        }

        #endregion

        #region Отладка

        public override string ToString()
        {
            // Shows only the name; the result is null if Name has been set to null.
            return Name;
        }

        #endregion

        #region IPSNamedItem Members

        string IPSNamedItem.FriendlyName
        {
            get
            {
                return Name;
            }
            set
            {
                Name = value;
            }
        }

        string IPSNamedItem.Description
        {
            get
            {
                // Categories keep no description, so generic IPSNamedItem code always reads null
                // here.
                return null;
            }
            set
            {
                // Writing a description through IPSNamedItem always throws NotSupportedException,
                // so shared editing code must not set it for categories.
                throw new NotSupportedException();
            }
        }

        #endregion
    }
    #endregion
}
