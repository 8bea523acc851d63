// Stand-in for the ListViewEx control with embedded controls, which no package registry here
// serves: a control shown inside a cell of a details list, kept over its cell when the list
// scrolls, resizes or its columns change. Under Mono a scroll raises no event on the list itself,
// only the drawing of its rows, so an owner-drawn list is needed for the controls to follow it;
// and a hidden child shown again is not drawn there, so a control out of sight is moved away
// rather than hidden.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ListViewEmbeddedControls
{
    public class ListViewEx : ListView
    {
        private class EmbeddedControl
        {
            public Control Control;
            public int Column;
            public int Row;
        }

        private readonly List<EmbeddedControl> embeddedControls = new List<EmbeddedControl>();
        private bool placePending;

        /// <summary>
        /// A control added to a cell replaces the one that was there.
        /// </summary>
        public void AddEmbeddedControl(Control control, int column, int row)
        {
            embeddedControls.RemoveAll(ec => ec.Column == column && ec.Row == row && RemoveEmbedded(ec));
            embeddedControls.Add(new EmbeddedControl { Control = control, Column = column, Row = row });
            Controls.Add(control);
            RequestPlace();
        }

        public Control GetEmbeddedControl(int column, int row)
        {
            EmbeddedControl found = embeddedControls.Find(ec => ec.Column == column && ec.Row == row);
            return found == null ? null : found.Control;
        }

        private bool RemoveEmbedded(EmbeddedControl ec)
        {
            Controls.Remove(ec.Control);
            ec.Control.Dispose();
            return true;
        }

        /// <summary>
        /// Placing waits for the message loop: while the list is between BeginUpdate and
        /// EndUpdate, Mono has no item positions yet.
        /// </summary>
        private void RequestPlace()
        {
            if (!placePending && IsHandleCreated)
            {
                placePending = true;
                BeginInvoke(new MethodInvoker(PlaceEmbeddedControls));
            }
        }

        /// <summary>
        /// Rows that are cleared take their controls with them. A control shows only while its
        /// cell lies below the column headers and inside the list.
        /// </summary>
        private void PlaceEmbeddedControls()
        {
            placePending = false;
            embeddedControls.RemoveAll(ec => (ec.Row >= Items.Count || ec.Column >= Columns.Count) && RemoveEmbedded(ec));
            int firstRow = TopItem == null ? 0 : TopItem.Index;
            foreach (EmbeddedControl ec in embeddedControls)
            {
                Rectangle row = Items[ec.Row].Bounds;
                int left = row.Left;
                for (int i = 0; i < ec.Column; i++)
                {
                    left += Columns[i].Width;
                }
                Rectangle bounds = new Rectangle(left + (Columns[ec.Column].Width - ec.Control.Width) / 2, row.Top, ec.Control.Width, Math.Min(ec.Control.Height, row.Height));
                if (ec.Row < firstRow || !ClientRectangle.IntersectsWith(bounds))
                {
                    bounds.Y = -bounds.Height - ClientSize.Height;
                }
                ec.Control.Bounds = bounds;
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            RequestPlace();
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            RequestPlace();
        }

        protected override void OnColumnWidthChanged(ColumnWidthChangedEventArgs e)
        {
            base.OnColumnWidthChanged(e);
            RequestPlace();
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            base.OnDrawItem(e);
            RequestPlace();
        }
    }
}
