using System;
using System.Text;

namespace LORSAVIO {
    /// <summary>
    /// Непрерывный диапазон которые может быть задан полностью или частично.
    /// </summary>
    public struct PSRange<T> : IFormattable, IPSRange where T : struct, IComparable<T>, IFormattable {
        private T? f_from;
        /// <summary>
        /// Левая граница диапазона.
        /// </summary>
        public T? From {
            get { return f_from; }
            set {
                // Bounds stay ordered: From may not exceed Till when both are set. A null on
                // either side means that side is unbounded and is always accepted.
                if (value != null && f_till != null) {
                    if (value.Value.CompareTo(f_till.Value) > 0) {
                        throw new InvalidOperationException("Нижняя граница PSRange должна быть меньше или равна верхней.");
                    }
                }
                f_from = value;
            }
        }
        private T? f_till;
        /// <summary>
        /// Правая граница диапазона.
        /// </summary>
        public T? Till {
            get { return f_till; }
            set {
                if (value != null && f_from != null) {
                    if (value.Value.CompareTo(f_from.Value) < 0) {
                        throw new InvalidOperationException("Верхняя граница PSRange должна быть больше или равна нижней.");
                    }
                }
                f_till = value;
            }
        }

        /// <summary>
        /// Без ограничений.
        /// </summary>
        public bool IsEmpty { get { return f_from == null && f_till == null; } }

        /// <summary>
        /// Полностью определен - с двух сторон заданы значения.
        /// </summary>
        public bool IsFixed { get { return f_from != null && f_till != null; } }


        /// <summary>
        /// Левая граница диапазона.
        /// ВНИМАНИЕ! имеет таки же ограничения как и From.
        /// </summary>
        object IPSRange.From { get { return From; } set { From = (T?)value; } }

        /// <summary>
        /// Правая граница диапазона.
        /// ВНИМАНИЕ! имеет таки же ограничения как и Till.
        /// </summary>
        object IPSRange.Till { get { return Till; } set { Till = (T?)value; } }

        /// <summary>
        /// Установка левой и правой границ диапазона.
        /// </summary>
        public PSRange (T? from, T? till) {
            // The fresh default makes both fields null, so the first setter's check passes. A
            // struct constructor must assign all fields before the setters may be called.
            this = new PSRange<T>();
            From = from;
            // From is set before Till, so a reversed pair such as (5, 3) throws from the Till
            // setter.
            Till = till;
        }

        /// <summary>
        /// Возвращает отформатированное строковое представление текущего объекта.
        /// </summary>
        public string ToString (string format, IFormatProvider formatProvider) {
            var result = new StringBuilder();
            if (f_from != null) {
                // For example, the output is "от 1 до 5", only "от 1" or "до 5" when one side is
                // open, and an empty string when both sides are null.
                result.AppendFormat("от {0}", f_from.Value.ToString(format, formatProvider));
            }
            if (f_till != null) {
                if (result.Length > 0) {
                    result.Append(' ');
                }
                result.AppendFormat("до {0}", f_till.Value.ToString(format, formatProvider));
            }
            return result.ToString();
        }

        /// <summary>
        /// Возвращает строковое представление текущего объекта.
        /// </summary>
        public override string ToString () {
            // A null format and provider give T's default formatting in the current culture.
            return ToString(null, null);
        }
    }
}
