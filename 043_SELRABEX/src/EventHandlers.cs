/*
 * Declares two delegate types: a parameterless callback and a CheckTVArchiveNodeArgs handler.
 */
using System.Windows.Forms;

namespace SELRABEX
{
	public delegate void VoidDelegate();
	public delegate void CheckTVArchiveNodeHandler(object sender, CheckTVArchiveNodeArgs e);
}
