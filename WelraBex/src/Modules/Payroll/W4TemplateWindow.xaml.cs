/*
 * Hosts a W4 form whose fields are not fixed in XAML but are built at run time from the view
 * model's DynamicWpfItems. The constructor sets the view model as the data context and registers
 * the window as its DynamicView. AddControl then rebuilds W4DynamicPanel, creating one headed
 * editor per descriptor and binding it two-way to the property path that descriptor names. The
 * per-form classes supply the descriptors and their own Verify, while this window's Verify always
 * succeeds.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using CogUiFramework.CogUiBase.CogWindow;
using Syncfusion.Windows.Shared;
using Binding = System.Windows.Data.Binding;
using UserControl = System.Windows.Controls.UserControl;

namespace WelraBex.Modules.Payroll;

/// <summary>
/// Interaction logic for W4TemplateWindow.xaml
/// </summary>
public partial class W4TemplateWindow : CogBaseWindow, IDynamicView
{
    protected W4TemplateViewModel W4ViewModel;

    /// <summary>
    /// The view model is stored before InitializeComponent so that XAML bindings see it as their
    /// data context. Registration comes after InitializeComponent, once W4DynamicPanel exists.
    /// </summary>
    public W4TemplateWindow(W4TemplateViewModel vm) : base(vm)
    {
        DataContext = vm;
        W4ViewModel = vm;
        InitializeComponent();
        W4ViewModel.DynamicView = this;
    }
    /// <summary>
    /// Without a view model, W4ViewModel stays null, so nothing is registered and AddControl only
    /// clears the panel.
    /// </summary>
    public W4TemplateWindow()
    {
        InitializeComponent();
        if (W4ViewModel != null)
        {
            W4ViewModel.DynamicView = this;
        }
    }
    public Task<bool> Verify()
    {
        return Task.FromResult(true);
    }
    /// <summary>
    /// Both parameters are ignored: the editors always go into W4DynamicPanel and bind to
    /// W4ViewModel. Clearing the panel first means repeated calls replace the fields rather than
    /// adding a second copy of each.
    /// </summary>
    public Task AddControl(object dataContext, string dynamicContainerControlName)
    {
        var panelItemHeight = 150;
        var panelItemWidth = 150;

        W4DynamicPanel.Children.Clear();
        if (W4ViewModel != null)
        {
            foreach (var dynamicItem in W4ViewModel.DynamicWpfItems)
            {
                var thickness = new Thickness(5, 5, 5, 0);
                // The header control is not a tab stop, so Tab lands on the editor inside it.
                var headerControl = new HeaderedContentControl { Header = dynamicItem.HeaderText, Margin = thickness, TabIndex = 0, IsTabStop = false };

                // Bind the value to your ViewModel
                var binding = new Binding(dynamicItem.BindingPath)
                {
                    Source = W4ViewModel,
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };
                // The binding above uses the view model as its Source, so a path like
                // CurrentDeduction.Param1 resolves from it regardless of DataContext. The
                // PropertyChanged trigger pushes each edit back at once rather than when focus is
                // lost.
                switch (dynamicItem.WpfType)
                {
                    case DynamicWpfTypes.Text:
                        var basicTextControl = new TextBox { MaxWidth = panelItemHeight, Width = panelItemWidth };
                        if (dynamicItem.MaxTextLength != null)
                        {
                            basicTextControl.MaxLength = dynamicItem.MaxTextLength.Value;
                        }
                        basicTextControl.SetBinding(TextBox.TextProperty, binding);
                        // The minimum height is a dynamic resource reference, so it follows the
                        // MinTextBoxHeight resource if that resource changes.
                        basicTextControl.SetResourceReference(MinHeightProperty, "MinTextBoxHeight");
                        headerControl.Content = basicTextControl;
                        break;
                    case DynamicWpfTypes.CheckBox:
                        var checkBoxControl = new CheckBox { MaxWidth = panelItemHeight, Width = panelItemWidth };
                        checkBoxControl.SetBinding(CheckBox.IsCheckedProperty, binding);
                        checkBoxControl.SetResourceReference(MinHeightProperty, "MinTextBoxHeight");
                        headerControl.Content = checkBoxControl;
                        break;
                    case DynamicWpfTypes.ComboBox:
                        var comboControl = new ComboBox { MaxWidth = panelItemHeight, Width = panelItemWidth };
                        // SelectedValue carries the chosen item's Tag, so picking Resident writes
                        // resident to the bound property.
                        comboControl.SelectedValuePath = dynamicItem.SelectedValuePath;
                        comboControl.DisplayMemberPath = dynamicItem.DisplayMemberPath;
                        comboControl.ItemsSource = dynamicItem.ItemList;
                        comboControl.SetBinding(Selector.SelectedValueProperty, binding);
                        comboControl.SetResourceReference(MinHeightProperty, "MinTextBoxHeight");
                        headerControl.Content = comboControl;
                        break;
                    case DynamicWpfTypes.Currency:
                        var currencyControl = new CurrencyTextBox { MaxWidth = panelItemHeight, Width = panelItemWidth };
                        currencyControl.SetBinding(CurrencyTextBox.ValueProperty, binding);
                        currencyControl.SetResourceReference(MinHeightProperty, "MinTextBoxHeight");
                        // Unset digit counts fall back to 2, so 12.5 shows as 12.50. Group
                        // separators are turned off, so 1234.50 shows without a thousands mark.
                        currencyControl.CurrencyDecimalDigits = dynamicItem.NumberCurrencyDecimalDigits ?? 2;
                        currencyControl.MinimumCurrencyDecimalDigits = dynamicItem.MinimumCurrencyDecimalDigits ?? 2;
                        currencyControl.MaximumCurrencyDecimalDigits = dynamicItem.MaximumCurrencyDecimalDigits ?? 2;
                        currencyControl.GroupSeperatorEnabled = false;
                        headerControl.Content = currencyControl;
                        break;
                    case DynamicWpfTypes.Integer:
                        var integerTextControl = new IntegerTextBox { MaxWidth = panelItemHeight, Width = panelItemWidth };
                        integerTextControl.SetBinding(IntegerTextBox.ValueProperty, binding);
                        integerTextControl.SetResourceReference(MinHeightProperty, "MinTextBoxHeight");
                        headerControl.Content = integerTextControl;
                        break;
                    case DynamicWpfTypes.Percent:
                        break;
                    default:
                        // Any WpfType value not listed stops the build with an exception.
                        throw new ArgumentOutOfRangeException();
                }
                W4DynamicPanel.Children.Add(headerControl);
            }
        }
        return Task.FromResult(true);
    }
}
