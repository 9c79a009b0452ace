/*
 * Record navigation bar control that exposes first, last, next and previous commands, plus a
 * record count and current position, as dependency properties for its markup to bind to. The
 * code-behind holds no navigation logic. Moving between records is done by whatever commands the
 * host assigns, and TotalRecords and CurrentPosition change only when set from outside.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WelraBex.Controls
{
    /// <summary>
    /// Interaction logic for CogGridNavigator.xaml
    /// </summary>
    public partial class CogGridNavigator : UserControl
    {
        #region Dependency Properties

        /// <summary>
        /// All four commands default to null and are registered without two-way binding. When one
        /// is left unassigned, that navigation action has no command to run.
        /// </summary>
        public static readonly DependencyProperty FirstCommandProperty = DependencyProperty.Register(
            nameof(FirstCommand), 
            typeof(ICommand), 
            typeof(CogGridNavigator), 
            new PropertyMetadata(null));
        
        public ICommand? FirstCommand 
        { 
            get => (ICommand?)GetValue(FirstCommandProperty);
            set => SetValue(FirstCommandProperty, value);
        }
        
        
        public static readonly DependencyProperty LastCommandProperty = DependencyProperty.Register(
            nameof(LastCommand), 
            typeof(ICommand), 
            typeof(CogGridNavigator), 
            new PropertyMetadata(null));
        
        public ICommand? LastCommand 
        { 
            get => (ICommand?)GetValue(LastCommandProperty);
            set => SetValue(LastCommandProperty, value);
        }
        
        
        public static readonly DependencyProperty NextCommandProperty = DependencyProperty.Register(
            nameof(NextCommand), 
            typeof(ICommand), 
            typeof(CogGridNavigator), 
            new PropertyMetadata(null));
        
        public ICommand? NextCommand 
        { 
            get => (ICommand?)GetValue(NextCommandProperty);
            set => SetValue(NextCommandProperty, value);
        }
        
        
        public static readonly DependencyProperty PreviousCommandProperty = DependencyProperty.Register(
            nameof(PreviousCommand), 
            typeof(ICommand), 
            typeof(CogGridNavigator), 
            new PropertyMetadata(null));
        
        public ICommand? PreviousCommand 
        { 
            get => (ICommand?)GetValue(PreviousCommandProperty);
            set => SetValue(PreviousCommandProperty, value);
        }
        
        
        /// <summary>
        /// Plain int metadata with no coercion or validation, so negative values, or a position
        /// past the count, are stored as given.
        /// </summary>
        public static readonly DependencyProperty TotalRecordsProperty = DependencyProperty.Register(
            nameof(TotalRecords), 
            typeof(int), 
            typeof(CogGridNavigator), 
            new PropertyMetadata(0));
        
        public int TotalRecords 
        { 
            get => (int)GetValue(TotalRecordsProperty);
            set => SetValue(TotalRecordsProperty, value);
        }
        
        
        /// <summary>
        /// The default of -1 differs from any non-negative position, so an unbound navigator starts
        /// with a position outside the range 0 to TotalRecords, whose default is 0.
        /// </summary>
        public static readonly DependencyProperty CurrentPositionProperty = DependencyProperty.Register(
            nameof(CurrentPosition), 
            typeof(int), 
            typeof(CogGridNavigator), 
            new PropertyMetadata(-1));
        
        public int CurrentPosition 
        { 
            get => (int)GetValue(CurrentPositionProperty);
            set => SetValue(CurrentPositionProperty, value);
        }
        
        #endregion

        #region Constructors

        /// <summary>
        /// Only loads the markup; unlike CogAddress, the constructor assigns no command itself.
        /// </summary>
        public CogGridNavigator()
        {
            InitializeComponent();
        }
        #endregion
    }
}
