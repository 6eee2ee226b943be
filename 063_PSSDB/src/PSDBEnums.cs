namespace PSSDB
{
	/// <summary>
	/// Тип записи в таблице Activity.
	/// </summary>
	public enum PSDBActDiffType
	{
		/// <summary>
		/// Неизвестно.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// Расхождение по количеству.
		/// </summary>
		DiffQuantity = 1,
		/// <summary>
		/// Расхождение по качеству.
		/// </summary>
		DiffQuality = 2,
	}

	/// <summary>
	/// Тип действия пользователя в таблице Activity.
	/// </summary>
	public enum PSDBActivityActionType
	{
		/// <summary>
		/// Неизвестно.
		/// </summary>
		Неизвестно = 0,
		/// <summary>
		/// Вход в Систему.
		/// </summary>
		Вход_в_Систему = 1,
		/// <summary>
		/// Выход из системы.
		/// </summary>
		Выход_из_Системы = 2,
		/// <summary>
		/// Работа с оперативной информацией.
		/// </summary>
		Работа_с_оперативной_информацией = 3,
		/// <summary>
		/// Поисковые операции в Подсистеме "Операции"
		/// </summary>
		Поисковые_операции = 4,
		/// <summary>
		/// Работа со статистической информацией.
		/// </summary>
		Работа_со_статистической_информацией = 5,
		/// <summary>
		/// Работа с журналом тревожных событий.
		/// </summary>
		Работа_с_журналом_тревожных_событий = 6,
		/// <summary>
		/// Работа с отчетами в подсистеме "Расследование дела".
		/// </summary>
		Работа_с_отчетами = 7,
		/// <summary>
		/// Работаник был прикреплен к группе "сотрудники службы безопасности".
		/// </summary>
		Администрирование = 8,
		/// <summary>
		/// Работа с видеоархивом.
		/// </summary>
		Работа_с_видеоархивом = 9,
		/// <summary>
		/// Анализ тревожного события с подтверждением.
		/// </summary>
		Анализ_тревожного_события_с_подтверждением = 10,
		/// <summary>
		/// Анализ тревожного события с отклонением.
		/// </summary>
		Анализ_тревожного_события_с_отклонением = 11,
		/// <summary>
		/// Построение отчета.
		/// </summary>
		Построение_отчета = 12,
		/// <summary>
		/// Анализ записи.
		/// </summary>
		Анализ_записи = 13,
		/// <summary>
		/// Удаление нарушения.
		/// </summary>
		Удаление_нарушения = 14,
		/// <summary>
		/// Редактирование нарушения.
		/// </summary>
		Редактирование_нарушения = 15,
		/// <summary>
		/// Ключ защиты вставлен.
		/// </summary>
		Ключ_защиты_вставлен = 16,
		/// <summary>
		/// Ключ защиты извлечен.
		/// </summary>
		Ключ_защиты_извлечен = 17,
		/// <summary>
		/// Сервер запущен без ключа защиты.
		/// </summary>
		Сервер_запущен_без_ключа_защиты = 18,
		/// <summary>
		/// Сервер остановлен из-за отсутствия ключа защиты.
		/// </summary>
		Сервер_остановлен_без_ключа_защиты = 19,
		/// <summary>
		/// Изменение  параметра системы - Действующие кассы
		/// </summary>
		Изменен_параметр_Действующие_кассы = 20,
	}

	/// <summary>
	/// Тип коробки в ОЗЕ.
	/// </summary>
	public enum PSDBBoxType
	{
		/// <summary>
		/// Неизвестный за ненадобностью.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// Пак.
		/// </summary>
		Pack = 1,
		/// <summary>
		/// Большая.
		/// </summary>
		Large = 2,
		/// <summary>
		/// Средняя.
		/// </summary>
		Medium = 3,
		/// <summary>
		/// Маленькая.
		/// </summary>
		Small = 4
	}

	/// <summary>
	/// Тип операции с карточкой.
	/// </summary>
	public enum PSDBCardOperationType
	{
		/// <summary>
		/// Неизвестное действие.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// Списание.
		/// </summary>
		Payment = 1,
		/// <summary>
		/// Штраф.
		/// </summary>
		Return = 2,
		/// <summary>
		/// Отмена.
		/// </summary>
		Cancel = 3
	}

	/// <summary>
	/// Тип карты.
	/// </summary>
	public enum PSDBCardType
	{
		/// <summary>
		/// Неизвестно.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// Дисконтная.
		/// </summary>
		Discount = 1,
		/// <summary>
		/// Внутренняя.
		/// </summary>
		Internal = 2,
		/// <summary>
		/// Бонусная.
		/// </summary>
		Loyalty = 3,
		/// <summary>
		/// Чужая.
		/// </summary>
		Alien = 4,
		/// <summary>
		/// Кредитная.
		/// </summary>
		Credit = 5,
		/// <summary>
		/// Карта бонусов.
		/// </summary>
		Bonus = 6,

		// Tested by a scenario (069 TorvezaInstallment), produced by no driver: a code of its own
		// that nothing sends.
		Account = 90001
	}

	/// <summary>
	/// Тип кассира.
	/// </summary>
	public enum PSDBCashierType
	{
		/// <summary>
		/// Неизвестно.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// Кассир.
		/// </summary>
		Cashier = 1,
		/// <summary>
		/// Контролер.
		/// </summary>
		PowerCashier = 2,
		/// <summary>
		/// Администратор.
		/// </summary>
		Administrator = 3,
	}

	/// <summary>
	/// Тип валюты.
	/// </summary>
	public enum PSDBCurrencyType
	{
		/// <summary>
		/// Неизвестно.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// Российской рубль.
		/// </summary>
		RUR = 643,
		/// <summary>
		/// Доллар США.
		/// </summary>
		USD = 840,
		/// <summary>
		/// Евро.
		/// </summary>
		EUR = 978
	}

	/// <summary>
	/// Тип устройства.
	/// </summary>
	public enum PSDBDeviceType
	{
		/// <summary>
		/// Неизвестно.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// Сканнер штрих-кодов.
		/// </summary>
		Scanner = 1,
		/// <summary>
		/// Магнитный считыватель.
		/// </summary>
		MSR = 2,
		/// <summary>
		/// Фискальный принтер.
		/// </summary>
		Printer = 3
	}

	/// <summary>
	/// Тип документа.
	/// </summary>
	public enum PSDBDocumentType
	{
		/// <summary>
		/// Неизвестно.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// Отчет об открытии смены (024 G2X5GK, событие 4041).
		/// </summary>
		Open = 16,
		/// <summary>
		/// Продажа.
		/// </summary>
		Sale = 1,
		/// <summary>
		/// Возврат.
		/// </summary>
		Return = 2,
		/// <summary>
		/// Товарный чек.
		/// </summary>
		CashMemo = 3,
		/// <summary>
		/// Х-отчет.
		/// </summary>
		XReport = 4,
		/// <summary>
		/// Z-отчет.
		/// </summary>
		ZReport = 5,
		/// <summary>
		/// Внесение денег в кассу.
		/// </summary>
		CashIncome = 6,
		/// <summary>
		/// Изьятие денег из кассы (Инкассация).
		/// </summary>
		CashOutcome = 7,
		/// <summary>
		/// РМ "Чек со взвешиванием" (и "Чек с ценовой меткой").
		/// </summary>
		Scale = 8,
		/// <summary>
		/// РМ "Операции с буфером документа" (аналогия с PSDBDocumentType.Sale).
		/// </summary>
		Bufer = 9,
		/// <summary>
		/// РМ АРМ товароведа (инвентаризация). Соответствет PSDBModeType.ARQ.
		/// </summary>
		ARQ = 10,
		/// <summary>
		/// Инкассация оператором (документ из одной операции инкассации, 068 PSDocumentContextProcessor).
		/// </summary>
		EncashmentByOperator = 12,
		/// <summary>
		/// Регистрация карты вне документа (документ из одной операции).
		/// </summary>
		DepCard = 13,
		/// <summary>
		/// Разрегистрация карты вне документа (документ из одной операции).
		/// </summary>
		WrdCard = 14,
		/// <summary>
		/// Авторизация оператора (кассира) вне документа (документ из одной операции).
		/// </summary>
		Operator = 15,

		#region Классы для отчета по обработке денежной наличности в кассе (РМ РЛД "Прием выручки". Определяется по тегу FDO_DATA_BILL в формате CDML 2.2).
		/// <summary>
		/// Класс купюры в составе номинала в отчете по обработке денежной наличности. В отчете CDML 2.2 на 1-м уровне вложенности имеет тэг FDO_REPORT/FDO_DATA_BILL и id="FRD.10.0.2.0" при распознавании отчета.
		/// </summary>
		R = 11,
		#endregion

		// Tested by a scenario (069 X5AverageCost), produced by no driver: a code of its own that
		// nothing sends.
		PliStorno = 90001,
	}

	/// <summary>
	/// Тип корректировки при созданинии акта расхождений.
	/// </summary>
	public enum PSDBEditType
	{
		/// <summary>
		/// Members after Unknown take implicit values: EditNDS is 1 and so on up to EditPrice at
		/// 21. Inserting or reordering a member shifts every later value.
		/// </summary>
		Unknown = 0,
		EditNDS,
		EditNum,
		EditDate,
		EditDateDispatch,
		EditDateArrive,
		EditCarMark,
		EditCarID,
		EditVanCondition,
		EditValDoc,
		EditValFact,
		EditCommitteeResume,
		EditDirector,
		EditSecurity,
		EditGoodsManager,
		EditDriver,
		EditSorter,
		EditRequestNumber,
		EditSSCC,
		EditGoodsItem,
		EditGoodsName,
		EditPrice,
	}

	/// <summary>
	/// Тип товара.
	/// </summary>
	public enum PSDBGoodType
	{
		/// <summary>
		/// Неизвестно.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// Штучный.
		/// </summary>
		Piece = 1,
		/// <summary>
		/// Весовой.
		/// </summary>
		Gravimetric = 2,

		// Tested by a scenario (069 X5QuantityChangeMistake), produced by no driver: a code of its
		// own that nothing sends.
		Paybale = 90001
	}

	/// <summary>
	/// Логика объединения правил в группу.
	/// </summary>
	public enum PSDBGroupLogic
	{
		/// <summary>
		/// ИЛИ.
		/// </summary>
		Or = 0,
		/// <summary>
		/// И.
		/// </summary>
		And = 1
	}

	/// <summary>
	/// Тип ввода окантовки.
	/// </summary>
	public enum PSDBInputKind
	{
		/// <summary>
		/// Неизвестно.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// ШК-сканирование.
		/// </summary>
		Scanner = 1,
		/// <summary>
		/// Ручной ввод (с клавиатуры).
		/// </summary>
		Manual = 2,
		/// <summary>
		/// Выбор из списка.
		/// </summary>
		Selection = 3,
		/// <summary>
		/// Автоматический ввод (без участия оператора).
		/// </summary>
		Automatic = 4,
		/// <summary>
		/// Ручной ввод (ВС).
		/// </summary>
		ManualCode = 5,
		/// <summary>
		/// Ручной ввод.
		/// </summary>
		ManuaBarcode = 6,
		/// <summary>
		/// SpeedButton.
		/// </summary>
		SpeedButton = 7,
	}

	/// <summary>
	/// Тип приемки.
	/// </summary>
	public enum PSDBInspectionType
	{
		/// <summary>
		/// Неизвестно.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// По паллетам.
		/// </summary>
		Pallet = 1,
		/// <summary>
		/// По документам.
		/// </summary>
		NoPallet = 2
	}

	/// <summary>
	/// Положения ключа.
	/// </summary>
	public enum PSDBKeyState
	{
		/// <summary>
		/// Неизвестно.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// QUIK.
		/// </summary>
		Cashier = 1,
		/// <summary>
		/// Z-RUN.
		/// </summary>
		Administrator = 2
	}

	/// <summary>
	/// Тип режима работы.
	/// </summary>
	public enum PSDBModeType
	{
		/// <summary>
		/// Неизвестно.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// Продажа.
		/// </summary>
		Sale = 1,
		/// <summary>
		/// Возврат.
		/// </summary>
		Return = 2,
		/// <summary>
		/// Прием платежей.
		/// </summary>
		Payment = 3,
		/// <summary>
		/// Калькулятор.
		/// </summary>
		Calculator = 4,
		/// <summary>
		/// Справка о товаре.
		/// </summary>
		GoodInfo = 5,
		/// <summary>
		/// Фискальный режим.
		/// </summary>
		Fiscal = 6,
		/// <summary>
		/// НЕ фискальный режим.
		/// </summary>
		NoFiscal = 7,
		/// <summary>
		/// Режим приемки.
		/// </summary>
		Priem = 8,
		/// <summary>
		/// Режим проверки паллет.
		/// </summary>
		PalletInspection = 9,
		/// <summary>
		/// Режим обычной приемки.
		/// </summary>
		NormalInspection = 10,
		/// <summary>
		/// Режим редактирования строк.
		/// </summary>
		EditStrings = 11,
		/// <summary>
		/// Режим редактирования шапки буфера.
		/// </summary>
		EditHeaderBufer = 12,
		/// <summary>
		/// РМ контроль поставок.
		/// </summary>
		ControlSupply = 13,
		/// <summary>
		/// Режим редактирования паллет.
		/// </summary>
		EditPallet = 14,
		/// <summary>
		/// Списание бонусов.
		/// </summary>
		PaymentBonus = 15,
		/// <summary>
		/// РМ управление остатками.
		/// </summary>
		ManageStocks = 16,
		/// <summary>
		/// РМ АРМ товароведа (инвентаризация). Соответствет PSDBDocumentType.ARQ.
		/// </summary>
		ARQ = 17,
	}

	/// <summary>
	/// Модель принтера.
	/// </summary>
	public enum PSDBModelType
	{
		/// <summary>
		/// Неизвестно.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// SHTRIH (не проверяется на корректность).
		/// </summary>
		Shtrih = 1,
		/// <summary>
		/// PRIM (для проведения авторизации сотрудника).
		/// </summary>
		Prim = 2,
		/// <summary>
		/// SERVICE PLUS (не проверяется на корректность).
		/// </summary>
		ServicePlus = 3
	}

	/// <summary>
	/// Тип оплаты документа.
	/// </summary>
	public enum PSDBPayType
	{
		/// <summary>
		/// Неизвестно.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// Наличные.
		/// </summary>
		Cash = 1,
		/// <summary>
		/// В долг (через РМ кассира - РМ 8).
		/// </summary>
		Credit = 2,
		/// <summary>
		/// Залог тары (через РМ кассира - РМ 8).
		/// </summary>
		Tara = 3,
		/// <summary>
		/// Банковская карта (через РМ кассира - РМ 8).
		/// </summary>
		Card = 4,
		/// <summary>
		/// Сертификат.
		/// </summary>
		Certificat = 5,
		/// <summary>
		/// Like the other members, the value is explicit, so the numbering does not depend on
		/// member order.
		/// </summary>
		Талон = 6,
		/// <summary>
		/// Ведомости.
		/// </summary>
		Ведомости = 7,
		/// <summary>
		/// Бонусная карта.
		/// </summary>
		BonusCard = 8,
		/// <summary>
		/// Дисконтная карта.
		/// </summary>
		PDSCard = 9,
		/// <summary>
		/// Списание бонусов со счета (через РМ 15 "Списание бонусов").
		/// </summary>
		Account = 10,
	}

	/// <summary>
	/// Тип технологической точки.
	/// </summary>
	public enum PSDBPointType
	{
		/// <summary>
		/// Неизвестно.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// упаковка.
		/// </summary>
		Packing = 1,
		/// <summary>
		/// контроль отгрузки.
		/// </summary>
		AuditShipment = 2,
		/// <summary>
		/// контроль приемки.
		/// </summary>
		AuditInspection = 3,
		/// <summary>
		/// приемка.
		/// </summary>
		Inspection = 4,
		/// <summary>
		/// упаковка Ecom.
		/// </summary>
		PackEcom = 5,
		/// <summary>
		/// упаковка Ecom штучные.
		/// </summary>
		PackEcomPiece = 6,
		/// <summary>
		/// контроль поставок Ecom.
		/// </summary>
		EcomPostControl = 7,
		/// <summary>
		/// индивидуальное маркирование.
		/// </summary>
		EcomTag = 8,
		/// <summary>
		/// контроль штучных коробок.
		/// </summary>
		ControlSortBox = 9,
		/// <summary>
		/// персонализация.
		/// </summary>
		Personalisation = 10,
		/// <summary>
		/// приемка возвратов.
		/// </summary>
		InspectionReturn = 11,
		/// <summary>
		/// приёмка отказов.
		/// </summary>
		InspectionRefusing = 12,
		/// <summary>
		/// отгрузка.
		/// </summary>
		Shipment = 13,
	}

	/// <summary>
	/// Описывает как ведется расчет цены. Используется только
	/// для отдельных скидок (для товарных - РМ 20).
	/// </summary>
	public enum PSDBPromoType
	{
		/// <summary>
		/// Нет скидки.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// Не зависит ни от каких акций (например, промо-цена, товар по акции с позволением
		/// дополнительной скидки, из акций не вытекающей).
		/// </summary>
		NoDiscount = 1,

		/// <summary>
		/// Есть скидка по акции.
		/// </summary>
		Promo = 2,

		/// <summary>
		/// Просто уценка(любая другая).
		/// </summary>
		MarkDown = 3
	}

	/// <summary>
	/// Действия, которые могут быть произведены при открытии прицепленного записи из десктопного приложения.
	/// </summary>
	public enum PSDBRecordOpenAction
	{
		/// <summary>
		/// No action is taken when the attached record is opened.
		/// </summary>
		None = 0,

		/// <summary>
		/// Просмотр кадра (фон).
		/// </summary>
		Snapshot = 1,

		/// <summary>
		/// Проигрывание клипа (переход в REPLAY).
		/// </summary>
		Play = 2
	}

	/// <summary>
	/// Values are implicit, from Unknown = 0 to Certificate = 7. Add new members at the end only,
	/// so existing values stay the same.
	/// </summary>
	public enum PSDBServiceType
	{
		Unknown,
		Beeline,
		MTS,
		Megafon,
		Tele2,
		Skylink,
		AlfaStrah,
		Certificate
	}

	/// <summary>
	/// Тип источника данных.
	/// </summary>
	public enum PSDBSourceType
	{
		/// <summary>
		/// Неизвестно.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// ТСД.
		/// </summary>
		TSD = 1,

		/// <summary>
		/// Учетно-Нормативный отдел.
		/// </summary>
		NQDepartment = 2
	}

	/// <summary>
	/// Устанавливается пользователем.
	/// </summary>
	public enum PSDBViolationResolve
	{
		/// <summary>
		/// Не определено.
		/// </summary>
		NonResolved = 0,

		/// <summary>
		/// Да.
		/// </summary>
		Resolved = 1
	}

	/// <summary>
	/// Resolution state of a violation. The numbers do not follow declaration order: Deflected is 1
	/// and Approved is 2. Do not assume that a larger value means further along.
	/// </summary>
	public enum PSDBViolationState
	{
		/// <summary>
		/// Новое (В обработке).
		/// </summary>
		NonExamined = 0,

		/// <summary>
		/// Подтверждено.
		/// </summary>
		Approved = 2,

		/// <summary>
		/// Отклонено.
		/// </summary>
		Deflected = 1
	}

	/// <summary>
	/// Действие в зоне.
	/// </summary>
	public enum PSDBZoneAction
	{
		/// <summary>
		/// Ни то, ни другое.
		/// </summary>
		Default = 0,

		/// <summary>
		/// Вход.
		/// </summary>
		In = 1,

		/// <summary>
		/// Выход.
		/// </summary>
		Out = 2
	}
}
