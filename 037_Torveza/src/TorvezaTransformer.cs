using System;
using PS3Intrf;
using TORDENO.DataModel;
using PSSDB;
using PSBase;

namespace Torveza
{
	/// <summary>
	/// Класс для преоборазования пакетов в формат Torveza
	/// </summary>
    public sealed class TorvezaTransformer : PSServer3.PSDicPacketTransformer
    {
        SELRABEXDatabase f_db;
	
		/// <summary>
		/// Инициализирует новый экземпляр класса TorvezaTransformer
		/// </summary>
		public TorvezaTransformer()
            :
            base("TorvezaTransformer")
        {
        }

		/// <summary>
		/// Выполняет загрузку класса из внешних источников
		/// </summary>
        public override void Load()
        {
            // The database must be assigned before AddFieldMappings, which reads
            // f_db.Transactions; calling the mapping steps in a different order would dereference
            // a null field.
            f_db = PSStatic.GetDatabase(false);
            AddEventMappings();
            AddFieldMappings();
        }

		/// <summary>
		/// Указывает соответсвие определенных операций
		/// </summary>
        void AddEventMappings()
        {
            // Each call maps a register event code (first argument) to an event code of the target
            // system (second). Several register codes may share one target, for example 65 through
            // 69 all map to 5, and 26 and 27 both map to 12.
            AddEventMapping(3, 1);
            AddEventMapping(4, 3);
            AddEventMapping(5, 4);
            AddEventMapping(6, 5);
            AddEventMapping(9, 27);
            AddEventMapping(12, 6);
            AddEventMapping(15, 8);
            AddEventMapping(18, 7);
            AddEventMapping(25, 10);
            AddEventMapping(26, 12);
            AddEventMapping(27, 12);
            AddEventMapping(31, 21);
            AddEventMapping(32, 10014);
            AddEventMapping(35, 21);
            AddEventMapping(36, 10014);
            AddEventMapping(37, 13);
            AddEventMapping(38, 13);
            AddEventMapping(39, 14);
            AddEventMapping(40, 16);
            AddEventMapping(41, 17);
            AddEventMapping(46, 3);
            AddEventMapping(47, 4);
            AddEventMapping(49, 16);
            AddEventMapping(50, 1050);
            AddEventMapping(51, 1051);
            AddEventMapping(52, 15);
            AddEventMapping(55, 6055);
            AddEventMapping(56, 6056);
            AddEventMapping(57, 57);
            AddEventMapping(58, 10007);
            AddEventMapping(62, 6036);
            AddEventMapping(65, 5);
            AddEventMapping(66, 5);
            AddEventMapping(67, 5);
            AddEventMapping(68, 5);
            AddEventMapping(69, 5);
            AddEventMapping(71, 10007);
            AddEventMapping(75, 75);
            AddEventMapping(77, 18);
            AddEventMapping(84, 84);
            AddEventMapping(85, 10009);
            AddEventMapping(86, 13);
            AddEventMapping(87, 10014);
            AddEventMapping(121, 10019);
            AddEventMapping(203, 10009);
            AddEventMapping(205, 18);
            AddEventMapping(206, 17);
            AddEventMapping(209, 20);
            AddEventMapping(210, 20);
        }

		/// <summary>
		/// Создает поля, указывающие сопоставление значений полям структуры Torveza
		/// </summary>
        void AddFieldMappings()
        {
            EntityTable<PSDBTransaction> txs = f_db.Transactions;
            // Entries with code 0 and a null converter copy the transaction field to the named
            // target field as it is.
            AddFieldMapping("Number", txs.GetFieldDef(i => i.CashNo), 0, null);
            AddFieldMapping("CassirItem", txs.GetFieldDef(i => i.Cashier), 0, null);
            AddFieldMapping("Cassir", txs.GetFieldDef(i => i.CashierName), 0, null);
            AddFieldMapping("CK_Number", txs.GetFieldDef(i => i.DocumentNumber), 0, null);
            AddFieldMapping("Count", txs.GetFieldDef(i => i.Position), 0, null);
            AddFieldMapping("BarCode", txs.GetFieldDef(i => i.BarCode), 0, null);
            AddFieldMapping("GoodsItem", txs.GetFieldDef(i => i.Good), 0, null);
            AddFieldMapping("GoodsName", txs.GetFieldDef(i => i.Name), 0, null);
            AddFieldMapping("GoodsPrice", txs.GetFieldDef(i => i.Price), 0, null);
            AddFieldMapping("GoodsQuant", txs.GetFieldDef(i => i.Quantity), 0, null);
            AddFieldMapping("GoodsSum", txs.GetFieldDef(i => i.Total), 0, null);
            AddFieldMapping("Sum", txs.GetFieldDef(i => i.TotalDoc), 0, null);
            AddFieldMapping("CardType", txs.GetFieldDef(i => i._CardType), 0, null);
            AddFieldMapping("CardNumber", txs.GetFieldDef(i => i.CardNumber), 0, null);
            // DiscStr and DiscSum both take their value from Discount, just as Sum and Total both
            // come from TotalDoc.
            AddFieldMapping("DiscStr", txs.GetFieldDef(i => i.Discount), 0, null);
            AddFieldMapping("DiscSum", txs.GetFieldDef(i => i.Discount), 0, null);
            AddFieldMapping("Payment", txs.GetFieldDef(i => i.Payment), 0, null);
            AddFieldMapping("Total", txs.GetFieldDef(i => i.TotalDoc), 0, null);
            AddFieldMapping("Payback", txs.GetFieldDef(i => i.Payback), 0, null);
            // The third argument is a register event code and the lambda sets a constant. "Mode"
            // is therefore determined by the event: both 4 and 5 give 1, and both 46 and 47 give
            // 2. The incoming value v is not used.
            AddFieldMapping("Mode", txs.GetFieldDef(i => i._DocumentType), 4, (p, v) => 1); //свып.
            AddFieldMapping("Mode", txs.GetFieldDef(i => i._DocumentType), 5, (p, v) => 1); //свып. выбита
            AddFieldMapping("Mode", txs.GetFieldDef(i => i._DocumentType), 46, (p, v) => 2); //возврат
            AddFieldMapping("Mode", txs.GetFieldDef(i => i._DocumentType), 47, (p, v) => 2); //возврат выбит
            AddFieldMapping("Mode", txs.GetFieldDef(i => i._CardType), 84, (p, v) => 6); //бонусная карта регистрация
            AddFieldMapping("Mode", txs.GetFieldDef(i => i._CardType), 86, (p, v) => 6); //бонусная карта определ.
            // Event 86 also appears above with "Mode" 6; here it additionally sets "PayName" to 8,
            // so a single event can fill more than one target field.
            AddFieldMapping("PayName", txs.GetFieldDef(i => i._PayType), 86, (p, v) => 8); //особый вид оплаты
            AddFieldMapping("Mode", txs.GetFieldDef(i => i._CardType), 85, (p, v) => 6); //бонусная карта продажа
            AddFieldMapping("PayName", txs.GetFieldDef(i => i._Mode), 85, (p, v) => 15); //состояние бонусной карты
            AddFieldMapping("Mode", txs.GetFieldDef(i => i._InputKind), 65, (p, v) => 5); //тип ввода карта
            AddFieldMapping("Mode", txs.GetFieldDef(i => i._InputKind), 66, (p, v) => 6); //тип ввода дисконт
            AddFieldMapping("Mode", txs.GetFieldDef(i => i._InputKind), 67, (p, v) => 1); //тип ввода скан-код
            AddFieldMapping("Mode", txs.GetFieldDef(i => i._InputKind), 68, (p, v) => 3); //тип ввода сумма
            AddFieldMapping("Mode", txs.GetFieldDef(i => i._CardType), 31, (p, v) => 5); //тип ввода эл. подпись
            AddFieldMapping("Mode", txs.GetFieldDef(i => i._CardType), 35, (p, v) => 1); //тип ввода уст. наим.
            AddFieldMapping("Mode", txs.GetFieldDef(i => i._PayType), 37, (p, v) => 1); //тип ввода кредит
            AddFieldMapping("Mode", txs.GetFieldDef(i => i._PayType), 38, (p, v) => 4); //тип ввода дебет
            AddFieldMapping("Mode", txs.GetFieldDef(i => i._KeyState), 205, (p, v) => 2); //клавиша возврат товара
            AddFieldMapping("Mode", txs.GetFieldDef(i => i._KeyState), 206, (p, v) => 2); //клавиша возврат товара
            AddFieldMapping("Mode", txs.GetFieldDef(i => i._KeyState), 41,  (p, v) => 1); //клавиша продажа товара
            AddFieldMapping("Mode", txs.GetFieldDef(i => i._KeyState), 77,  (p, v) => 1); //клавиша продажа товара
            AddFieldMapping("Mode", txs.GetFieldDef(i => i._DocumentType), 209, (p, v) => 4); //подтвержд. вх аванса
            AddFieldMapping("Mode", txs.GetFieldDef(i => i._DocumentType), 210, (p, v) => 5); //подтвержд. вх аванса выб
            AddFieldMapping("Mode", txs.GetFieldDef(i => i._CardType), 75, (p, v) => 6);
            AddFieldMapping("DateTime", txs.GetFieldDef(i => i.Date), 0, null);
        }

		/// <summary>
		/// Не выполняет действий, подходящих для данного класса
		/// </summary>
        protected override void FilterAskStop()
        {
        }
	}

	/// <summary>
	/// Вспомогательный класс, описывающий значения полей, передаваемых Датчику
	/// </summary>
    public abstract class TorvezaFieldType
    {
		/// <summary>
		/// Получает привязку к описанию операций
		/// </summary>
        public TorvezaSource Owner
        {
            get;
            private set;
        }

		/// <summary>
		/// Получает наименование значения
		/// </summary>
        public string Name
        {
            get;
            private set;
        }

		/// <summary>
		/// Получает и задает размер (длину) значения
		/// </summary>
        public int Length
        {
            // Length is the only member with a public setter and may change after construction;
            // the constructor does not check its range.
            get;
            set;
        }

		/// <summary>
		/// Предоставляет преобразование из строкового значения
		/// </summary>
		/// <param name="source">Входная строка</param>
		/// <returns>Полученное значение</returns>
		public abstract object Parse(string source);

		/// <summary>
		/// Инициализирует новый экземпляр вспомогательного класса TorvezaFieldType
		/// </summary>
		/// <param name="owner">Привязка к описанию операций</param>
		/// <param name="name">Имя значения поля</param>
		/// <param name="length">Длина значения</param>
        public TorvezaFieldType(TorvezaSource owner, string name, int length)
        { 
            // The owner is required because operation definitions look field types up through it.
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }
            // A null or blank name is refused, since field types are found by name.
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentOutOfRangeException("name");
            }
            Owner = owner;
            Name = name;
            Length = length;
        }
    }

	/// <summary>
	/// Вспомогательный класс, описывающий значения строковых полей, передаваемых Датчику
	/// </summary>
    public sealed class TorvezaSymbset : TorvezaFieldType
    {
		/// <summary>
		/// Инициализирует новый экземпляр вспомогательного класса TorvezaSymbset
		/// </summary>
		/// <param name="owner">Привязка к описанию операций</param>
		/// <param name="name">Имя значения поля</param>
		/// <param name="length">Длина значения</param>
		public TorvezaSymbset(TorvezaSource owner, string name, int length)
            : 
            base(owner, name, length)
        {
        }
    
		/// <summary>
		/// Предоставляет обработку записи в поле
		/// </summary>
		/// <param name="source">Входная строка</param>
		/// <returns>Полученное значение</returns>
        public override object Parse(string source)
        {
            if (source == null)
            {
                return null;
            }
            source = source.Trim();
            // Trimming happens before the test, so whitespace-only input and a lone "0" both yield
            // null, the same result as a missing value; "0" is treated as an unset string field.
            if (source == string.Empty || source == "0")
            {
                return null;
            }
            // The source was already trimmed above; the second Trim returns the same text.
            return source.Trim();
        }
    }

	/// <summary>
	/// Вспомогательный класс, описывающий значения целочилсенных полей, передаваемых Датчику
	/// </summary>
    public sealed class TorvezaInteger : TorvezaFieldType
    {
		/// <summary>
		/// Инициализирует новый экземпляр вспомогательного класса TorvezaInteger
		/// </summary>
		/// <param name="owner">Привязка к описанию операций</param>
		/// <param name="name">Имя значения поля</param>
		/// <param name="length">Длина значения</param>
		public TorvezaInteger(TorvezaSource owner, string name, int length)
            :
            base(owner, name, length)
        {
        }
    
		/// <summary>
		/// Предоставляет обработку записи в поле
		/// </summary>
		/// <param name="source">Входная строка</param>
		/// <returns>Полученное значение</returns>
        public override object Parse(string source)
        {
            // Null, empty and whitespace-only input give null, so an absent value and a blank one
            // look the same to callers.
            if (string.IsNullOrWhiteSpace(source))
            {
                return null;
            }
            int result;
            // TryParse keeps a bad or out-of-range value from throwing: "abc" and "99999999999"
            // both give null rather than an exception.
            if (int.TryParse(source.Trim(), out result))
            {
                return result;
            }
            return null;
        }
    }

	/// <summary>
	/// Вспомогательный класс, описывающий значения вещественных полей, передаваемых Датчику
	/// </summary>
    public sealed class TorvezaFloat : TorvezaFieldType
    {
        static System.Globalization.NumberFormatInfo f_nf;
        /// <summary>
        /// Builds one shared format for every TorvezaFloat instance. Parsing with
        /// NumberStyles.Float reads the NumberDecimalSeparator, so the Currency settings here play
        /// no part in Parse.
        /// </summary>
        static TorvezaFloat()
        {
            f_nf = new System.Globalization.NumberFormatInfo();
            f_nf.CurrencyDecimalSeparator = ".";
            f_nf.CurrencyGroupSeparator = "";
            f_nf.CurrencySymbol = "";
        }

		/// <summary>
		/// Инициализирует новый экземпляр вспомогательного класса TorvezaFloat
		/// </summary>
		/// <param name="owner">Привязка к описанию операций</param>
		/// <param name="name">Имя значения поля</param>
		/// <param name="length">Длина значения</param>
		public TorvezaFloat(TorvezaSource owner, string name, int length)
            :
            base(owner, name, length)
        {
        }

		/// <summary>
		/// Предоставляет обработку записи в поле
		/// </summary>
		/// <param name="source">Входная строка</param>
		/// <returns>Полученное значение</returns>
        public override object Parse(string source)
        {
            if (string.IsNullOrWhiteSpace(source))
            {
                return null;
            }
            decimal result;
            // Float style allows a sign, a decimal point and an exponent but no group separators,
            // so "1 234.5" fails and yields null. Because f_nf is used instead of the current
            // culture, "12.50" parses as 12.50 on any machine, while "12,50" fails.
            if (decimal.TryParse(source.Trim(), System.Globalization.NumberStyles.Float, f_nf, out result))
            {
                return result;
            }
            return null;
        }
    }

	/// <summary>
	/// Класс, описывающий определнную операцию, передаваемую Датчику
	/// </summary>
    public sealed class TorvezaOperDef
    {
        TorvezaFieldType[] f_field_types;

		/// <summary>
		/// Получает описание привязки к описанию операций
		/// </summary>
        public TorvezaSource Owner
        {
            get;
            private set;
        }

		/// <summary>
		/// Получает код события СУЗ
		/// </summary>
        public int EventID
        {
            get;
            private set;
        }

		/// <summary>
		/// Получает описание операции, на которую накладывается данная
		/// </summary>
        public TorvezaOperDef BaseOper
        {
            get;
            private set;
        }

		/// <summary>
		/// Инициализирует новый экземпляр класса TorvezaOperDef
		/// </summary>
		/// <param name="owner">Описание привязки к описанию операций</param>
		/// <param name="event_id">Код события СУЗ</param>
		/// <param name="field_types">Коллекция описаний полей</param>
		/// <param name="base_oper">Операция, на которую накладывается данная</param>
		public TorvezaOperDef(TorvezaSource owner, int event_id, System.Collections.Generic.IEnumerable<TorvezaFieldType> field_types, TorvezaOperDef base_oper = null)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }
            if (field_types == null)
            {
                throw new ArgumentNullException("field_types");
            }
            Owner = owner;
            EventID = event_id;
            // Copied to an array once, so later changes to the caller's sequence do not affect
            // this operation, and a lazy sequence is enumerated only here.
            f_field_types = System.Linq.Enumerable.ToArray(field_types);
            BaseOper = base_oper;
        }

		/// <summary>
		/// Инициализирует новый экземпляр класса TorvezaOperDef
		/// </summary>
		/// <param name="owner">Описание привязки к описанию операций</param>
		/// <param name="event_id">Код события СУЗ</param>
		/// <param name="field_types">Строка полей</param>
		/// <param name="base_oper">Операция, на которую накладывается данная</param>
		public TorvezaOperDef(TorvezaSource owner, int event_id, string field_types, TorvezaOperDef base_oper = null)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }
            if (field_types == null)
            {
                throw new ArgumentNullException("field_types");
            }

            Owner = owner;
            EventID = event_id;
            // BaseOper may be null; then GetFieldTypes returns only this operation's own fields.
            BaseOper = base_oper;

            var ff = new System.Collections.Generic.List<TorvezaFieldType>();
            // Split(';') keeps empty entries, so "A;;B" or a trailing ';' looks up an empty name
            // and throws KeyNotFoundException. The order of names in the string is the order
            // returned by GetFieldTypes.
            foreach (string fname in field_types.Split(';'))
            {
                TorvezaFieldType ft;
                // Every name must already be registered in the owner's f_field_types, so those
                // field types must be created before any operation that names them.
                if (!Owner.f_field_types.TryGetValue(fname, out ft))
                {
                    throw new System.Collections.Generic.KeyNotFoundException(string.Format("Поле {0} не найдено.", fname));
                }
                ff.Add(ft);
            }
            f_field_types = ff.ToArray();
        }

		/// <summary>
		/// Получает коллекцию полей, доступных для операции
		/// </summary>
		/// <returns>Коллекция описаний полей</returns>
        public System.Collections.Generic.IEnumerable<TorvezaFieldType> GetFieldTypes()
        {
            // Base fields come first and this operation's own fields follow, recursively through
            // the BaseOper chain. A chain that loops back on itself would recurse without end.
            if (BaseOper != null)
            {
                foreach(var baseFT in BaseOper.GetFieldTypes())
                {
                    yield return baseFT;
                }
            }
            foreach(var relfFT in f_field_types)
            {
                yield return relfFT;
            }
        }
    }
}
