/*
 * Class attribute giving a display mode, grid or tree, an editable flag and an editing control
 * name; the display mode enum is declared alongside it. Every constructor argument is optional, so
 * a bare attribute means grid, not editable, no control.
 */
using System;

namespace PS3Intrf
{
	public enum PSRefShowType
	{
		Grid,
		Tree,
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class PSRefEditorAttribute : Attribute
	{
		public PSRefShowType ShowType
		{
			get;
			private set;
		}

		public bool IsEditable
		{
			get;
			private set;
		}

		public string Control
		{
			get;
			private set;
		}

		public PSRefEditorAttribute(PSRefShowType show_type = PSRefShowType.Grid, bool is_editable = false, string control = null)
		{
			// An editable setting needs a control, so is_editable true with a null or empty
			// control throws ArgumentException; a non-editable one may omit it.
			if(is_editable && String.IsNullOrEmpty(control))
				throw new ArgumentException("Не указан элемент редактирования.", "control");

			ShowType = show_type;
			IsEditable = is_editable;
			Control = control;
		}
	}
}
