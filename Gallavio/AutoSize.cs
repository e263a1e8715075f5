/*
 * Scales a form's controls along with the form. controllInitializeSize records the form's bounds
 * in slot 0 and each direct child's bounds after it, in Controls order. controlAutoSize later sets
 * each child to its recorded bounds times the ratio of the form's current size to its recorded
 * size. Initialisation must come first, and the form must keep the same children in the same
 * order, because entries are matched by position. Controls nested inside containers are not
 * rescaled.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Gallavio
{
    class AutoSize
    {
        public struct controlRect
        {
            public int Left;
            public int Top;
            public int Width;
            public int Height;

        }

        /// <summary>
        /// Snapshot of the original bounds: index 0 is the form and index 1 onward are its
        /// children. Calling the initialiser again replaces the snapshot with the current layout.
        /// </summary>
        public List<controlRect> oldCtrl;
        public void controllInitializeSize(Form mForm)
        {
            oldCtrl = new List<controlRect>();
            controlRect cR;
            cR.Left = mForm.Left;
            cR.Top = mForm.Top;
            cR.Width = mForm.Width;
            cR.Height = mForm.Height;
            oldCtrl.Add(cR);
            foreach (Control c in mForm.Controls)
            {
                cR.Left = c.Left;
                cR.Top = c.Top;
                cR.Width = c.Width;
                cR.Height = c.Height;
                oldCtrl.Add(cR);
            }

        }

        public void controlAutoSize(Form mForm)
        {
            // Scaling always starts from the recorded sizes, not the current ones, so repeated
            // resizes do not compound rounding. Example: a form recorded at 800 wide and now 1200
            // gives a scale of 1.5, so a control at Left 100 with Width 200 becomes 150 and 300.
            // The int casts truncate fractions.
            float wScale = (float)mForm.Width / oldCtrl[0].Width;
            float hScale = (float)mForm.Height / oldCtrl[0].Height;

            int cLeft;
            int cTop;
            int cWidth;
            int cHeight;
            int ctrlIndex = 1;
            foreach (Control c in mForm.Controls)
            {
                cLeft = oldCtrl[ctrlIndex].Left;
                cTop = oldCtrl[ctrlIndex].Top;
                cWidth = oldCtrl[ctrlIndex].Width;
                cHeight = oldCtrl[ctrlIndex].Height;

                c.Left = (int)(cLeft * wScale);
                c.Top = (int)(cTop * hScale);
                c.Width = (int)(cWidth * wScale);
                c.Height = (int)(cHeight * hScale);
                ctrlIndex++;
            }

        }
    }
}
