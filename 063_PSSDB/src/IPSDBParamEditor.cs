using System;
using TORDENO.DataModel;
using PS3Intrf;

namespace PSSDB
{
	/// <summary>
	/// КЛАССЫ ДЛЯ СЦЕНАРИЕВ.
	/// else - Точка входа для создания редактора списка параметров.
	/// </summary>
	public interface IPSDBParamEditor : IPSRecordEditor
	{
		/// <summary>
		/// Отдает описательную категорию для параметров.
		/// </summary>
		String Category { get; }
	}

	/// <summary>
	/// Обязательный интерфейс для сценариев, которые имеют параметры.
	/// else - Нужен для их общего типа.
	/// </summary>
	public interface IPSDBParamSupport
	{
		/// <summary>
		/// Сохраняет все параметры сценария, при получении delegat 'Сохранить',
		/// не используется, т.к. PSDBParamManager содержит проверку.
		/// </summary>
		/// <param name="manager">PSDBParamManager - каналы(список) и параметры(список) в модуле "Маленькая модель данных".</param>
		void SaveParams(PSDBParamManager manager);

		/// <summary>
		/// Загружает все параметры сценария, при открытии формы параметров и получении delegat 'Сохранить',
		/// не используется, т.к. PSDBParamManager содержит проверку.
		/// </summary>
		/// <param name="manager">PSDBParamManager - каналы(список) и параметры(список) в модуле "Маленькая модель данных".</param>
		void LoadParams(PSDBParamManager manager);
	}
}
