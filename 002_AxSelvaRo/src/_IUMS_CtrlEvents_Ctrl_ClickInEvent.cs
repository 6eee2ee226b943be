/*
 * Holds the two coordinates of a Ctrl_ClickIn callback in public fields, which its constructor
 * sets.
 */
using SelvaRo;
using System.Windows.Forms;
using AxSelvaRo;


namespace AxSelvaRo
{
    public class _IUMS_CtrlEvents_Ctrl_ClickInEvent
    {
        public int x;
        public int y;

        public _IUMS_CtrlEvents_Ctrl_ClickInEvent(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
