/*
 * Draws the label's text itself as an underlined, link-like line: blue normally and dark red while
 * the mouse rests on it. The hover and leave handlers set a shared flag and the cursor, then
 * repaint, and DrawText picks the colour from that flag.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;


namespace BraraVan
{
    /// <summary>
    /// BraraVan.CMLabelEx
    /// </summary> 

    public class CMLabelEx : System.Windows.Forms.Label
    {


        #region =====CLASS FIELDS - GLOBAL=====


        /// <summary>
        /// Underlined 8pt font used for all drawing; it is created once in the constructor rather
        /// than on every paint.
        /// </summary>
        private Font mainFont;
        private bool _isMouseHover = true;


        #endregion =====END CLASS FIELDS - GLOBAL=====


        #region =====CONSTRUCTOR=====
        public CMLabelEx()
        {
            InitializeComponent();
            _isMouseHover = false;
            this.AutoSize = true;
            mainFont = new Font("Microsoft Sans Serif", 8, FontStyle.Underline);
        }
        #endregion =====CONSTRUCTOR=====


        #region =====APPEARANCE FOR THIS COMPONENT=====
        /// <summary>
        /// UserPaint hands drawing to OnPaint, and the other two styles paint in one buffered pass
        /// to reduce flicker.
        /// </summary>
        private void InitializeComponent()
        {
            this.SetStyle(ControlStyles.UserPaint |
                   ControlStyles.AllPaintingInWmPaint |
                   ControlStyles.OptimizedDoubleBuffer, true);

            //events
            this.MouseHover += new EventHandler(this_MouseHover);
            this.MouseLeave += new EventHandler(this_MouseLeave);
        }
        #endregion =====END APPEARANCE FOR THIS COMPONENT=====


        #region =====EVENTS - PAINTING=====


        protected override void OnPaint(PaintEventArgs pe)
        {
            Graphics e = pe.Graphics;
            e.SmoothingMode = SmoothingMode.AntiAlias;

            //DRAW TEXT       
            DrawText(e);
        }

        /// <summary>
        /// Text is drawn from the client area's top-left corner, so TextAlign does not affect where
        /// it appears.
        /// </summary>
        private void DrawText(Graphics g)
        {
            Rectangle r = this.ClientRectangle;

            //text draw
            if (_isMouseHover)
            {
                g.DrawString(this.Text, mainFont, Brushes.DarkRed, r.X, r.Y);
            }
            else
            {
                g.DrawString(this.Text, mainFont, Brushes.Blue, r.X, r.Y);
            }
        }
        #endregion =====END EVENTS - PAINTING=====


        #region =====EVENTS - MOUSE OVER / OUT=====
        /// <summary>
        /// MouseHover fires only after the pointer rests briefly, so the colour change lags behind
        /// entry, while leaving resets it at once.
        /// </summary>
        protected void this_MouseHover(Object sender, EventArgs e)
        {
            _isMouseHover = true;
            this.Cursor = System.Windows.Forms.Cursors.Hand;
            // Refresh repaints immediately, so the new colour shows without waiting for a queued
            // paint.
            this.Refresh();
        }
        protected void this_MouseLeave(Object sender, EventArgs e)
        {
            _isMouseHover = false;
            this.Cursor = System.Windows.Forms.Cursors.Default;
            this.Refresh();
        }
        #endregion =====END EVENTS - MOUSE OVER / OUT=====
    }
}
