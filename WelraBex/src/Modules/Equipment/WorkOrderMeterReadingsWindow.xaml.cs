/*
 * Code-behind for a dialog that collects the closing meter readings and completion date/time for a
 * work order. Callers set the dependency properties before showing the window. Save runs its
 * checks in a fixed order; the first one that fails shows a warning box and leaves the window
 * open. Only when every check passes does Save set DialogResult to true and close the window.
 * Cancel sets DialogResult to false and closes without any checks.
 */
using System;
using System.Windows;
using CogUiFramework.CogUiBase.CogWindow;
using Color=System.Windows.Media.Color;
using Colors=System.Windows.Media.Colors;
using CogUiFramework.CogUiBase.WpfMessageBox;

namespace WelraBex.Modules.Equipment
{
    public partial class WorkOrderMeterReadingsWindow
    {

        #region Dependency Properties

        /// <summary>
        /// Registered with no default value, so it reads null until it is set; the shown checks
        /// never read it.
        /// </summary>
        public static readonly DependencyProperty EquNbrProperty =
            DependencyProperty.Register("EquNbr", typeof(string), typeof(WorkOrderMeterReadingsWindow));

        public string EquNbr
        {
            get { return (string)GetValue(EquNbrProperty); }
            set { SetValue(EquNbrProperty, value); }
        }

        /// <summary>
        /// Nullable: when it is null, the lifted comparison in Save_Click is false, so the
        /// date-order check passes.
        /// </summary>
        public static readonly DependencyProperty WoDateProperty =
            DependencyProperty.Register("WoDate", typeof(DateTime?), typeof(WorkOrderMeterReadingsWindow));

        public DateTime? WoDate
        {
            get { return (DateTime?)GetValue(WoDateProperty); }
            set { SetValue(WoDateProperty, value); }
        }

        /// <summary>
        /// Non-nullable with no default, so it reads DateTime.MinValue until set; then any non-null
        /// WoDate is later than it and Save rejects it.
        /// </summary>
        public static readonly DependencyProperty CloseDateProperty =
            DependencyProperty.Register("CloseDate", typeof(DateTime), typeof(WorkOrderMeterReadingsWindow));

        public DateTime CloseDate
        {
            get { return (DateTime)GetValue(CloseDateProperty); }
            set { SetValue(CloseDateProperty, value); }
        }

        /// <summary>
        /// Defaults to false, so a closing miles reading is only demanded after a caller turns this
        /// on.
        /// </summary>
        public static readonly DependencyProperty NeedsMilesProperty =
            DependencyProperty.Register("NeedsMiles", typeof(bool), typeof(WorkOrderMeterReadingsWindow), new PropertyMetadata(false));

        public bool NeedsMiles
        {
            get { return (bool)GetValue(NeedsMilesProperty); }
            set { SetValue(NeedsMilesProperty, value); }
        }

        public static readonly DependencyProperty CurrentMilesProperty =
            DependencyProperty.Register("CurrentMiles", typeof(decimal?), typeof(WorkOrderMeterReadingsWindow));

        public decimal? CurrentMiles
        {
            get { return (decimal?)GetValue(CurrentMilesProperty); }
            set { SetValue(CurrentMilesProperty, value); }
        }

        /// <summary>
        /// A null value means no reading was entered, which Save rejects when NeedsMiles is true.
        /// </summary>
        public static readonly DependencyProperty ClosingMilesProperty =
    DependencyProperty.Register("ClosingMiles", typeof(decimal?), typeof(WorkOrderMeterReadingsWindow));

        public decimal? ClosingMiles
        {
            get { return (decimal?)GetValue(ClosingMilesProperty); }
            set { SetValue(ClosingMilesProperty, value); }
        }

        /// <summary>
        /// Defaults to false, so ClosingHours is only required once a caller sets this.
        /// </summary>
        public static readonly DependencyProperty NeedsHoursProperty =
    DependencyProperty.Register("NeedsHours", typeof(bool), typeof(WorkOrderMeterReadingsWindow), new PropertyMetadata(false));

        public bool NeedsHours
        {
            get { return (bool)GetValue(NeedsHoursProperty); }
            set { SetValue(NeedsHoursProperty, value); }
        }

        public static readonly DependencyProperty CurrentHoursProperty =
            DependencyProperty.Register("CurrentHours", typeof(decimal?), typeof(WorkOrderMeterReadingsWindow));

        public decimal? CurrentHours
        {
            get { return (decimal?)GetValue(CurrentHoursProperty); }
            set { SetValue(CurrentHoursProperty, value); }
        }

        public static readonly DependencyProperty ClosingHoursProperty =
            DependencyProperty.Register("ClosingHours", typeof(decimal?), typeof(WorkOrderMeterReadingsWindow));

        public decimal? ClosingHours
        {
            get { return (decimal?)GetValue(ClosingHoursProperty); }
            set { SetValue(ClosingHoursProperty, value); }
        }

        /// <summary>
        /// When true, Save also refuses a completion date/time later than the current local time.
        /// </summary>
        public static readonly DependencyProperty HasPmsProperty =
            DependencyProperty.Register("HasPms", typeof(bool), typeof(WorkOrderMeterReadingsWindow), new PropertyMetadata(false));

        public bool HasPms
        {
            get { return (bool)GetValue(HasPmsProperty); }
            set { SetValue(HasPmsProperty, value); }
        }
        #endregion

        public WorkOrderMeterReadingsWindow() : base(null)
        {
            // Loads the window's markup before any of its handlers can run.
            InitializeComponent();

        }


        #region Form Level Events

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // For example, with WoDate 10:00 and CloseDate 09:30 on the same day, the check fails
            // and Save stops here.
            if (WoDate > CloseDate)
            {
                WpfMessageBox.Show(
                    this, //ownerWindow: this,
                    "The completion date/time must be on or after the date of the work order.",
                    "Invalid Completion Date/Time",
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);

                return;
            }

            // The check compares against DateTime.Now, local clock time, as a plain value, so it
            // ignores the Kind of CloseDate.
            if (HasPms && CloseDate > DateTime.Now)
            {
                WpfMessageBox.Show(
                    this, //ownerWindow: this,
                    "The completion date/time cannot be in the future.",
                    "Invalid Completion Date/Time",
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);

                return;
            }

            // The hours check runs before the miles check. When both readings are missing, only
            // the hours message appears on this click.
            if (NeedsHours == true)
            {
                if (ClosingHours == null) {

                    WpfMessageBox.Show(
                        this, //ownerWindow: this,
                        "Enter a value for the hours meter at the time of completing the work order.",
                        "Hours Required",
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);

                    return;
                }
            }

            if (NeedsMiles == true)
            {
                if (ClosingMiles == null)
                {

                    WpfMessageBox.Show(
                        this, //ownerWindow: this,
                        "Enter a value for the miles meter at the time of completing the work order.",
                        "Miles Required",
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);

                    return;
                }
            }

            // This line is reached only when every earlier check has passed.
            DialogResult = true;

            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel skips all validation, so it can close even when the entered values are
            // invalid.
            DialogResult = false;

            Close();
        }

        #endregion
    }
}
