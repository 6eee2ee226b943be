using System;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using PSClientBase;
using System.Data.SqlClient;
using PSSDB;

namespace ReportLib
{
    /// <summary>
    /// Контрол для ввода интервала дат
    /// </summary>
    public partial class ParamDateTime : UserControl, IFilterControl
    {
        /// <summary>
        /// Not read anywhere; FType returns the value directly.
        /// </summary>
        private const TypesFilters type = TypesFilters.data;

        private string param;

        public ParamDateTime(string par)
        {
            param = par;
            InitializeComponent();
        }

        /// <summary>
        /// Подключение интервала к листу параметров
        /// </summary>
        /// <param name="obj">Строка интервала дат</param>
        public void GetValueParameter(out object obj)
        {
            // A null on either side makes this comparison false, so an empty picker passes the
            // check.
            if (dt_start.Value > dt_end.Value)
            {
                MessageBox.Show("Неверно задан интервал");
                obj = null;
                return;
            }

            obj = dt_start.Value.ToString() + ";" + dt_end.Value.ToString();
        }
        #region Свойства
        public string Param_Name
        {
            get
            {
                return param;
            }
        }

        public TypesFilters FType
        {
            get
            {
                return TypesFilters.data;
            }
        }
        #endregion

        /// <summary>
        /// Задаем по умолчанию даты фильтра настройками из БД
        /// </summary>
        private void dt_start_Loaded(object sender, RoutedEventArgs e)
        {
            PSDBParamManager param = PSClientStatic.DBParamManager;

            DateTime now = DateTime.Now;

            TimeSpan t1 = param.ServerReportsTimeStart;
            TimeSpan t2 = param.ServerReportsTimeEnd;

            bool interval_now;
            int interval;
            DateTime vl1;
            DateTime vl2;

            interval_now = param.DateNowUse;
            interval = param.DateInterval;

            // With interval N > 1: when today is included, the range is the last N days ending
            // today, e.g. N=3 on the 10th gives the 8th to the 10th. Otherwise it is N days ending
            // yesterday, e.g. the 7th to the 9th.
            if (interval > 1)
            {
                if (interval_now)
                {
                    vl1 = DateTime.Now.Date.AddDays(-(interval - 1));
                    vl2 = now.Date;
                }
                else
                {
                    vl1 = DateTime.Now.Date.AddDays(-interval);
                    vl2 = vl1.AddDays(interval - 1);
                }
            }
            else
            {
                if (interval_now)
                {
                    vl1 = now.Date;
                }
                else
                {
                    vl1 = now.Date.AddDays(-1);
                }
                vl2 = vl1;
            }

            // Stored times apply only when the end time is after the start time; otherwise the
            // range is the full day, 00:00 to 23:59:59.
            if (param.SaveServerReportsTime && t2 > t1)
            {
                dt_start.Value = vl1 + t1;
                dt_end.Value = vl2 + t2;
            }
            else
            {
                dt_start.Value = vl1;
                dt_end.Value = vl2 + new TimeSpan(23, 59, 59);
            }

            dt_end.Format = DateTimeFormat.Custom;
            dt_start.Format = DateTimeFormat.Custom;
        }

        /// <summary>
        /// Сохраняем настройки в БД, если стоит параметр сохранения изменений
        /// </summary>
        private void dt_start_Unloaded(object sender, RoutedEventArgs e)
        {
            PSDBParamManager param = PSClientStatic.DBParamManager;

            // Only the time of day is saved; the dates are rebuilt from the interval settings the
            // next time the control loads.
            if (param.SaveServerReportsTime)
            {
                if (dt_start.Value.HasValue)
                {
                    if (dt_end.Value.HasValue)
                    {
                        param.ServerReportsTimeStart = dt_start.Value.Value.TimeOfDay;
                        param.ServerReportsTimeEnd = dt_end.Value.Value.TimeOfDay;
                    }
                }
            }
        }
    }
}
