/*
 * Syncfusion numeric text box that shows a fixed "$" in front of the editable area. It reuses the
 * base control's look and, once the template is applied, moves the template's content into a
 * two-column grid with the label on the left.
 */
using System.Windows;
using System.Windows.Controls;
using Syncfusion.Windows.Shared;

namespace WelraBex.Controls
{
    public class CogCurrencyTextBox :DoubleTextBox
    {
        public CogCurrencyTextBox() : base()
        {
            // Uses the base DoubleTextBox default style and template instead of looking up one
            // keyed to this subclass.
            DefaultStyleKey = typeof(DoubleTextBox);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (GetTemplateChild("PART_ContentHost") is ScrollViewer scrollViewer)
            {
                // The content must be detached from the ScrollViewer before it joins the grid,
                // since a WPF element can have only one logical parent. If the template part is
                // absent or its content is not a FrameworkElement, the box is left unchanged.
                if (scrollViewer.Content is FrameworkElement content)
                {
                    // Remove the original content
                    scrollViewer.Content = null;

                    // Grid for layout
                    var grid = new Grid();
                    var colDef0 = new ColumnDefinition { Width = GridLength.Auto };
                    var colDef1 = new ColumnDefinition();
                    grid.ColumnDefinitions.Add(colDef0);
                    grid.ColumnDefinitions.Add(colDef1);

                    grid.VerticalAlignment = VerticalAlignment.Center;

                    // Static label
                    var currencyLabel = new TextBlock{ Text = "$" };
                    Grid.SetColumn(currencyLabel, 0);

                    // Actual input content
                    Grid.SetColumn(content, 1);

                    grid.Children.Add(currencyLabel);
                    grid.Children.Add(content);

                    scrollViewer.Content = grid;
                }
            }
        }
    }
}
