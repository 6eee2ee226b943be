/*
 * Holds the x and y of a Ctrl_DbClickIn callback and has the same shape as the single-click event
 * object.
 */
using SelvaRo;
using System.Windows.Forms;
using AxSelvaRo;


namespace AxSelvaRo
{
    public class _IUMS_CtrlEvents_Ctrl_DbClickInEvent
    {
        public int x;
        public int y;

        public _IUMS_CtrlEvents_Ctrl_DbClickInEvent(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
