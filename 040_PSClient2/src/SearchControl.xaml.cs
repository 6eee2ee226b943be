/*
 * Switches a search screen between a query filter and a result view held in main_grid. In Search
 * mode the result view is a SearchResultControl created on demand; in Statistic mode it is the
 * stat_report control. InReport drives the switch: setting it true builds a query from the filter
 * and shows the matching result view, and setting it false clears the results and shows the filter
 * again. Saving and loading of parameters and video state are forwarded to the filter and to the
 * result control when one exists. Key handling uses Escape to leave the report and passes Space,
 * Up and Down to the result control's video player.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TORDENO.DataModel;
using TORDENO.DataModel.Visualization;
using PSSDB;
using PSClientBase;
using PSVideoIntrf;
using PSClientIntrf;
using LANVETRO;
using Microsoft.Reporting.WinForms;

namespace PSClient2
{
    /// <summary>
    /// Interaction logic for SearchControl.xaml
    /// </summary>
    public partial class SearchControl : UserControl, IMediaState, IPSDBParamSupport
    {
        private bool f_in_report;

        #region Params

        /// <summary>
        /// Mode is stored in the filter, so the filter decides which query type GenerateQuery
        /// returns.
        /// </summary>
        public SeachMode Mode
        {
            get { return filter.Mode; }
            set { filter.Mode = value; }
        }

        public string ConfigName
        {
            // Produces, for example, "SEARCH_CONTROL_Search" or "SEARCH_CONTROL_Statistic", so
            // each mode keeps its own settings.
            get { return string.Format("SEARCH_CONTROL_{0}", this.Mode.ToString()); }
        }


        public bool InReport
        {
            get { return f_in_report; }
            set
            {
                // Setting the current value again does nothing, so the query is not rebuilt.
                if (f_in_report != value)
                {
                    if (value)
                    {
                        // The query is built from the filter's current state each time the report
                        // opens.
                        var query = filter.GenerateQuery();
                        if (Mode == SeachMode.Search)
                        {
                            if (query is BaseEntityCompiledQuery)
                            {
                                var bec_query = query as BaseEntityCompiledQuery;
                                var search_control = InitSearchControl(bec_query);
                                search_control.Visibility = Visibility.Visible;
                                this.stat_report.Visibility = Visibility.Hidden;
                            }
                            else
                                throw new Exception(string.Format("Тип отложенного запроса {0} не поддерживается для поиска.", query.GetType()));
                        }
                        else if (Mode == PSClient2.SeachMode.Statistic)
                        {
                            var search_cotrol = GetSearchControl();
                            if (search_cotrol != null)
                                search_cotrol.Visibility = Visibility.Hidden;
                            this.stat_report.InitData(query);
                            this.stat_report.Visibility = Visibility.Visible;
                        }
                        else
                            throw new NotSupportedException("Данный режим поиска не поддерживается.");
                        filter.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        var search_control = GetSearchControl();
                        if (search_control != null)
                        {
                            search_control.Clear();
                            search_control.Visibility = Visibility.Hidden;
                        }
                        this.stat_report.Clear();
                        filter.Visibility = Visibility.Visible;
                        this.stat_report.Visibility = Visibility.Hidden;
                    }
                    // The flag is set only after the branch completes, so an exception leaves the
                    // control recorded as outside the report.
                    f_in_report = value;
                }
            }
        }

        #endregion

        public SearchControl()
        {
            InitializeComponent();
            filter.Owner = this;
            stat_report.Owner = this;
        }

        private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
        {
        }

        #region IMediaState Implementation

        public void SaveVideoState()
        {
            var search_control = GetSearchControl();
            if (search_control != null)
                search_control.SaveVideoState();
        }

        public void LoadVideoState()
        {
            var search_control = GetSearchControl();
            if (search_control != null)
                search_control.LoadVideoState();

        }

        #endregion

        #region IPSDBParamSupport Implementation

        public void SaveParams(PSDBParamManager manager)
        {
            filter.SaveParams(manager);

            var search_control = GetSearchControl();
            if (search_control != null)
                search_control.SaveParams(manager);
        }

        public void LoadParams(PSDBParamManager manager)
        {
            filter.LoadParams(manager);

            var search_control = GetSearchControl();
            if (search_control != null)
                search_control.LoadParams(manager);
        }

        #endregion
        /// <summary>
        /// Возвращает контрол с результатами поиска, если он есть. 
        /// </summary>
        public SearchResultControl GetSearchControl()
        {
            // SingleOrDefault returns null when no result control exists and throws if there is
            // more than one. SetSearchControl keeps at most one in main_grid.
            return this.main_grid.Children.OfType<SearchResultControl>().SingleOrDefault();
        }
        /// <summary>
        /// Инициализирует контрол с результатами.
        /// В случае не совпадения кодовых таблиц результатов с изложенными в контроле, пересоздает контрол для результата (без переинициализации кодовой таблицы). 
        /// </summary>
        private SearchResultControl InitSearchControl(BaseEntityCompiledQuery query)
        {
            
            
            var search_control = GetSearchControl();
            // A result control built for a different table definition has its parameters saved and
            // is then removed, so a new control is built for the new table.
            if (search_control != null && search_control.Query != null && search_control.Query.Table.Defination != query.Table.Defination) //нужно преопределить SearchControl
            {
                search_control.SaveParams(PSClientStatic.DBParamManager);
                
                this.SetSearchControl(null);
                search_control = null;
            }
            bool need_load_parms = false;
            if (search_control == null)
            {
                search_control = new SearchResultControl();
                this.SetSearchControl(search_control);
                need_load_parms = true;
            }
            // A reused control is only given the new query. Only a newly created control loads
            // stored parameters, and it does so after InitData.
            search_control.InitData(query);
            if (need_load_parms)
                search_control.LoadParams(PSClientStatic.DBParamManager);
            return search_control;
        }

        /// <summary>
        /// Replaces the single result control in main_grid. Passing null just removes the existing
        /// one, and the new control gets this control as its Owner.
        /// </summary>
        private void SetSearchControl(SearchResultControl value)
        {
            var search_control = GetSearchControl();
            if (search_control != value)
            {
                if (search_control != null)
                    this.main_grid.Children.Remove(search_control);
                if (value != null)
                {
                    value.Owner = this;
                    this.main_grid.Children.Add(value);
                }
            }
        }

        internal void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape closes an open report but does not return, so the video keys below are
                // still checked.
                if (InReport)
                {
                    e.Handled = true;
                    InReport = false;
                }
            }
            var search_control = GetSearchControl();
            if (search_control != null)
            {
                var cc = search_control.video;
                // The video keys apply only when the result control's player has a camera. Space
                // toggles play or pause, Up jumps the titler to its start only while up_check is
                // visible, and Down is only consumed. All three are marked handled.
                if (cc.Camera != null)
                {
                    if (e.Key == Key.Space)
                    {
                        cc.vh.vh_slider.CallPlayPauseEvent();
                        e.Handled = true;
                        return;
                    }
                    if (e.Key == Key.Up)
                    {
                        if (cc.up_check.Visibility == Visibility.Visible)
                            cc.vh.titler.GoToStartDocument();
                        e.Handled = true;
                        return;
                    }
                    if (e.Key == Key.Down)
                    {
                        e.Handled = true;
                        return;
                    }
                }
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Each time the control becomes visible, an activity entry is logged, and its type
            // depends on Mode.
            if (e.NewValue.Equals(true))
            {
                if (this.Mode == SeachMode.Search)
                    PSActivityLogger.Log(PSDBActivityActionType.Поисковые_операции, MainWindow.ALogName);
                else
                    PSActivityLogger.Log(PSDBActivityActionType.Работа_со_статистической_информацией, MainWindow.ALogName);
            }
        }

        public void ReloadControl()
        {
            this.filter.Reload();
        }
    }
}
