// Stand-in for the ListViewEx control with embedded controls, which no package registry here
// serves: a control shown inside a cell of a details list, kept over its cell when the list
// scrolls, resizes or its columns change.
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

        public void AddEmbeddedControl(Control control, int column, int row)
        {
            embeddedControls.Add(new EmbeddedControl { Control = control, Column = column, Row = row });
            Controls.Add(control);
            PlaceEmbeddedControls();
        }

        public Control GetEmbeddedControl(int column, int row)
        {
            EmbeddedControl found = embeddedControls.Find(ec => ec.Column == column && ec.Row == row);
            return found == null ? null : found.Control;
        }

        /// <summary>
        /// Rows that are cleared take their controls with them.
        /// </summary>
        private void PlaceEmbeddedControls()
        {
            embeddedControls.RemoveAll(ec =>
            {
                if (ec.Row < Items.Count && ec.Column < Columns.Count)
                {
                    return false;
                }
                Controls.Remove(ec.Control);
                ec.Control.Dispose();
                return true;
            });
            foreach (EmbeddedControl ec in embeddedControls)
            {
                Rectangle cell = Items[ec.Row].SubItems.Count > ec.Column ? Items[ec.Row].SubItems[ec.Column].Bounds : Items[ec.Row].Bounds;
                if (ec.Column > 0 && Items[ec.Row].SubItems.Count <= ec.Column)
                {
                    int left = cell.Left;
                    for (int i = 0; i < ec.Column; i++)
                    {
                        left += Columns[i].Width;
                    }
                    cell = new Rectangle(left, cell.Top, Columns[ec.Column].Width, cell.Height);
                }
                ec.Control.Bounds = new Rectangle(cell.Left + (cell.Width - ec.Control.Width) / 2, cell.Top, ec.Control.Width, Math.Min(ec.Control.Height, cell.Height));
                ec.Control.Visible = ClientRectangle.IntersectsWith(ec.Control.Bounds) && cell.Top >= 0;
            }
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            PlaceEmbeddedControls();
        }

        protected override void OnColumnWidthChanged(ColumnWidthChangedEventArgs e)
        {
            base.OnColumnWidthChanged(e);
            PlaceEmbeddedControls();
        }

        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            base.OnInvalidated(e);
            PlaceEmbeddedControls();
        }
    }
}
