using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace cnfchkui
{
    /// <summary>
    /// Property grid in which Tab steps through the visible settings in display order instead of
    /// leaving the control.
    /// </summary>
    class TabbedPropertyGrid : PropertyGrid
    {
        public TabbedPropertyGrid()
        {
            
        }

        public void SetParent(Form form)
        {
            if (form == null)
            {
                throw new ArgumentNullException("form");
            }

            // KeyPreview makes the form see key presses before the focused child control, so Tab
            // can be caught inside the grid's editors.
            form.KeyPreview = true;
            form.KeyDown += new KeyEventHandler(Form_KeyDown);
        }

        // Tab pressed in the grid's editor is taken as a command or dialog key before the form's
        // KeyDown sees it (under Mono always), so it is handed to Form_KeyDown here.
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            KeyEventArgs e = new KeyEventArgs(keyData);
            Form_KeyDown(this, e);
            return e.Handled || base.ProcessCmdKey(ref msg, keyData);
        }

        // Mono's grid sets a string property without asking its TypeConverter (such as
        // IPConverter), so the converter is asked here and a value that it refuses is put back.
        protected override void OnPropertyValueChanged(PropertyValueChangedEventArgs e)
        {
            string text = e.ChangedItem.Value as string;
            try
            {
                if (text != null)
                {
                    e.ChangedItem.PropertyDescriptor.Converter.ConvertFrom(text);
                }
            }
            catch (Exception)
            {
                e.ChangedItem.PropertyDescriptor.SetValue(this.SelectedObject, e.OldValue);
                this.Refresh();
                return;
            }
            base.OnPropertyValueChanged(e);
        }

        private void Form_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Tab)
            {
                return;
            }

            // Consumed by default so the form does not move focus; released again only when the
            // last setting is selected.
            e.Handled = true;
            e.SuppressKeyPress = true;

            GridItem selectedItem = this.SelectedGridItem;

            if (selectedItem == null)
            {
                return;
            }

            // Walk up to the root so the whole tree, not just the current category, is searched.
            GridItem root = selectedItem;
            while (root.GridItemType != GridItemType.Root)
            {
                root = root.Parent;
            }

            List<GridItem> gridItems = new List<GridItem>();
            this.FindItems(root, gridItems);

            int index = gridItems.IndexOf(selectedItem);

            // On the last setting the key is passed on, letting Tab move to the next control on
            // the form. An item not in the list gives -1 and moves to the first one.
            if (index == gridItems.Count - 1)
            {
                e.Handled = false;
                e.SuppressKeyPress = false;
                return;
            }

            if (index < gridItems.Count - 1)
            {
                index++;
                this.SelectedGridItem = gridItems[index];
            }
        }

        private void FindItems(GridItem item, List<GridItem> gridItems)
        {
            switch (item.GridItemType)
            {
                case GridItemType.Root:
                case GridItemType.Category:
                    // recurse into child objects
                    foreach (GridItem child in item.GridItems)
                    {
                        this.FindItems(child, gridItems);
                    }
                    break;
                // Only properties are collected; categories and the root are containers and are
                // never selected by Tab.
                case GridItemType.Property:
                    // add self to collection
                    gridItems.Add(item);

                    // recurse into child objects if this item
                    // is expanded
                    if (item.Expanded)
                    {
                        foreach (GridItem child in item.GridItems)
                        {
                            this.FindItems(child, gridItems);
                        }
                    }
                    break;
                case GridItemType.ArrayValue:
                default:
                    break;
            }
        }
    }
}
