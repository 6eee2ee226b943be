using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Timers;

namespace DorbeNia
{
    /// <summary>
    /// Представление управления таймлайном.
    /// <para>Используется фреймворк .NET Framework 4.0</para>
    /// </summary>
    public partial class TimeLineControl : UserControl
    {
        /// <summary>
        /// Минимальная ширина для "дневной" шкалы
        /// </summary>
        private const double f_min_width1 = 200;
        /// <summary>
        /// минимальная ширина для "часовой" шкалы
        /// </summary>
        private const double f_min_width2 = 400;
        /// <summary>
        /// блокировка заполнения min max
        /// </summary>
        private bool minmax_lock;
        /// <summary>
        /// Кнопки старого интерфейса
        /// </summary>
        private GalneNorButtons f_buttons = GalneNorButtons.PlayPause | GalneNorButtons.AVI | GalneNorButtons.F1 | GalneNorButtons.F2 | GalneNorButtons.F4;
        /// <summary>
        /// Режим временной шкалы
        /// </summary>
        private TimelineMode f_current_mode = TimelineMode.Hours6;
        /// <summary>
        /// режим
        /// </summary>
        private TimelineMode f_mode = TimelineMode.Hours6;
        /// <summary>
        /// Позиция на слайдере в датах
        /// </summary>
        private DateTime f_position = DateTime.Now;
        /// <summary>
        /// Дата предпросмотра
        /// </summary>
        private DateTime f_date_preview = DateTime.Now;
        /// <summary>
        /// Таймер
        /// </summary>
        private System.Timers.Timer f_timer_preview = new System.Timers.Timer(300);
        /// <summary>
        /// Последняя скорость
        /// </summary>
        private int f_last_speed = 1;
        /// <summary>
        /// Нажатая в данный момент кнопка
        /// </summary>
        private Button f_pressed_btn;

        /// <summary>
        /// Конструктор
        /// </summary>
        public TimeLineControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Кнопки - если видны то видны на управлении
        /// </summary>
        public GalneNorButtons Buttons
        {
            // Setting this re-applies visibility to every button and re-syncs the highlighted
            // speed button.
            get { return this.f_buttons; }
            set
            {
                this.f_buttons = value;
                InvalidateButtons();
            }
        }
        /// <summary>
        /// Обновить
        /// </summary>
        private void InvalidateButtons()
        {
            this._16x_slow.Visibility = (f_buttons & GalneNorButtons.S16) > 0 ? Visibility.Visible : Visibility.Collapsed;
            this._8x_slow.Visibility = (f_buttons & GalneNorButtons.S8) > 0 ? Visibility.Visible : Visibility.Collapsed;
            this._4x_slow.Visibility = (f_buttons & GalneNorButtons.S4) > 0 ? Visibility.Visible : Visibility.Collapsed;
            this._2x_slow.Visibility = (f_buttons & GalneNorButtons.S2) > 0 ? Visibility.Visible : Visibility.Collapsed;
            this._1x_fw.Visibility = (f_buttons & GalneNorButtons.F1) > 0 ? Visibility.Visible : Visibility.Collapsed;
            this._2x_fw.Visibility = (f_buttons & GalneNorButtons.F2) > 0 ? Visibility.Visible : Visibility.Collapsed;
            this._4x_fw.Visibility = (f_buttons & GalneNorButtons.F4) > 0 ? Visibility.Visible : Visibility.Collapsed;
            this._8x_fw.Visibility = (f_buttons & GalneNorButtons.F8) > 0 ? Visibility.Visible : Visibility.Collapsed;
            this._16x_fw.Visibility = (f_buttons & GalneNorButtons.F16) > 0 ? Visibility.Visible : Visibility.Collapsed;
            this.play_pause.Visibility = (f_buttons & GalneNorButtons.PlayPause) > 0 ? Visibility.Visible : Visibility.Collapsed;
            this.avi.Visibility = (f_buttons & GalneNorButtons.AVI) > 0 ? Visibility.Visible : Visibility.Collapsed;
            CheckPressedBtnSpeed();
        }

        #region external functions
        /// <summary>
        /// Нажата кнопка предпросмотра
        /// </summary>
        public event GalneNorPositionChangedHandler PositionChanged;
        /// <summary>
        /// Нажата кнопка или изменено состояние
        /// </summary>
        public event GalneNorActionHandler ActionChanged;
        /// <summary>
        /// Событие экспорта AVI
        /// </summary>
        public event GalneNorExportAVIHandler ExportAVI;

        /// <summary>
        /// Доступность показа предпросмотра
        /// </summary>
        public bool SliderPreviewVisible
        {
            get { return slider2.Visibility == Visibility.Visible; }
        }

        /// <summary>
        /// Clip window runs from 10 seconds before the position to 50 seconds after it, a 60-second
        /// span.
        /// </summary>
        internal virtual void RaiseExportAVI()
        {
            if (ExportAVI != null)
                ExportAVI(this, new GalneNorExportAVIArgs(Position.AddSeconds(-10), Position.AddSeconds(50), Position));
        }

        internal virtual void RaisePositionChanged(DateTime pos)
        {
            if (PositionChanged != null)
                PositionChanged(this, new GalneNorPositionChangedArgs(pos));
 
        }

        /// <summary>
        /// A Speed action is remembered so later PlayPause events carry the same speed.
        /// </summary>
        internal virtual void RaiseOnActionChanged(GalneNorControlAction action, int speed, DateTime? date = null)
        {
            if (action == GalneNorControlAction.Speed)
            {
                this.f_last_speed = speed;
            }
            if (ActionChanged != null)
                ActionChanged(this, new GalneNorActionArgs(action, speed, date));

        }
        #endregion
        /// <summary>
        /// Текущая дата на слайдере
        /// </summary>
        public DateTime Position
        {
            get
            {
                return this.f_position; ;
            }
        }
        /// <summary>
        /// Ставит на таймлайн 
        /// </summary>
        /// <param name="dt" > дата </param>
        public void SetPosition(DateTime dt)
        {
            this.f_position = dt;
            SetSliderPosition(dt);
        }

        /// <summary>
        /// Устанавливает кнопку скорости
        /// </summary>
        /// <param name="speed"></param>
        public void SetSpeedBtn(int speed)
        {
            // Zero is ignored, which keeps f_last_speed away from a value no button is tagged
            // with.
            if (speed == 0)
                return;
            this.f_last_speed = speed;
            this.CheckPressedBtnSpeed();
        }

        /// <summary>
        /// Вызывает событие как будто была нажата кнопка play/pause
        /// </summary>
        public void CallPlayPauseEvent()
        {
            this.RaiseOnActionChanged(GalneNorControlAction.PlayPause, f_last_speed);
        }
        /// <summary>
        /// проверяет нажатую кнопку скорости
        /// </summary>
        private void CheckPressedBtnSpeed()
        {
            // Any failure here, such as a non-numeric Tag, is swallowed and leaves the highlight
            // unchanged.
            try
            {
                // The first call highlights x1 so that f_pressed_btn is never null below.
                if (this.f_pressed_btn == null)
                    PressButton(this._1x_fw);
                int t_speed = Int32.Parse(this.f_pressed_btn.Tag.ToString());
                if (this.f_last_speed != t_speed)
                {
                    // Matches the button whose Tag text equals the speed; if none matches, the old
                    // highlight stays.
                    Button t_btn = this.sp_buttons.Children.OfType<Button>().FirstOrDefault(i => i.Tag != null && i.Tag.ToString() == this.f_last_speed.ToString());
                    if (t_btn != null)
                    {
                        PressButton(t_btn);
                    }

                }
            }
            catch { }
        }
        /// <summary>
        /// Метод, устанавливающий ползунок на слайдере и пересчитывающий таймлайн.
        /// </summary>
        /// <param name="dt">Дата позиции</param>
        private void SetSliderPosition(DateTime dt)
        {
            // выбранное время в секундах
            double tnow = (dt.TimeOfDay.TotalSeconds * this.SecToSliderVal());
            // если таймлайн 24 часа - то все хорошо, делаем позиционирование сразу
            if(f_mode != TimelineMode.Hours24)
            {
                // если выбранное время вне диапазона
                if (tnow > this.slider.Maximum || tnow < this.slider.Minimum)
                {
                    // состояние с учетом текущего значения - задаем режим и центрируем
                    SetTimelineMode(f_mode, tnow, false);
                    // SetTimelineMode is given the position, so it also sets the slider value; no
                    // further assignment is needed.
                    return;
                }
            }

            // In 24-hour mode the value always lies within 0..24, so no re-centring is needed.
            this.slider.Value = tnow;
        }
        #region  события слайдера таймлайна
        /// <summary>
        /// Обработчик перевода координаты по иксу в значение слайдера.
        /// </summary>
        /// <param name="xpos">X-позиция</param>
        /// <returns>Значение</returns>
        private double XPosToValSlider(double xpos)
        {
            // Clicks left of the track map to 0, not to Minimum.
            if (xpos < 0)
                return 0;
            CustomTickBar t_bar = (CustomTickBar)slider.Template.FindName("TopTick", slider);
            // Pixels over pixels-per-second gives seconds, converted to hours and shifted by
            // Minimum; for example 150 px at 50 px/hour on a 6..12 range gives 3 + 6 = 9.
            return (xpos / t_bar.TickSecSize * this.SecToSliderVal()) + slider.Minimum;
        }

        private double ValSliderToXPos(double val)
        {
            if (val < 0)
                return 0;
           CustomTickBar t_bar = (CustomTickBar)slider.Template.FindName("TopTick", slider);
           // Inverse of XPosToValSlider: hours from Minimum times pixels per hour.
           return ((val - this.slider.Minimum))  * t_bar.TickSecSize / this.SecToSliderVal() ;
        }
        /// <summary>
        /// Обработчик перевода координаты по иксу в TimeSpan.
        /// </summary>
        /// <param name="xpos">X-позиция</param>
        /// <returns>Время</returns>
        private TimeSpan XPosToTimeSpan(double xpos)
        {
            if (xpos < 0)
                return new TimeSpan();
            CustomTickBar t_bar = (CustomTickBar)slider.Template.FindName("TopTick", slider);

            return TimeSpan.FromSeconds(xpos / t_bar.TickSecSize);
        }
        /// <summary>
        /// Перевод текущего значения слайдера в TimeSpan.
        /// </summary>
        /// <returns>Время</returns>
        private TimeSpan ValSliderToTimeSpan()
        {
            return TimeSpan.FromSeconds(slider.Value / this.SecToSliderVal());
        }
        /// <summary>
        /// Размер одной секунды в единицах значения слайдера.
        /// </summary>
        /// <returns>Значение слайдера на секунду</returns>
        private double SecToSliderVal()
        {
            double t_range = this.slider.Maximum - this.slider.Minimum;
            // The range cancels out, so this is always 1/3600; slider units are hours regardless
            // of zoom.
            double t_val = t_range / (t_range * 3600);
            return t_val;
        }

        /// <summary>
        /// Хэндлер изменения значения слайдера. Пересчитывает данные и ставит ивент.
        /// </summary>
        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Set while SetTimelineMode changes Minimum and Maximum, because WPF coerces Value
            // then and the coerced value must not overwrite f_position.
            if (minmax_lock)
                return;

            // Only the time of day changes; the date stays until a day button or SetPosition
            // changes it.
            f_position = f_position.Date + ValSliderToTimeSpan();
            UpdateVisualTime();
        }
        /// <summary>
        /// Изменили размер слайдера
        /// </summary>
        private void slider_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // ширины не хватает для дневного режима
            if (this.slider.ActualWidth < f_min_width1)
            {
                // переключаем на часовой режим
                this.SetTimelineMode(TimelineMode.Hour, -1, false);
            }
            // ширины не хватает для треть-дневного режима
            else if(this.slider.ActualWidth < f_min_width2)
            {
                // если он был 24 часа - то переключаем на дневной режим
                if (this.f_current_mode == TimelineMode.Hours24) {
                    // Only a 24-hour view is narrowed here; Hour and 6-hour views stay as they
                    // are.
                    this.SetTimelineMode(TimelineMode.Hours6, -1, false);
                }
            }
           else
            {
                // если нового размера достаточно - то переключаем на тот режим, который был активен
                this.SetTimelineMode(f_current_mode, -1, false);
            }

        }
        /// <summary>
        /// Загрузка слайдера
        /// </summary>
        private void slider_Loaded(object sender, RoutedEventArgs e)
        {
            // The timer handler is attached once, on load; a second Loaded event would attach it
            // again.
            SetTimelineMode(f_current_mode, -1);
            f_timer_preview.Elapsed += F_timer_preview_Elapsed;
        }
        /// <summary>
        /// Нажатие левой кнопки мыши в области слайдера = установка слайдера
        /// </summary>
        private void time_line_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Value is set before raising so f_position has already been updated by
            // slider_ValueChanged.
            this.slider2.Visibility = Visibility.Collapsed;
            double t_x = e.GetPosition(this.slider).X;
            this.slider.Value = XPosToValSlider(t_x);
            this.RaisePositionChanged(this.f_position);
        }
        /// <summary>
        /// Обработчик колесика мыши
        /// </summary>
        private void time_line_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Scrolling down widens the view one step, but only if the width allows the wider
            // scale.
            if (e.Delta < 0)
            {
                if (f_current_mode == TimelineMode.Hour && this.slider.ActualWidth >= f_min_width1)
                {
                    this.SetTimelineMode(TimelineMode.Hours6);
                }
                else if(f_current_mode == TimelineMode.Hours6 && this.slider.ActualWidth >= f_min_width2)
                {
                    this.SetTimelineMode(TimelineMode.Hours24);
                }
            }
            else
            {
                {
                    if (f_current_mode == TimelineMode.Hours24)
                    {
                        this.SetTimelineMode(TimelineMode.Hours6);
                    }
                   else if (f_current_mode == TimelineMode.Hours6)
                    {
                        this.SetTimelineMode(TimelineMode.Hour);
                    }
                } 
            }
            this.slider2.Visibility = Visibility.Hidden;
            this.HideSliderDate(false);
        }
        #endregion
        #region time preview
        /// <summary>
        /// Обработчик движения курсора
        /// </summary>
        private void time_line_MouseMove(object sender, MouseEventArgs e)
        {
            double t_x = e.GetPosition(this.slider).X;

            double t_val = XPosToValSlider(t_x);
            slider2.Value = t_val;

            Track t_track;
            TextBlock t_text;
            t_track = (Track)slider2.Template.FindName("PART_Track", slider2);
            t_text = (TextBlock)t_track.Thumb.Template.FindName("text_date", t_track.Thumb);

            // slider2 shares Minimum and Maximum with slider, so the same hours conversion
            // applies.
            TimeSpan t_time = TimeSpan.FromSeconds(slider2.Value / SecToSliderVal());
            t_text.Text = new DateTime(t_time.Ticks).ToString("HH:mm:ss");

            slider2.Visibility = Visibility.Visible;

            // Restarting on every move debounces the preview: the event fires 300 ms after the
            // cursor stops.
            f_timer_preview.Stop();
            f_timer_preview.Start();

            f_date_preview = this.f_position.Date + TimeSpan.FromTicks(t_time.Ticks);
            
            // ниже идет монкипатч скрывания значения дати в подвижном ползунке

            // координаты основного ползунка и его превью в иксовых координатах
            var t_hover_ms_x_pos = ValSliderToXPos(slider.Value);
            var t_hover_x_pos = ValSliderToXPos(slider2.Value);

            // The main thumb's label is hidden while the preview thumb is within 40 px so the two
            // labels do not overlap.
            HideSliderDate(Math.Abs(t_hover_ms_x_pos - t_hover_x_pos) < 40);
        }

        /// <summary>
        /// Скрыть текущую позицию (слайдер) на TimeLime-e
        /// </summary>
        private void HideSliderDate(bool hide=true)
        {
            Track t_track;
            TextBlock t_text;
            t_track = (Track)slider.Template.FindName("PART_Track", slider);

            t_text = (TextBlock)t_track.Thumb.Template.FindName("text_date", t_track.Thumb);

            if (hide)
                t_text.Visibility = Visibility.Hidden;
            else
                t_text.Visibility = Visibility.Visible;

        }

        /// <summary>
        /// обработчик таймера предпросмотра
        /// </summary>
        private void F_timer_preview_Elapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises this on a thread-pool thread, not the UI thread, so
            // the event is passed to the dispatcher before ActionChanged is raised.
            this.f_timer_preview.Stop();
            this.Dispatcher.BeginInvoke(new Action(() => this.RaiseOnActionChanged(GalneNorControlAction.PreTimePos, 0, this.f_date_preview)));
        }

        /// <summary>
        /// Обработчик курсор покинул зону
        /// </summary>
        private void time_line_MouseLeave(object sender, MouseEventArgs e)
        {
            this.slider2.Visibility = Visibility.Hidden;
            HideSliderDate(false);
        }
        #endregion
        /// <summary>
        /// Устанавливает состояние слайдера в режим отображения.
        /// </summary>
        /// <param name="mode">Режим смены состояния.</param>
        public void SetTimelineMode(TimelineMode mode, double pos = -1, bool update_mode = true)
        {
            f_mode = mode;
            if (update_mode)
                f_current_mode = mode;

            if (mode == TimelineMode.Hours24)
            {
                this.slider.Minimum = 0;
                this.slider.Maximum = 24;
            }
            else if (mode == TimelineMode.Hours6)
            {
                int t_bound = 2;
                int t_range = 3;
                int t_val = 0; // центральное значение от которого шакалить влево /вправо
                if (pos < 0)
                {
                    t_val = (int)this.slider.Value;
                }
                else
                {
                    t_val = (int)pos;
                }
                // 6-hour window: 2 hours left and 3 right of the centre hour; space lost at either
                // day edge is added to the other side.
                int t_right = 24 - t_val;
                int t_left = t_val;
                int t_iright = t_range;
                int t_ileft = t_bound;
                int t_extraleft = 0;
                int t_extraright = 0;

                if(t_right < t_range)
                {
                    // Near midnight, for example t_val 23: right is 1, so 2 extra go left, giving
                    // 19..24.
                    t_extraleft = t_range - t_right;
                }
                if(t_left < t_bound)
                {
                    // Near the start, for example t_val 1: left is 1, so 1 extra goes right,
                    // giving 0..5.
                    t_extraright = t_bound - t_left;
                }
                t_ileft += t_extraleft;
                t_iright += t_extraright;

                if (t_ileft > t_left)
                    t_ileft = t_left;
                if (t_iright > t_right)
                    t_iright = t_right;
                // Minimum is set before Maximum; if the new Minimum exceeds the old Maximum, WPF
                // coerces Maximum up until it is set.
                this.minmax_lock = true;
                this.slider.Minimum = t_val - t_ileft;
                this.slider.Maximum = t_val + t_iright;
                this.minmax_lock = false;
            }
            else
            {
                this.minmax_lock = true;
                if (pos >= 0)
                {
                    // Hour mode shows the whole hour that contains the position.
                    this.slider.Minimum = (int)pos;
                }
                else
                {
                    this.slider.Minimum = (int)this.slider.Value;
                }
                this.slider.Maximum = this.slider.Minimum + 1;
                this.minmax_lock = false;
            }

            if (pos >= 0)
            {
                this.slider.Value = pos;
            }
        }
        /// <summary>
        /// Обновить визуализацию.
        /// </summary>
        private void UpdateVisualTime()
        {
            // Forces layout so the template parts exist and the thumb is placed before the label
            // is read.
            this.UpdateLayout();

           Track t_track = (Track)slider.Template.FindName("PART_Track", slider);

            if (t_track == null)
            {
                return;
            }
            TimeSpan t_time = TimeSpan.FromSeconds(slider.Value / SecToSliderVal());
            var t_text = (TextBlock)t_track.Thumb.Template.FindName("text_date", t_track.Thumb);
            // Time of day is formatted through a DateTime built from ticks, so a 24:00 value shows
            // as 00:00:00.
            t_text.Text = new DateTime(t_time.Ticks).ToString("HH:mm:ss");

            tb_date.Text = this.f_position.ToString("dd.MM.yy HH:mm:ss");

        }
        /// <summary>
        /// кнопка переключения на следующий день
        /// </summary>
        private void btn_next_day_Click(object sender, RoutedEventArgs e)
        {
            // Only the date field, its text and the event change; the slider keeps showing the same time of
            // day.
            this.f_position = this.f_position.AddDays(1);
            UpdateVisualTime();
            this.RaisePositionChanged(this.f_position);
        }
        /// <summary>
        /// кнопка переключения на предыдущий день
        /// </summary>
        private void btn_last_day_Click(object sender, RoutedEventArgs e)
        {
            this.f_position = this.f_position.AddDays(-1);
            UpdateVisualTime();
            this.RaisePositionChanged(this.f_position);

        }
        /// <summary>
        /// Нажато скачать ролик
        /// </summary>
        private void avi_Click(object sender, RoutedEventArgs e)
        {
            if (ExportAVI != null)
                ExportAVI(this, new GalneNorExportAVIArgs(Position.AddSeconds(-10), Position.AddSeconds(50), Position));
        }

        /// <summary>
        /// Нажата кнопка пауза/играть
        /// </summary>
        private void play_pause_Click(object sender, RoutedEventArgs e)
        {
            this.RaiseOnActionChanged(GalneNorControlAction.PlayPause, f_last_speed);
        }

        /// <summary>
        /// Нажата какая-то кнопка скорости
        /// </summary>
        private void _x_speed_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                // получаем уровень скорости с текущей кнопки
                var t_speed_str = ((Button)sender).Tag;
                if (t_speed_str != null)
                {
                    int t_speed = 0;
                    if (Int32.TryParse(t_speed_str.ToString(), out t_speed))
                    {
                        // Highlight is moved even when the speed is unchanged; the event is raised
                        // only on a change.
                        this.PressButton((Button)sender); // do not remove it from here
                        if (this.f_last_speed != t_speed)
                        {
                            this.RaiseOnActionChanged(GalneNorControlAction.Speed, t_speed);
                        }

                    }
                }
            }
        }
        /// <summary>
        /// Метод нажимающий кнопку на баре
        /// </summary>
        /// <param name="btn">Кнопка которую нажмать</param>
        private void PressButton(Button btn)
        {
            // The previous button gets a default brush, not its original background.
            if(this.f_pressed_btn != null)
                this.f_pressed_btn.Background = new SolidColorBrush();
            // запоминаем кнопку
            this.f_pressed_btn = btn;
            this.f_pressed_btn.Background = new SolidColorBrush(Colors.DarkOrange) { Opacity = 0.4 };
        }
    }
    ///<summary>Timeline position change event arguments.</summary>
    public class PositionChangedArgs : EventArgs
    {
        ///<summary>position</summary>
        public DateTime Position { get; private set; }
        ///<summary>ctor</summary>
        public PositionChangedArgs(DateTime pos)
        {
            this.Position = pos;
        }
    }
}
