/*
 * WPF editor for an operational-risk record. Assigning Record accepts null or a PSDBOperRisk,
 * gives a new record the next free code and binds it as DataContext; refreshing and value checks
 * do nothing.
 */
using PS3Intrf;
using PSClientBase;
using TORDENO.DataModel;
using PSSDB;
using LORSAVIO;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PSClient2.Editors
{
	/// <summary>
	/// Interaction logic for OperRiskEditor.xaml
	/// </summary>
	public partial class OperRiskEditor : UserControl, IPSRecordEditor
	{
		PSDBOperRisk f_oper_risk;
		public OperRiskEditor()
		{
			InitializeComponent();
		}

		public object Record
		{
			get
			{
				return f_oper_risk;
			}
			set
			{
				if (value == null || value is PSDBOperRisk)
				{
                    f_oper_risk = (PSDBOperRisk)value;

                    // Only a record whose code is zero or less gets a new code, one above the
                    // highest existing risk code.
                    if (f_oper_risk != null && f_oper_risk.Code <= 0)
                        f_oper_risk.Code = f_oper_risk.Database.OperRisks.Max(i => i.Code) + 1;

					DataContext = f_oper_risk;
				}
				else
					throw new InvalidCastException("Ожидалось PSDBOperRisk");
			}
		}

		public event EventHandler Changed;

		private void ChangedHandler(object sender, EventArgs e)
		{
			if (Changed != null)
				Changed(this, e);
		}

		public void Refresh()
		{
		}


		public void CheckValues()
		{
		}
	}
}
