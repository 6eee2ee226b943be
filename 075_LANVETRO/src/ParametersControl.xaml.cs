/*
 * Builds one ParameterContainer for each parameter of the assigned host inside control_panel and
 * moves values between those parameters and their controls. Assigning a different Host tears down
 * the old controls and then creates and fills new ones; assigning null only clears them. Both
 * transfer methods report each failing control in a message box and continue with the rest, so one
 * bad parameter does not stop the others.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using PSClientIntrf;
using PS3Intrf;


namespace LANVETRO
{
public partial class ParametersControl : UserControl
{
IPSParameterHost f_host;

public IPSParameterHost Host
{
get { return f_host; }
set
   {
   // Reassigning the same host does nothing, so edits already made in the controls are not
   // replaced by freshly read values.
   if(f_host != value)
      {
      Clear();
      f_host = value;
      if(f_host != null)
         {
         CreateControls();
         ValuesToControls();
         }
      }
   }
}

public ParametersControl()
{
InitializeComponent();
}

public void Clear()
{
if(f_host != null)
  {
  DeleteControls();
  f_host = null;
  }
}

public void ValuesToControls()
{
if(f_host == null) throw new InvalidOperationException("Элемент не задан.");

// OfType skips any child of control_panel that is not a parameter control.
foreach(IPSParameterControl control in control_panel.Children.OfType<IPSParameterControl>())
  try
  {
  control.ValueToControl();
  }
  catch(Exception ex)
  {
  MessageBox.Show(String.Format("Ошибка чтения элемента {0}: {1}.", control.Parameter.FriendlyName, ex.Message));
  }
}

public void ControlsToValues()
{
if(f_host == null) throw new InvalidOperationException("Элемент не задан.");

foreach(IPSParameterControl control in control_panel.Children.OfType<IPSParameterControl>())
  try
  {
  control.ControlToValue();
  }
  catch(Exception ex)
  {
  MessageBox.Show(String.Format("Ошибка записи элемента {0}: {1}.", control.Parameter.FriendlyName, ex.Message));
  }
}

void CreateControls()
{
foreach(IPSParameter p in f_host.Parameters)
  {
  ParameterContainer control = new ParameterContainer();
  control.Init(p);
  control_panel.Children.Add(control);
  }
}

void DeleteControls()
{
control_panel.Children.Clear();
}
}
} // end of LANVETRO
