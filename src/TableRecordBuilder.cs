/*
 * Clones a template table row, a CheckBox whose content is a Grid, into new rows holding given
 * values. BuildRecord copies the grid width and the column widths, then for each column creates a
 * fresh ComboBox or TextBox matching the template control at that position and fills it with the
 * value at the same index. It returns the new CheckBox and the column controls as a pair, so the
 * caller can keep references to them. The new row is not attached to any panel.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace UserTracker
{
    public class TableRecordBuilder
    {
        /// <summary>
        /// Only read, never changed, so it still works as a pattern after the caller removes it
        /// from the visible panel.
        /// </summary>
        private readonly CheckBox TemplateRecord;

        public TableRecordBuilder(CheckBox TemplateRecord)
        {
            this.TemplateRecord = TemplateRecord;
        }

        /// <summary>
        /// Values come in column order, one per column: a string array for a ComboBox column, a
        /// string for a TextBox column.
        /// </summary>
        public CheckBoxTuplesPair BuildRecord(params object[] recordValues)
        {
            if (TemplateRecord.Content is Grid)
            {
                Grid templateRecordGrid = TemplateRecord.Content as Grid;
                
                ColumnDefinitionCollection templateColumnDefinitions = templateRecordGrid.ColumnDefinitions;
                int numOfTuples = templateColumnDefinitions.Count();
                // Example: a five-column template accepts exactly five values; four or six give
                // null instead of a row.
                if (numOfTuples != recordValues.Length)
                    return null;

                //Build the tuples with the help of the template check box
                CheckBox newRecordCheckBox = new CheckBox();
                Grid newCheckBoxTupleGrid = new Grid { Width = templateRecordGrid.Width };
                foreach (ColumnDefinition templateColDef in templateColumnDefinitions)
                {
                    ColumnDefinition newColumnDef = new ColumnDefinition
                    {
                        Width = templateColDef.Width
                    };
                    newCheckBoxTupleGrid.ColumnDefinitions.Add(newColumnDef);
                }
                newRecordCheckBox.Content = newCheckBoxTupleGrid;
                UIElement[] newTupleElements = new UIElement[numOfTuples];
                for (int i = 0; i < newTupleElements.Length; i++)
                {
                    // Template children are taken by index, so the template's child order must
                    // follow its column order.
                    UIElement templatedTupleUIElement = templateRecordGrid.Children[i];
                    UIElement newTupleUIElement;
                    // A null value is neither a string array nor a string, so it falls through to
                    // the exception below; every value must be non-null.
                    if (templatedTupleUIElement is ComboBox && recordValues[i] is string[])
                    {
                        newTupleUIElement = BuildComboBoxTuple(templatedTupleUIElement as ComboBox,
                            recordValues[i] as string[], i);
                    }
                    else if (templatedTupleUIElement is TextBox && recordValues[i] is string)
                    {
                        newTupleUIElement = BuildTextBoxTuple(templatedTupleUIElement as TextBox,
                            recordValues[i] as string, i);
                    }
                    else
                    {
                        // Also thrown when the template control is neither a ComboBox nor a
                        // TextBox, or its value has the other type, e.g. a string for a ComboBox
                        // column.
                        throw new NotSupportedException();
                    }
                    newCheckBoxTupleGrid.Children.Add(newTupleUIElement);
                    newTupleElements[i] = newTupleUIElement;
                }
                return new CheckBoxTuplesPair(newRecordCheckBox, newTupleElements);
            }
            else throw new NotSupportedException();
        }

        private TextBox BuildTextBoxTuple(TextBox templateTupleTextBox, string textBoxTextValue,
             int tupleNumber)
        {
            TextBox newTupleTextBox = new TextBox();
            // Places the box in column tupleNumber; only read-only state, background and text come
            // from the template.
            newTupleTextBox.SetValue(Grid.ColumnProperty, tupleNumber);
            newTupleTextBox.IsReadOnly = templateTupleTextBox.IsReadOnly;
            newTupleTextBox.Background = templateTupleTextBox.Background;
            newTupleTextBox.Text = textBoxTextValue;
            return newTupleTextBox;
        }

        private ComboBox BuildComboBoxTuple(ComboBox templateTupleComboBox, string[] comboBoxItemValues,
            int tupleNumber)
        {
            ComboBox newTupleComboBox = new ComboBox();
            newTupleComboBox.SetValue(Grid.ColumnProperty, tupleNumber);
            newTupleComboBox.IsReadOnly = templateTupleComboBox.IsReadOnly;
            newTupleComboBox.Background = templateTupleComboBox.Background;
            // The template has no items, so its SelectedIndex reads -1; its set value (0) is copied
            // instead, and WPF applies it once the items below are added.
            newTupleComboBox.SetValue(ComboBox.SelectedIndexProperty,
                templateTupleComboBox.ReadLocalValue(ComboBox.SelectedIndexProperty));
            // Items keep array order, so the copied selected index picks from the start of the
            // array.
            foreach (string value in comboBoxItemValues)
            {
                ComboBoxItem comboBoxItem = new ComboBoxItem
                {
                    Content = value
                };
                newTupleComboBox.Items.Add(comboBoxItem);
            }
            return newTupleComboBox;
        }

        /// <summary>
        /// Row checkbox and its column controls, where element i is the control in column i.
        /// </summary>
        public class CheckBoxTuplesPair
        {
            private readonly UIElement[] tupleElements;
            private readonly CheckBox checkBoxContainer;

            public CheckBoxTuplesPair(CheckBox checkBoxContainer, UIElement[] tupleElements)
            {
                this.checkBoxContainer = checkBoxContainer;
                this.tupleElements = tupleElements;
            }

            public UIElement[] GetTupleUIElements()
            {
                return tupleElements;
            }

            public CheckBox GetCheckBox()
            {
                return checkBoxContainer;
            }
        }
    }
}
