/*
 * Address-entry user control that checks the entered US street address with the SmartyStreets US
 * Street API and writes the standardized result back into its own properties. The host supplies
 * the credential pair and binds the address fields, which bind two-way by default so corrected
 * values flow back to the source. A command generated from VerifyAddress2Async is exposed through
 * VerifyAddressCommand. Running it validates the input, sends one lookup and, on success, replaces
 * the fields with the first candidate and stamps the address as verified. Each rejected input,
 * caught service error or empty result shows a message box and sets IsAddressVerified to false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.Input;
using System.Diagnostics;
using System.Threading.Tasks;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;
using MessageBoxOptions = System.Windows.MessageBoxOptions;
using SmartyStreets;
using SmartyStreets.USStreetApi;

namespace WelraBex.Controls
{
    /// <summary>
    /// Interaction logic for CogAddress.xaml
    /// </summary>
    public partial class CogAddress : UserControl
    {
        
        #region Dependency Properties
        
        /// <summary>
        /// Holds the command that starts verification. The constructor fills it with the generated
        /// command as a local value, and a later assignment or binding replaces it.
        /// </summary>
        public static readonly DependencyProperty VerifyAddressCommandProperty = DependencyProperty.Register(
            nameof(VerifyAddressCommand), 
            typeof(System.Windows.Input.ICommand), 
            typeof(CogAddress), 
            new PropertyMetadata(null));
        
        public System.Windows.Input.ICommand? VerifyAddressCommand 
        { 
            get => (System.Windows.Input.ICommand?)GetValue(VerifyAddressCommandProperty);
            set => SetValue(VerifyAddressCommandProperty, value);
        }
        
        
        /// <summary>
        /// AuthenticationId and AuthenticationToken are the credential pair passed to the client
        /// builder. If either is null or empty, verification stops before any request is made.
        /// </summary>
        public static readonly DependencyProperty AuthenticationIdProperty = DependencyProperty.Register(
            nameof(AuthenticationId), 
            typeof(string), 
            typeof(CogAddress), 
            new PropertyMetadata(null));
        
        public string? AuthenticationId 
        { 
            get => (string?)GetValue(AuthenticationIdProperty);
            set => SetValue(AuthenticationIdProperty, value);
        }
        
        
        public static readonly DependencyProperty AuthenticationTokenProperty = DependencyProperty.Register(
            nameof(AuthenticationToken), 
            typeof(string), 
            typeof(CogAddress), 
            new PropertyMetadata(null));
        
        public string? AuthenticationToken 
        { 
            get => (string?)GetValue(AuthenticationTokenProperty);
            set => SetValue(AuthenticationTokenProperty, value);
        }
        
        
        public static readonly DependencyProperty AddressDisplayProperty = DependencyProperty.Register(
            nameof(AddressDisplay), 
            typeof(string), 
            typeof(CogAddress), 
            new PropertyMetadata(null));
        
        public string? AddressDisplay 
        { 
            get => (string?)GetValue(AddressDisplayProperty);
            set => SetValue(AddressDisplayProperty, value);
        }
        
        
        /// <summary>
        /// Unlike the address fields, this is not registered to bind two-way by default, so a
        /// binding needs an explicit TwoWay mode for the value set during verification to reach its
        /// source. The default is false, not null.
        /// </summary>
        public static readonly DependencyProperty IsAddressVerifiedProperty = DependencyProperty.Register(
            nameof(IsAddressVerified), 
            typeof(bool?), 
            typeof(CogAddress), 
            new PropertyMetadata(false));
        
        public bool? IsAddressVerified 
        { 
            get => (bool?)GetValue(IsAddressVerifiedProperty);
            set => SetValue(IsAddressVerifiedProperty, value);
        }
        
        
        /// <summary>
        /// Set to the local DateTime.Now only on a fully successful verification; every failure
        /// path leaves it unchanged.
        /// </summary>
        public static readonly DependencyProperty AddressVerifiedDateProperty = DependencyProperty.Register(
            nameof(AddressVerifiedDate), 
            typeof(DateTime?), 
            typeof(CogAddress), 
            new FrameworkPropertyMetadata(null)
            {
                BindsTwoWayByDefault = true
            });
        
        public DateTime? AddressVerifiedDate 
        { 
            get => (DateTime?)GetValue(AddressVerifiedDateProperty);
            set => SetValue(AddressVerifiedDateProperty, value);
        }
        
        
        /// <summary>
        /// This and the four fields below are read into the lookup and overwritten with the
        /// standardized values on success, so their two-way default pushes those corrections back
        /// to the bound source.
        /// </summary>
        public static readonly DependencyProperty AddressLine1Property = DependencyProperty.Register(
            nameof(AddressLine1), 
            typeof(string), 
            typeof(CogAddress), 
            new FrameworkPropertyMetadata(null)
            {
                BindsTwoWayByDefault = true
            });
        
        public string? AddressLine1 
        { 
            get => (string?)GetValue(AddressLine1Property);
            set => SetValue(AddressLine1Property, value);
        }
        
        
        public static readonly DependencyProperty AddressLine2Property = DependencyProperty.Register(
            nameof(AddressLine2), 
            typeof(string), 
            typeof(CogAddress), 
            new FrameworkPropertyMetadata(null)
            {
                BindsTwoWayByDefault = true
            });
        
        public string? AddressLine2 
        { 
            get => (string?)GetValue(AddressLine2Property);
            set => SetValue(AddressLine2Property, value);
        }
        
        
        public static readonly DependencyProperty CityProperty = DependencyProperty.Register(
            nameof(City), 
            typeof(string), 
            typeof(CogAddress), 
            new FrameworkPropertyMetadata(null)
            {
                BindsTwoWayByDefault = true
            });
        
        public string? City 
        { 
            get => (string?)GetValue(CityProperty);
            set => SetValue(CityProperty, value);
        }
        
        
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register(
            nameof(State), 
            typeof(string), 
            typeof(CogAddress), 
            new FrameworkPropertyMetadata(null)
            {
                BindsTwoWayByDefault = true
            });
        
        public string? State 
        { 
            get => (string?)GetValue(StateProperty);
            set => SetValue(StateProperty, value);
        }
        
        
        public static readonly DependencyProperty ZipCodeProperty = DependencyProperty.Register(
            nameof(ZipCode), 
            typeof(string), 
            typeof(CogAddress), 
            new FrameworkPropertyMetadata(null)
            {
                BindsTwoWayByDefault = true
            });
        
        public string? ZipCode 
        { 
            get => (string?)GetValue(ZipCodeProperty);
            set => SetValue(ZipCodeProperty, value);
        }
        
        #endregion

        #region Constructors

        public CogAddress()
        {
            InitializeComponent();
            // The RelayCommand attribute on VerifyAddress2Async generates VerifyAddress2Command,
            // dropping the Async suffix. As an async command it by default cannot start again
            // while a run is still in progress.
            VerifyAddressCommand = VerifyAddress2Command;
        }

        #endregion
        
        [RelayCommand]
        private async Task VerifyAddress2Async()
        {
            // Owner for the message boxes: the window containing this control, else the
            // application's main window. Both can be null, for example before the control has been
            // placed in a window.
            Window? currentWindow = Window.GetWindow(this) ?? Application.Current?.MainWindow;
            
            if (String.IsNullOrEmpty(AddressLine1))
            {
                IsAddressVerified = false;
                WpfMessageBox.Show(currentWindow,
                                   "Missing address line 1. Please enter a value for address line 1",
                                   "Missing address line 1",
                                   MessageBoxButton.OK,
                                   MessageBoxImage.Exclamation);
                return;
            }

            // Checked before the client is built, because the builder takes both values.
            // UseShellExecute below lets the operating system open the sign-up address with its
            // default handler.
            if (string.IsNullOrEmpty(AuthenticationId) || string.IsNullOrEmpty(AuthenticationToken))
            {
                WpfMessageBox.Show(currentWindow,
                                   "Missing SmartyStreets credentials, please sign up for a SmartyStreets account.",
                                   "Missing credentials",
                                   MessageBoxButton.OK,
                                   MessageBoxImage.Error);
                Process.Start(new ProcessStartInfo("https://smartystreets.com") { UseShellExecute = true });
                IsAddressVerified = false;
                return;
            }

            // A new client is built on every run from the current credentials, so changed
            // credentials take effect on the next verification.
            var client = new ClientBuilder(AuthenticationId, AuthenticationToken).BuildUsStreetApiClient();

            // Maps the control's fields onto the lookup, with AddressLine1 going to Street and
            // AddressLine2 to Street2.
            var verifyAddress = new Lookup
            {
                State = State,
                City = City,
                Street = AddressLine1,
                Street2 = AddressLine2,
                ZipCode = ZipCode
            };

            try
            {
                // SendAsync fills verifyAddress.Result in place rather than returning the
                // candidates, which is why the lookup object is read after the await.
                await client.SendAsync(verifyAddress);

            }
            catch (SmartyException ex)
            {
                // Service and I/O failures get the same message, with the exception handed to the
                // box. Exceptions of any other type are not caught here and propagate out of this
                // method.
                WpfMessageBox.Show(currentWindow,
                                   "There was an issue verifying the address.",
                                   "Address Verify",
                                   MessageBoxButton.OK,
                                   MessageBoxImage.Error,
                                   MessageBoxResult.None,
                                   MessageBoxOptions.None,
                                   0,
                                   ex);
                IsAddressVerified = false;
                return;
            }
            catch(IOException ex)
            {
                WpfMessageBox.Show(currentWindow,
                                   "There was an issue verifying the address.",
                                   "Address Verify",
                                   MessageBoxButton.OK,
                                   MessageBoxImage.Error,
                                   MessageBoxResult.None,
                                   MessageBoxOptions.None,
                                   0,
                                   ex);
                IsAddressVerified = false;
                return;
            }

            // An empty list means the service found no match for the input.
            List<Candidate> CandidateList = verifyAddress.Result;

            if (CandidateList.Count == 0)
            {
                WpfMessageBox.Show(currentWindow,
                                   "The address is not valid.",
                                   "Address Verify",
                                   MessageBoxButton.OK,
                                   MessageBoxImage.Error);
                IsAddressVerified = false;
                return;
            }

            // Only the first candidate is used even when several are returned. The delivery lines
            // are copied before the Components check, so they change even if that check returns
            // early.
            var VerifiedAddress = CandidateList[0];
            AddressLine1 = VerifiedAddress.DeliveryLine1;
            AddressLine2 = VerifiedAddress.DeliveryLine2;

            // With no components, the method ends with City, State and ZipCode as entered and with
            // IsAddressVerified and AddressVerifiedDate at their earlier values. No message is
            // shown in this case.
            if (VerifiedAddress.Components is null)
            {
                return;
            }

            City = VerifiedAddress.Components.CityName;
            State = VerifiedAddress.Components.State;
            ZipCode = VerifiedAddress.Components.ZipCode;

            // Appends the add-on code when one is present. For example, ZipCode 12345 with
            // Plus4Code 6789 becomes 12345-6789; otherwise ZipCode stays as the component value.
            if(!String.IsNullOrEmpty(VerifiedAddress.Components.Plus4Code))
            {
                ZipCode = ZipCode + "-" + VerifiedAddress.Components.Plus4Code;
            }

            // Reached only when a candidate with components came back.
            IsAddressVerified = true;
            AddressVerifiedDate = DateTime.Now;
        }
    }
}
