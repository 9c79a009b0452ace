/*
 * Defines a templated labeled text-input control whose visuals come from the default style keyed
 * by its own type. Every setting is a dependency property, so it can be styled, bound and read
 * from that template. TextValue binds two-way by default and pushes each change to the source at
 * once. When keyboard focus lands on the control itself rather than inside it, the control moves
 * focus onward. It moves forward into its content, or backward past itself when focus came from
 * PART_TextBox.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace DravelorReportViewer.Controls {
    public class LabeledTextBox: Control {

        #region Properties

        public static readonly DependencyProperty LabelTextProperty = DependencyProperty.Register(
            "LabelText", typeof(string), typeof(LabeledTextBox), new PropertyMetadata(null));

        public string LabelText
        {
            get { return (string)GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }

        /// <summary>
        /// With BindsTwoWayByDefault and the PropertyChanged trigger, a plain binding on TextValue
        /// writes back to its source on every change of the value, not only when focus is lost.
        /// </summary>
        public static readonly DependencyProperty TextValueProperty = DependencyProperty.Register(
            "TextValue", typeof(string), typeof(LabeledTextBox), new FrameworkPropertyMetadata
            {
                DefaultValue = null,
                BindsTwoWayByDefault = true,
                DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });

        public string TextValue
        {
            get { return (string)GetValue(TextValueProperty); }
            set { SetValue(TextValueProperty, value); }
        }

        public static readonly DependencyProperty IsMultilineProperty = DependencyProperty.Register(
            "IsMultiline", typeof(bool), typeof(LabeledTextBox), new PropertyMetadata(false));

        public bool IsMultiline
        {
            get { return (bool)GetValue(IsMultilineProperty); }
            set { SetValue(IsMultilineProperty, value); }
        }

        public static readonly DependencyProperty MaxNumberofCharactersProperty =
            DependencyProperty.Register("MaxNumberofCharacters", typeof(int), typeof(LabeledTextBox),
                new PropertyMetadata(0));

        public int MaxNumberofCharacters
        {
            get { return (int)GetValue(MaxNumberofCharactersProperty); }
            set { SetValue(MaxNumberofCharactersProperty, value); }
        }

        /// <summary>
        /// Defaults to int.MaxValue, so no practical line cap applies unless one is set.
        /// </summary>
        public static readonly DependencyProperty MaxNumberOfLinesProperty = DependencyProperty.Register(
            "MaxNumberOfLines", typeof(int), typeof(LabeledTextBox), new PropertyMetadata(int.MaxValue));

        public int MaxNumberOfLines
        {
            get { return (int)GetValue(MaxNumberOfLinesProperty); }
            set { SetValue(MaxNumberOfLinesProperty, value); }
        }

        /// <summary>
        /// Heights are WPF device-independent units (1/96 inch), so 26.0 is the default minimum.
        /// </summary>
        public static readonly DependencyProperty TextBoxMinHeightProperty = DependencyProperty.Register(
            "TextBoxMinHeight", typeof(double), typeof(LabeledTextBox), new PropertyMetadata(26.0));

        public double TextBoxMinHeight
        {
            get { return (double)GetValue(TextBoxMinHeightProperty); }
            set { SetValue(TextBoxMinHeightProperty, value); }
        }

        public static readonly DependencyProperty TextBoxCornerRadiusProperty = DependencyProperty.Register(
            "TextBoxCornerRadius", typeof(int), typeof(LabeledTextBox), new PropertyMetadata(0));

        public int TextBoxCornerRadius
        {
            get { return (int)GetValue(TextBoxCornerRadiusProperty); }
            set { SetValue(TextBoxCornerRadiusProperty, value); }
        }

        #endregion


        #region Initializer

        /// <summary>
        /// Without overriding DefaultStyleKey, WPF would resolve the style for Control instead of
        /// the style keyed by LabeledTextBox.
        /// </summary>
        static LabeledTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LabeledTextBox),
                new FrameworkPropertyMetadata(typeof(LabeledTextBox)));
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// This also runs when focus moves to a descendant, because GotKeyboardFocus bubbles; base
        /// runs first so normal handling still happens.
        /// </summary>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            // Focus that arrives on a descendant also reaches this handler, so it is skipped here;
            // otherwise focus would be pulled away from the inner text box.
            if (Equals(e.NewFocus, this))
            {
                // the control itself received focus; pass it on to the inner text box
                // (or back, when focus is leaving the text box).
                MoveFocus(e.OldFocus == Template.FindName("PART_TextBox", this) ? new TraversalRequest( FocusNavigationDirection.Previous) : new TraversalRequest( FocusNavigationDirection.Next) );
            }
        }

        #endregion
    }
}
