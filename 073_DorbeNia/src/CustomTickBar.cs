/*
 * Draws the slider's time ruler: a red baseline at y = 20, then a number label and an 8-pixel tick
 * at each TickFrequency step, with a 5-pixel tick halfway between steps. Each render also stores
 * the pixel width of one step, which TickSecSize exposes.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Globalization;
namespace DorbeNia
{
    /// <summary>
    /// Пользовательский тиббар
    /// </summary>
    public class CustomTickBar : TickBar
    {
        /// <summary>
        /// Размер отметки
        /// </summary>
        private double tickFrequencySize;
        /// <summary>
        /// Размер секунды на этом таймлайне
        /// </summary>
        public double TickSecSize
        {
            get
            {
                // Treats one step as 3600 seconds. The value is zero until the first render.
                return this.tickFrequencySize / 3600;
            }
        }
        /// <summary>
        /// отрисовка
        /// </summary>
        /// <param name="dc"></param>
        protected override void OnRender(DrawingContext dc)
        {
            Size size = new Size(this.ActualWidth, this.ActualHeight);
            // Worked example: a range of 6 with frequency 1 gives 7, and the exact division cuts
            // it to 6. The loop then runs i = 0..6 and draws 7 labels.
            int tick = (int)((this.Maximum - this.Minimum) / this.TickFrequency) + 1;
            if ((this.Maximum - this.Minimum) % this.TickFrequency == 0)
                tick--;
            // Pixels per step: a width of 600, frequency 1 and range 6 give 100.
            tickFrequencySize = size.Width * this.TickFrequency / (this.Maximum - this.Minimum);
            FormattedText formattedText = null;
            int i = 0;
            //top line
            dc.DrawLine(new Pen(new SolidColorBrush(Colors.Red), 2.5), new Point(0, 20), new Point(size.Width, 20));
            for (i = 0; i <= tick; i++)
            {
                // Labels count up by one from Minimum.
                formattedText = new FormattedText ((i + this.Minimum).ToString(), CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, new Typeface("Verdana"), 12, Brushes.AntiqueWhite);
                // Centres the label on its tick.
                dc.DrawText(formattedText, new Point(tickFrequencySize * i - formattedText.WidthIncludingTrailingWhitespace / 2, -4));
                dc.DrawLine(new Pen(new SolidColorBrush(Colors.Red), 2), new Point(tickFrequencySize * i, 20), new Point(tickFrequencySize * i, 20-8));
                // No half tick is drawn after the last major tick.
                if (i != tick)
                {
                    dc.DrawLine(new Pen(new SolidColorBrush(Colors.Red), 1), new Point(tickFrequencySize * i + tickFrequencySize / 2, 20), new Point(tickFrequencySize * i + tickFrequencySize / 2, 20 - 5));
                }
            }
        }
    }
}
