/*
 * Builds an editing control for a parameter by passing it along a singly linked chain of factories
 * until one of them returns a control. Registered factories are pushed onto the front of the
 * static chain, so the most recently added one is asked first and the enumerable factory
 * registered at type load is asked last. A subclass overrides CreateControl and calls the base
 * version to hand off to the next link, which returns null at the end of the chain. One subclass
 * maps an exact data type plus whether a selection source exists to a control type. Another
 * returns a combo box whenever the selection source is enumerable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PSClientIntrf;

namespace LANVETRO
{
    /// <summary>
    /// PSParameterControlFactory
    /// </summary>
    public class PSParameterControlFactory
    {
        /// <summary>
        /// The next link in the chain. It is null for the last factory.
        /// </summary>
        private PSParameterControlFactory f_next;

        public static PSParameterControlFactory Current
        {
            get;
            private set;
        }

        static PSParameterControlFactory()
        {
            Current = null;
            // This is registered first, so it ends up at the tail and acts as the last fallback
            // before null.
            AddFactory(new PSParameterControlEnumerableFactory());
        }

        public static void AddFactory(PSParameterControlFactory factory)
        {
            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }
            // The check is by reference. Adding the same instance twice would set its f_next to
            // itself and make every chain walk loop forever.
            if (ContainsFactory(factory))
            {
                throw new InvalidOperationException("Factory already exists.");
            }

            // Pushes the factory onto the front of the chain. For example, after adding A and then
            // B, the chain is B, A, Enumerable.
            factory.f_next = Current;
            Current = factory;
        }

        public static bool ContainsFactory(PSParameterControlFactory factory)
        {
            return Current != null && Current.InternalContainsFactory(factory);
        }

        public virtual Control CreateControl(IPSParameter parameter)
        {
            // Reaching the end of the chain returns null, so callers must handle the case where no
            // control was created.
            if (f_next != null)
            {
                return f_next.CreateControl(parameter);
            }
            else
            {
                return null;
            }
        }

        private bool InternalContainsFactory(PSParameterControlFactory factory)
        {
            if (this == factory)
            {
                return true;
            }
            else if (f_next != null)
            {
                return f_next.InternalContainsFactory(factory);
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// 根據 Type 建立參數編輯用 Control 的工廠類別
    /// </summary>
    public sealed class PSParameterControlFactoryByType : PSParameterControlFactory
    {
        public void Add(Type data_type, Boolean has_selection_source, Type control_type)
        {
            if (data_type == null)
            {
                throw new ArgumentNullException("data_type");
            }
            if (control_type == null)
            {
                throw new ArgumentNullException("control_type");
            }
            Condition condition = new Condition();
            condition.DataType = data_type;
            condition.HasSelectionSource = has_selection_source;
            // Dictionary.Add throws if the same data type and selection-source flag pair is
            // registered twice.
            f_map.Add(condition, control_type);
        }

        public override Control CreateControl(IPSParameter parameter)
        {
            if (parameter == null) throw new ArgumentNullException("parameter");

            Condition condition = new Condition();
            condition.DataType = parameter.DataType;
            condition.HasSelectionSource = parameter.SelectionSource != null;
            Type control_type;
            // The lookup needs an exact match. With string registered without a selection source,
            // a string parameter that has a SelectionSource misses here and is passed down the
            // chain.
            if (!f_map.TryGetValue(condition, out control_type))
            {
                return base.CreateControl(parameter);
            }
            else
            {
                // The control type needs a public parameterless constructor, and it must derive
                // from Control or the cast throws.
                return (Control)Activator.CreateInstance(control_type);
            }
        }

        private struct Condition : IEquatable<Condition>
        {
            public Type DataType;
            public Boolean HasSelectionSource;

            public Boolean Equals(Condition other)
            {
                // Type.Equals compares exact types, so a parameter whose type derives from a
                // registered type does not match.
                return this.DataType.Equals(other.DataType) && this.HasSelectionSource == other.HasSelectionSource;
            }

            public override bool Equals(object obj)
            {
                return obj is Condition && Equals((Condition)obj);
            }

            public override int GetHashCode()
            {
                return this.DataType.GetHashCode() + this.HasSelectionSource.GetHashCode();
            }
        }

        /// <summary>
        /// Maps each data type and selection-source pair to the control type that is instantiated
        /// for it.
        /// </summary>
        private Dictionary<Condition, Type> f_map = new Dictionary<Condition, Type>();
    }
    public sealed class PSParameterControlEnumerableFactory : PSParameterControlFactory
    {
        public override Control CreateControl(IPSParameter parameter)
        {
            // Any non-null SelectionSource that implements IEnumerable produces a combo box. Other
            // sources, including null, are passed to the next factory.
            if (parameter.SelectionSource is IEnumerable)
            {
                return new ParameterCombo();
            }
            return base.CreateControl(parameter);
        }
    }
}
