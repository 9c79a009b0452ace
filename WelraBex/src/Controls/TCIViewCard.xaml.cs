/*
 * Shows one time card item as a card whose background color and text follow the item's status and
 * display name. Setting Item runs OnItemChanged, which recomputes BackgroundColor through
 * SetBackground and sets DisplayText; both are dependency properties that the view reads. The
 * constructor also calls SetBackground, giving the neutral gray before any item arrives.
 */
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using System.Windows;
using System.Windows.Media;

namespace WelraBex.Controls
{

    /// <summary>
    /// Interaction logic for TCIViewCard.xaml
    /// This class drives the controls on the TCIViewCard Control
    /// </summary>
    public partial class TCIViewCard
    {
        #region Dependency Properties
        public static readonly DependencyProperty ItemProperty = DependencyProperty.Register(
            "Item",
            typeof(TimeCardItem),
            typeof(TCIViewCard),
            new UIPropertyMetadata(null, OnItemChanged));

        /// <summary>
        /// Footer defaults to the text "0", and its change callback, OnFooterChanged, is empty, so
        /// setting Footer runs no code in this class.
        /// </summary>
        public static readonly DependencyProperty FooterProperty = DependencyProperty.Register(
            "Footer",
            typeof(string),
            typeof(TCIViewCard),
            new UIPropertyMetadata("0", OnFooterChanged));

        public static readonly DependencyProperty BackgroundColorProperty = DependencyProperty.Register(
            "BackgroundColor",
            typeof(SolidColorBrush),
            typeof(TCIViewCard),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty DisplayTextProperty = DependencyProperty.Register(
            "DisplayText",
            typeof(string),
            typeof(TCIViewCard),
            new UIPropertyMetadata(string.Empty));
        #endregion

        #region Public Members
        public TimeCardItem Item
        {
            get => (TimeCardItem)GetValue(ItemProperty);
            set => SetValue(ItemProperty, value);
        }

        public string Footer
        {
            get => (string)GetValue(FooterProperty);
            set => SetValue(FooterProperty, value);
        }

        /// <summary>
        /// BackgroundColor and DisplayText are dependency properties, so the XAML bindings see
        /// later changes made in OnItemChanged.
        /// </summary>
        public SolidColorBrush BackgroundColor
        {
            get => (SolidColorBrush)GetValue(BackgroundColorProperty);
            set => SetValue(BackgroundColorProperty, value);
        }

        public string DisplayText
        {
            get => (string)GetValue(DisplayTextProperty);
            set => SetValue(DisplayTextProperty, value);
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="TCIViewCard"/> class.
        /// </summary>
        public TCIViewCard()
        {
            InitializeComponent();
            // Item still holds its null default here, so SetBackground returns the gray fallback
            // brush.
            BackgroundColor = SetBackground();
        }
        #endregion

        #region Private Methods
        private static void OnFooterChanged(object? sender, DependencyPropertyChangedEventArgs e)
        { }

        private static void OnItemChanged(object? sender, DependencyPropertyChangedEventArgs e)
        {
            // Returns early when Item is set to null, so the card keeps the color and text of the
            // previous item.
            if (sender is not TCIViewCard card || card.Item == null) return;
            card.BackgroundColor = card.SetBackground();
            // An item with a null or empty DisplayName shows "Not Active".
            card.DisplayText = !string.IsNullOrEmpty(card.Item.DisplayName) ? card.Item.DisplayName : "Not Active";
        }

        /// <summary>
        /// Sets the color of the background based on the Time Card Status of the Item.
        /// </summary>
        /// <returns>Brush.</returns>

        private SolidColorBrush SetBackground()
        {
            // Returns the brush instead of assigning it; the caller stores it in BackgroundColor.
            // The four known statuses map to brushes looked up by key in the application
            // resources, where a missing key yields null; a null Item or any other status gives a
            // new gray brush with RGB 202, 202, 202. Example: a Pending item gets
            // PendingColorBrush.
            return Item?.TimecardStatus switch
            {
                TimecardItemStatusTypes.Accepted => (SolidColorBrush)Application.Current.Resources["ApproveColorBrush"],
                TimecardItemStatusTypes.Pending => (SolidColorBrush)Application.Current.Resources["PendingColorBrush"],
                TimecardItemStatusTypes.Imported => (SolidColorBrush)Application.Current.Resources["ImportedColorBrush"],
                TimecardItemStatusTypes.Rejected => (SolidColorBrush)Application.Current.Resources["RejectedColorBrush"],
                _ => new SolidColorBrush(Color.FromRgb(202, 202, 202)),
            };
        }
        #endregion
    }
}
