using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;

namespace TORDENO.DataModel
{
    /// <summary>
    /// Определяет свойство для доступа через ссылку.
    /// </summary>
    public abstract class BasePropertyRef
    {
        // Получает неитипизированное значение  свойства.
        public abstract object UntypedValue
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Определяет ссылку на типизированное свойство.
    /// </summary>
    /// <typeparam name="T">Тип свойства.</typeparam>
    public sealed class PropertyRef<T> : BasePropertyRef
    {
        #region Поля объекта.

        // Дескриптор установки свойства.
        private Action<T> f_property_set;

        // Дескриптор получения свойства.
        private Func<T> f_property_get;

        #endregion Поля объекта.

        #region Свойства объекта.

        // Получает или устанавливает значение свойства.
        public T Value
        {
            get { return f_property_get(); }
            set { f_property_set(value); }
        }

        // Получает неитипизированное значение свойства.
        public override object UntypedValue
        {
            get { return Value; }
            // An object of the wrong type throws an invalid cast in the setter.
            set { Value = (T)value; }
        }

        #endregion Свойства объекта.

        #region Секция открытых методов.

        /// <summary>
        /// Создаёт ссылку на свойство среды для защищённого исполнения действий.
        /// </summary>
        /// <param name="prop_get">Дескриптор получения свойства.</param>
        /// <param name="prop_set">Дескриптор установки свойства.</param>
        public PropertyRef(Func<T> prop_get, Action<T> prop_set)
        {
            if (prop_set == null) throw new ArgumentNullException("prop_set");
            if (prop_get == null) throw new ArgumentNullException("prop_get");
            f_property_set = prop_set;
            f_property_get = prop_get;
        }

        #endregion Секция открытых методов.
    }

    /// <summary>
    /// Определение типа реализации расширения обработки исключений.
    /// </summary>
    public static class ExceptionTools
    {
        #region Секция открытых статических методов.

        /// <summary>
        /// Производит вызов метода с защитой значений при возникновении исключительных ситуаций.
        /// При возникновении исключительной ситуации метод производит освобождение захваченных ресурсов и восстановление значений.
        /// </summary>
        /// <param name="action">Вызываемый метод.</param>
        /// <param name="props">Защищаемые ссылки на свойства и типизированные значения.</param>
        public static void SafeCall(Action action, params BasePropertyRef[] props)
        {
            if (action == null) throw new ArgumentNullException("action");
            if (props == null) throw new ArgumentNullException("props");
            // Values are saved before the action runs; for reference types only the reference is
            // saved, so changes made inside the object stay.
            object[] saved_values = props.Select(i => i.UntypedValue).ToArray();
            try
            {
                // Вызываем действие.
                action();
            }
            catch
            {
                // В случае ошибки восстанавливаем значения.
                for (int i = 0; i < saved_values.Length; i++)
                    props[i].UntypedValue = saved_values[i];
                // Rethrowing with throw keeps the original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Производит вызов метода с защитой значения свойства при возникновении исключительных ситуаций.
        /// При возникновении исключительной ситуации метод восстанавливает значение свойства.
        /// </summary>
        /// <typeparam name="T">Тип защищаемого свойства.</typeparam>
        /// <param name="action">Вызываемый метод.</param>
        /// <param name="prop_get">Действие по получению свойства.</param>
        /// <param name="prop_set">Действие по установке значения свойства.</param>
        /// <param name="new_value">Новое значение свойства.</param>
        public static void PropertySafeCall<T>(Action action, Func<T> prop_get, Action<T> prop_set, T new_value)
        {
            if (action == null) throw new ArgumentNullException("action");
            if (prop_get == null) throw new ArgumentNullException("prop_get");
            if (prop_set == null) throw new ArgumentNullException("prop_set");
            T saved_value = prop_get();
            // The new value is set outside the try, so if setting it throws, nothing is restored.
            prop_set(new_value);
            try
            {
                // Вызываем действие.
                action();
            }
            catch
            {
                // В случае ошибки восстанавливаем значения.
                prop_set(saved_value);
                throw;
            }
        }

        #endregion Секция открытых статических методов.
    }
}
