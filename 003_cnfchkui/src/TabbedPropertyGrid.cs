using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace cnfchkui
{
    /// <summary>
    /// Property grid in which Tab (Shift+Tab backward) steps through the visible settings in display
    /// order instead of leaving the control.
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
        // KeyDown sees it (under Mono always), so it is handed to Form_KeyDown here. The text typed
        // in the editor is first committed as Enter commits it, since Mono's grid drops it when the
        // selection moves, and the editor then takes the next setting. Enter is given as a dialog
        // key without modifiers, since the grid does not commit on Shift+Enter.
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            KeyEventArgs e = new KeyEventArgs(keyData);
            Control editor = Control.FromHandle(msg.HWnd) as TextBox;
            if (e.KeyCode == Keys.Tab && editor != null)
            {
                typeof(Control).GetMethod("ProcessDialogKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(editor, new object[] { Keys.Enter });
            }
            Form_KeyDown(this, e);
            if (e.Handled && editor != null)
            {
                editor.Focus();
            }
            return e.Handled || base.ProcessCmdKey(ref msg, keyData);
        }

        // Mono's grid sets a string property without asking its TypeConverter (such as
        // IPConverter) and gives the new value as the old one, so the converter is asked here and
        // a value that it refuses is replaced by the last one that the setting had.
        private object lastValue;

        protected override void OnSelectedGridItemChanged(SelectedGridItemChangedEventArgs e)
        {
            lastValue = e.NewSelection.Value;
            base.OnSelectedGridItemChanged(e);
        }

        protected override void OnPropertyValueChanged(PropertyValueChangedEventArgs e)
        {
            try
            {
                if (e.ChangedItem.Value is string)
                {
                    e.ChangedItem.PropertyDescriptor.Converter.ConvertFrom(e.ChangedItem.Value);
                }
            }
            catch (Exception)
            {
                e.ChangedItem.PropertyDescriptor.SetValue(this.SelectedObject, lastValue);
                return;
            }
            lastValue = e.ChangedItem.Value;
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

            // On the last setting (the first with Shift) the key is passed on, letting Tab move to
            // the next control on the form. An item not in the list gives -1 and moves to the first one.
            if (index == (e.Shift ? 0 : gridItems.Count - 1))
            {
                e.Handled = false;
                e.SuppressKeyPress = false;
                return;
            }

            if (e.Shift && index > 0)
            {
                index--;
                this.SelectedGridItem = gridItems[index];
            }
            else if (index < gridItems.Count - 1)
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
