/*
 * Declares one method through which implementers hand callers a Windows Forms Control.
 */
using System.Windows.Forms;

namespace PSVideoIntrf {
    public interface IPSMediaActiveX {
        Control CreateCamControl();
    }
}
