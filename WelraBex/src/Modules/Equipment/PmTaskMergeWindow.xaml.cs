/*
 * Dialog for choosing the PM task that another task is merged into. The caller supplies PmTaskList
 * and PmTaskToMerge through dependency properties, and the user's pick lands in SelectedPmTask. OK
 * closes the dialog with a true result only when a task is selected; otherwise it warns and stays
 * open.
 */
using System.Collections.Generic;
using System.Windows;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Galteza.Data.Tables;

namespace WelraBex.Modules.Equipment
{
    /// <summary>
    /// Interaction logic for PmTaskMergeWindow.xaml
    /// </summary>
    public partial class PmTaskMergeWindow : CogBaseWindow
    {
        public ICollection<PmTask>? PmTaskList
        {
            // The "as" cast yields null instead of throwing if the stored value is not a
            // collection of PmTask.
            get => GetValue(PmTaskListProperty) as ICollection<PmTask>;
            set => SetValue(PmTaskListProperty, value);
        }
        public PmTask? SelectedPmTask
        {
            get => GetValue(SelectedPmTaskProperty) as PmTask;
            set => SetValue(SelectedPmTaskProperty, value);
        }

        public PmTask? PmTaskToMerge
        {
            get => GetValue(PmTaskToMergeProperty) as PmTask;
            set => SetValue(PmTaskToMergeProperty, value);
        }

        /// <summary>
        /// All three properties register with a null default, so they read null until the caller or
        /// a binding sets them.
        /// </summary>
        public static readonly DependencyProperty PmTaskListProperty = DependencyProperty.Register(nameof(PmTaskList), typeof(ICollection<PmTask>), typeof(PmTaskMergeWindow), new PropertyMetadata(null));
        public static readonly DependencyProperty SelectedPmTaskProperty = DependencyProperty.Register(nameof(SelectedPmTask), typeof(PmTask), typeof(PmTaskMergeWindow), new PropertyMetadata(null));
        public static readonly DependencyProperty PmTaskToMergeProperty = DependencyProperty.Register(nameof(PmTaskToMerge), typeof(PmTask), typeof(PmTaskMergeWindow), new PropertyMetadata(null));

        public PmTaskMergeWindow() => InitializeComponent();

        private void ButtonOk_OnClick(object sender, RoutedEventArgs e)
        {
            if (SelectedPmTask == null)
            {
                // If PmTaskToMerge is null, the interpolation inserts nothing and the message
                // reads "merge  into."
                WpfMessageBox.Show(this, $"Choose a task to merge {this.PmTaskToMerge?.DisplayName} into.", "Selection Required", MessageBoxButton.OK, MessageBoxImage.Warning);
                return; // keep DialogResult unset so window stays open for user to make a selection
            }
            // Setting DialogResult on a window opened with ShowDialog closes it, and ShowDialog
            // then returns true.
            DialogResult = true;
        }
    }
}
