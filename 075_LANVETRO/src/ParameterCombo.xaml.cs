/*
 * Binds a parameter whose SelectionSource is enumerable to a combo box. Init supplies the item
 * list, ValueToControl selects the parameter's current value and sets the caption, and
 * ControlToValue writes the chosen item back to the parameter.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using PSClientIntrf;
using PS3Intrf;


namespace LANVETRO
{
public partial class ParameterCombo : UserControl, IPSParameterControl
{
IPSParameter f_parameter;

public ParameterCombo()
{
InitializeComponent();
}

public IPSParameter Parameter { get { return f_parameter; } }

public void Init(IPSParameter parameter)
{
if(parameter == null) throw new ArgumentNullException("parameter");

// Parameters whose SelectionSource is not enumerable are rejected, since the combo would have
// nothing to list.
if(!(parameter.SelectionSource is IEnumerable))
    throw new ArgumentOutOfRangeException("parameter", String.Format("Параметр {0} не имеет свойства выбора.", parameter.FriendlyName));

// Clearing first drops any earlier parameter's selection and caption when Init is called again.
Clear();
f_parameter = parameter;
combo.ItemsSource = f_parameter.SelectionSource as IEnumerable;
}

public void Clear()
{
combo.SelectedItem = null;
combo.ItemsSource = null;
caption.Text = "";
f_parameter = null;
}

public void ValueToControl()
{
if(f_parameter == null) throw new InvalidOperationException("Элемент не задан.");
// Selection matches the value against the listed items, so a value that is not among them leaves
// the combo with no selection.
combo.SelectedItem = f_parameter.Value;
caption.Text = f_parameter.FriendlyName + ":";
}

public void ControlToValue()
{
if(f_parameter == null) throw new InvalidOperationException("Элемент не задан.");
f_parameter.Value = combo.SelectedItem;
}
}
} // end of LANVETRO
