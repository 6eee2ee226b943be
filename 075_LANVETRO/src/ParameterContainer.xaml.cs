/*
 * Hosts whatever control the factory creates for a parameter and forwards every
 * IPSParameterControl call to it, so callers can treat all parameter kinds the same way. Init
 * clears the previous child, creates the new control, adds it to the grid, stores it, and then
 * initialises it with the parameter. ValueToControl and ControlToValue throw until Init has set
 * the inner control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PSClientIntrf;


namespace LANVETRO
{
public partial class ParameterContainer : UserControl, IPSParameterControl
{
Control f_control;
IPSParameterControl f_parameter_control;
IPSParameter f_parameter;

public Control Control { get { return f_control; } }

public ParameterContainer()
{
InitializeComponent();
}

public IPSParameter Parameter { get { return f_parameter; } }

public void Init(IPSParameter parameter)
{
if(parameter == null) throw new ArgumentNullException("parameter");

Clear();

Control control = PSParameterControlFactory.Current.CreateControl(parameter);

// The factory returns a plain Control, and the forwarding below needs it to also implement
// IPSParameterControl.
if(!(control is IPSParameterControl))
    throw new InvalidOperationException("Control is not IPSParameterControl.");

content_grid.Children.Add(control);

f_control = control;
f_parameter_control = control as IPSParameterControl;
f_parameter = parameter;

// The inner control's own Init does the parameter-specific checks, such as the combo's demand for
// an enumerable selection source.
f_parameter_control.Init(parameter);
}

public void Clear()
{
content_grid.Children.Clear();

f_control = null;
f_parameter = null;
f_parameter_control = null;
}

public void ValueToControl()
{
if(f_parameter_control == null) throw new InvalidOperationException("Элемент не задан.");
f_parameter_control.ValueToControl();
}

public void ControlToValue()
{
if(f_parameter_control == null) throw new InvalidOperationException("Элемент не задан.");
f_parameter_control.ControlToValue();
}
}
} // end of LANVETRO
