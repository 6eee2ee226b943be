using System;
using System.Collections.Generic;
using static TORDENO.DataModel.DataFilters;

namespace TORDENO.DataModel
{
    /// <summary>
    /// Контекст компоновщика.
    /// </summary>
    public class StandartDataQueryContext: IDataQueryContext
    {
        /// <summary>
        /// Counter for parameter names; it only grows, so each AddParameter call in one context
        /// yields a distinct name such as P_0, P_1, P_2.
        /// </summary>
        private int f_param_id = 0;
        private Query f_query;
        private IDataProvider f_provider;

        /// <summary>
        /// Поставщик данных для контекста.
        /// </summary>
        public IDataProvider Provider
        {
            get { return f_provider; }
        }

        public Query Query { 
            get {
                // The context may be built without a query; name lookups by alias go through
                // Query.Source, so they fail here with this message instead of deeper in the call.
                if (f_query == null) throw new System.NullReferenceException("Запрос не был задан для контекста.");
                return f_query; 
            } 
        }
        
        /// <summary>
        /// Names are compared ignoring case, so "P_1" and "p_1" count as the same key; a subclass
        /// whose GenerateParamName differs only by case would make Add throw on a duplicate.
        /// </summary>
        private Dictionary<string, object> f_params = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);

        public StandartDataQueryContext(IDataProvider provider, Query query)
        {
            // Only the provider is required; a null query is accepted and checked later, in the
            // Query getter.
            if (provider == null) throw new ArgumentNullException("provider");

            f_provider = provider;
            f_query = query;
        }

        /// <summary>
        /// Добавить параметр в список.
        /// </summary>
        /// <param name="value">Значение параметра.</param>
        public string AddParameter(object value)
        {
            // The counter is incremented even if Add throws, so a failed call leaves a gap in the
            // numbering rather than reusing the number.
            string name = GenerateParamName(f_param_id++);
            // A null value is stored as DBNull.Value, so Parameters never yields a plain null
            // value.
            f_params.Add(name,value != null ? value : DBNull.Value);
            return name;
        }

        /// <summary>
        /// Сгенерировать имя для параметра.
        /// </summary>
        /// <param name="id">Порядковый номер параметра.</param>
        /// <returns>Имя для параметра.</returns>
        protected virtual string GenerateParamName(int id)
        {
            // Default naming gives P_0 for id 0 and P_7 for id 7; subclasses may override this to
            // fit a provider's parameter syntax.
            return String.Format("P_{0}", id);
        }

        #region IDataQueryContext: Интерфейс
        /// <summary>
        /// Доступные параметры.
        /// </summary>
        public System.Collections.Generic.IEnumerable<KeyValuePair<string, object>> Parameters
        {
            get { return f_params; }
        }

        /// <summary>
        /// Получить псевдоним для идентификатора.
        /// </summary>
        /// <param name="id">Идентификатор в запросе.</param>
        /// <returns>Псевдоним.</returns>
        public virtual string GetAlias(int id)
        {
            // The alias comes only from the node ID, for example "_a3" for ID 3, so distinct nodes
            // need distinct IDs to get distinct aliases.
            return String.Format("_a{0}", id);
        }

        /// <summary>
        /// Получить имя таблицы
        /// </summary>
        /// <param name="jtn">элемент дерева с таблицей.</param>
        /// <param name="use_alias">true - использовать псевдоним (иначе полное имя).</param>
        /// <returns>Имя таблицы.</returns>
        public string GetTableName(JoinedTableTreeNode jtn, bool use_alias)
        {
            if (jtn == null) throw new ArgumentNullException("jtn");

            if (use_alias) return this.GetAlias(jtn.ID);

            return TransformName(jtn.TableDef.Name);
        }

        /// <summary>
        /// Получить имя поля.
        /// </summary>
        /// <param name="field_ident">Поле таблицы в дереве таблиц данного запроса.</param>
        /// <param name="use_alias">true - использовать псевдоним (иначе полное имя).</param>
        /// <returns>Имя поля.</returns>
        public string GetFieldName(JTTFieldIdent field_ident, bool use_alias)
        {
            // For a group field the column name comes from its base definition, and the table part
            // is either the node alias or the transformed table name.
            return String.Format("{0}.{1}", GetTableName(field_ident.Node, use_alias), TransformName(this.GetActualFieldName(field_ident.FieldDef)));
        }

        /// <summary>
        /// Получить имя поля.
        /// </summary>
        /// <param name="fdi">Описатель поля в дереве таблиц данного запроса.</param>
        /// <param name="use_alias">true - использовать псевдоним (иначе полное имя).</param>
        /// <returns>Имя поля.</returns>
        public string GetFieldName(FieldDefIdent fdi, bool use_alias)
        {
            // The alias form needs the node that the query's source tree picks for this
            // identifier; the full-name form uses the field's own table name and needs no query.
            if (use_alias) return this.GetFieldName(this.Query.Source.ChooseIdent(fdi), use_alias);

            return String.Format("{0}.{1}", TransformName(fdi.FieldDef.TableDef.Name), TransformName(this.GetActualFieldName(fdi.FieldDef)));
        }

        /// <summary>
        /// Получить имя поля.
        /// </summary>
        /// <param name="field_def">Описатель поля.</param>
        /// <param name="use_alias">true - использовать псевдоним (иначе полное имя).</param>
        /// <returns>Имя поля.</returns>
        public string GetFieldName(FieldDef field_def, bool use_alias)
        {
            if (use_alias) return this.GetFieldName(this.Query.Source.ChooseIdent(field_def), use_alias);

            return String.Format("{0}.{1}", TransformName(field_def.TableDef.Name), TransformName(this.GetActualFieldName(field_def)));
        }

        /// <summary>
        /// Провести преобразование имени объекта.
        /// </summary>
        /// <param name="name">Исходное имя.</param>
        /// <returns>Преобразованное имя.</returns>
        public virtual string TransformName(string name)
        {
            return name;
        }
        #endregion

        /// <summary>
        /// Получить фактическое имя поля.
        /// </summary>
        /// <param name="field_def">Поле таблицы.</param>
        private string GetActualFieldName(FieldDef field_def)
        {
            GroupFieldDef gfd = field_def as GroupFieldDef;
            // A group field refers to a column of its base definition, so the base name is what
            // appears in the query text.
            if (gfd != null) return gfd.BaseDefination.Name;

            return field_def.Name;
        }

    }

}
