/*
 * Pushes theme-dependent values into the application-wide resource dictionary so XAML can pick
 * them up by key. ChangeTheme first recomputes layout sizes from the system message font size.
 * Then, for a recognized theme name, it writes fixed status colors and copies theme brushes, found
 * by ThemeKey lookups or taken from SystemColors, into the CogMenuItem* keys for defaulted, hover,
 * pressed and checked states. SetThemeFontSize registers SystemFonts-based font settings with
 * SfSkinManager for the same thirteen theme names ChangeTheme switches on. GetColorFromHexString
 * is a standalone parser that turns color text into a Color and falls back to transparent.
 */
using System;
using System.Security;
using System.Windows;
using System.Windows.Media;
using Syncfusion.SfSkinManager;

using Syncfusion.Themes.MaterialDark.WPF;
using Syncfusion.Themes.MaterialDarkBlue.WPF;
using Syncfusion.Themes.MaterialLight.WPF;
using Syncfusion.Themes.MaterialLightBlue.WPF;
using Syncfusion.Themes.Office2019Black.WPF;
using Syncfusion.Themes.Office2019Colorful.WPF;
using Syncfusion.Themes.Office2019DarkGray.WPF;
using Syncfusion.Themes.Office2019HighContrast.WPF;
using Syncfusion.Themes.Office2019HighContrastWhite.WPF;
using Syncfusion.Themes.Office2019White.WPF;
using Syncfusion.Themes.SystemTheme.WPF;
using Syncfusion.Themes.Windows11Dark.WPF;
using Syncfusion.Themes.Windows11Light.WPF;

namespace CogUiFramework.CogUiBase.CogWindow
{
    //https://help.syncfusion.com/wpf/skins-and-themes/get-started

    public partial class CogTheme
    {

        /// <summary>
        /// Default VisualStyles value, Office2019Colorful. It is a mutable static shared by all
        /// callers; ChangeTheme neither reads nor writes it, so code that switches themes sets it
        /// itself if anything relies on it staying current.
        /// </summary>
        public static VisualStyles CurrentTheme { get; set; } = VisualStyles.Office2019Colorful;
        /// <summary>
        /// String form of the default theme, equal to the Office2019Colorful case label in
        /// ChangeTheme and to nameof(VisualStyles.Office2019Colorful), so it can be passed straight
        /// to ChangeTheme. It is stored apart from CurrentTheme and nothing here keeps the two in
        /// step.
        /// </summary>
        public static string CurrentThemeName { get; set; } = "Office2019Colorful";


        /// <summary>
        /// Being a const, code in other assemblies that reads this keeps the old value until those
        /// assemblies are rebuilt.
        /// </summary>
        public const int WindowCornerRadius = 5;
       

        /// <summary>
        /// Refreshes theme-related entries in Application.Current.Resources for the given theme
        /// name, so it needs a running WPF Application. Brush lookups succeed only if the named
        /// theme's resources are reachable from the application; otherwise they yield null. Entries
        /// are replaced in place, so elements using DynamicResource pick up the new values, while
        /// StaticResource references keep what they resolved earlier.
        /// </summary>
        public static void ChangeTheme(string themeType)
        {
            // Every size below is derived from the Windows message font size, a double, so grid,
            // text box and title bar minimums grow with the user's system font setting.
            var fontSize = SystemFonts.MessageFontSize;

            // Row minimums add fixed padding to the font size: with a font size of 12, header rows
            // get 23 and grid rows get 20. The results stay doubles, which matches the type of WPF
            // Height and MinHeight properties.
            Application.Current.Resources["MinHeaderRowHeight"] = fontSize + 11;
            Application.Current.Resources["MinSfGridRowHeight"] = fontSize + 8;
            // Doubles the font size before adding the same 11 of padding as a single header row:
            // 12 * 2 + 11 = 35 for a font size of 12.
            Application.Current.Resources["MinHeaderRowHeightTwoLine"] = fontSize * 2 + 11;
            // Uses the same font size + 11 as MinHeaderRowHeight and MinTextBoxHeight, so these
            // three keys always hold equal values; changing one formula alone makes them drift
            // apart.
            Application.Current.Resources["MinTextBoxHeightMultiColumnDropDown"] = fontSize + 11;

            Application.Current.Resources["MinTextBoxHeight"] = fontSize + 11;

            // Math.Max puts a floor of 30 under the title bar: a font size of 12 gives 12 + 14 =
            // 26, so 30 is used, while 20 gives 34. The int 30 is promoted, so the stored value is
            // a double either way.
            Application.Current.Resources["WindowTitleBarHeight"] = Math.Max(30, fontSize + 14);



            // The size entries above are written before this check, so even a null or empty name
            // refreshes them; only the color and brush entries are skipped, and they keep whatever
            // values an earlier call stored.
            if (string.IsNullOrEmpty(themeType))
            {
                return;
            }

            // Matching is an exact, case-sensitive string comparison, so "materialdark" or a name
            // with extra spaces falls through to the default branch. The labels equal the
            // VisualStyles member names, so nameof(VisualStyles.X) or CurrentThemeName can be
            // passed directly.
            switch (themeType)
            {
                // Each Syncfusion case follows the same three steps: write fixed colors, look up
                // theme brushes by ThemeKey, then copy those brushes into the CogMenuItem* keys.
                // The color entries are Color structs, not brushes, so anything painting with them
                // has to wrap them in a brush.
                case "MaterialDark":

                    // Color.FromRgb makes each color fully opaque. ApproveColor, RejectedColor,
                    // PendingColor and ImportedColor are written only by MaterialDark,
                    // MaterialDarkBlue, Office2019Black, Office2019HighContrast and Windows11Dark;
                    // every other case leaves those four keys as they were, so after a switch to a
                    // light theme they still hold these values.
                    Application.Current.Resources["WarningColor"] = Color.FromRgb(0x8A, 0xD4, 0x00); // Darken the Chartreuse color;
                    Application.Current.Resources["ErrorColor"] = Color.FromRgb(0xBE, 0x00, 0x00);//Darken the red color
                    Application.Current.Resources["NeutralColor"] = Color.FromRgb(0x00, 0x00, 0xC8);
                    Application.Current.Resources["IconBaseColor"] = Color.FromRgb(0xE0, 0xE0, 0xE0);
                    Application.Current.Resources["ApproveColor"] = Color.FromRgb(0x05, 0x87, 0x13);
                    Application.Current.Resources["RejectedColor"] = Color.FromRgb(0xA5, 0x0F, 0x0F);
                    Application.Current.Resources["PendingColor"] = Color.FromRgb(0x58, 0x5A, 0xF5);
                    Application.Current.Resources["ImportedColor"] = Color.FromRgb(0x04, 0x4B, 0x0B);

                    // A ThemeKey pairs a skin helper type with a resource key name, so one key
                    // name can resolve to a different brush per theme. TryFindResource returns
                    // null rather than throwing when nothing matches, and the as cast also yields
                    // null for a resource that is not a SolidColorBrush; in either case null is
                    // what gets stored below.
                    var materialDarkSecondaryHoverBackgroundKey = new ThemeKey { Theme = typeof(MaterialDarkSkinHelper), Key = "SecondaryHoverBackground" };
                    var materialDarkSecondaryHoverBackground = Application.Current.TryFindResource(materialDarkSecondaryHoverBackgroundKey) as SolidColorBrush;

                    // Asks for the same SecondaryHoverBackground key as the lookup above, so both
                    // variables hold the same brush, and the defaulted border, hover background
                    // and hover border all end up with one brush in this theme.
                    var materialDarkSecondaryHoverBackground2Key = new ThemeKey { Theme = typeof(MaterialDarkSkinHelper), Key = "SecondaryHoverBackground" };
                    var materialDarkSecondaryHoverBackground2 = Application.Current.TryFindResource(materialDarkSecondaryHoverBackground2Key) as SolidColorBrush;

                    // The hover text uses the plain SecondaryForeground key, whereas the
                    // Office2019 and Windows11 cases use SecondaryForegroundHovered.
                    var materialDarkSecondaryForegroundKey = new ThemeKey { Theme = typeof(MaterialDarkSkinHelper), Key = "SecondaryForeground" };
                    var materialDarkSecondaryForeground = Application.Current.TryFindResource(materialDarkSecondaryForegroundKey) as SolidColorBrush;

                    var materialDarkPrimaryForegroundKey = new ThemeKey { Theme = typeof(MaterialDarkSkinHelper), Key = "PrimaryForeground" };
                    var materialDarkPrimaryForeground = Application.Current.TryFindResource(materialDarkPrimaryForegroundKey) as SolidColorBrush;


                    // PrimaryDark serves both the pressed and the checked state below, for
                    // background and border alike, paired with PrimaryForeground for text, so
                    // pressed and checked items look identical in the Material themes.
                    var materialDarkPrimaryDarkKey = new ThemeKey { Theme = typeof(MaterialDarkSkinHelper), Key = "PrimaryDark" };
                    var materialDarkPrimaryDark = Application.Current.TryFindResource(materialDarkPrimaryDarkKey) as SolidColorBrush;


                    // Ten CogMenuItem* keys are overwritten in each recognized case: one defaulted
                    // border plus background, border and foreground for hover, pressed and
                    // checked. The default branch does not touch them, so an unknown name keeps
                    // the last theme's menu brushes.
                    Application.Current.Resources["CogMenuItemDefaultedBorderBrush"] = materialDarkSecondaryHoverBackground;

                    // Background and border share one brush on hover, so the hover border is
                    // indistinguishable from the hover fill here; the Office2019 cases take the
                    // border from SecondaryBorderHovered instead.
                    Application.Current.Resources["CogMenuItemMouseBackgroundBrush"] = materialDarkSecondaryHoverBackground2;
                    Application.Current.Resources["CogMenuItemMouseBorderBrush"] = materialDarkSecondaryHoverBackground2;
                    Application.Current.Resources["CogMenuItemMouseForegroundBrush"] = materialDarkSecondaryForeground;//Mouse Hover


                    Application.Current.Resources["CogMenuItemPressedBackgroundBrush"] = materialDarkPrimaryDark;
                    Application.Current.Resources["CogMenuItemPressedBorderBrush"] = materialDarkPrimaryDark;
                    Application.Current.Resources["CogMenuItemPressedForegroundBrush"] = materialDarkPrimaryForeground;//Mouse Pressed

                    Application.Current.Resources["CogMenuItemCheckedBackgroundBrush"] = materialDarkPrimaryDark;
                    Application.Current.Resources["CogMenuItemCheckedBorderBrush"] = materialDarkPrimaryDark;
                    Application.Current.Resources["CogMenuItemCheckedForegroundBrush"] = materialDarkPrimaryForeground;



                    break;
                // Same keys and menu mapping as MaterialDark, resolved through
                // MaterialDarkBlueSkinHelper. The fixed colors match MaterialDark's in every entry
                // except WarningColor.
                case "MaterialDarkBlue":

                    Application.Current.Resources["WarningColor"] = Color.FromRgb(0xEB, 0xEB, 0x00);
                    Application.Current.Resources["ErrorColor"] = Color.FromRgb(0xBE, 0x00, 0x00);
                    Application.Current.Resources["NeutralColor"] = Color.FromRgb(0x00, 0x00, 0xC8);
                    Application.Current.Resources["IconBaseColor"] = Color.FromRgb(0xE0, 0xE0, 0xE0);
                    Application.Current.Resources["ApproveColor"] = Color.FromRgb(0x05, 0x87, 0x13);
                    Application.Current.Resources["RejectedColor"] = Color.FromRgb(0xA5, 0x0F, 0x0F);
                    Application.Current.Resources["PendingColor"] = Color.FromRgb(0x58, 0x5A, 0xF5);
                    Application.Current.Resources["ImportedColor"] = Color.FromRgb(0x04, 0x4B, 0x0B);

                    // The helper type is the only thing separating these keys from MaterialDark's,
                    // so it has to match the case label when a block is copied for a new theme.
                    var materialDarkBlueSecondaryHoverBackgroundKey = new ThemeKey { Theme = typeof(MaterialDarkBlueSkinHelper), Key = "SecondaryHoverBackground" };
                    var materialDarkBlueSecondaryHoverBackground = Application.Current.TryFindResource(materialDarkBlueSecondaryHoverBackgroundKey) as SolidColorBrush;

                    // Again the same key as the lookup before it, giving one shared brush for
                    // defaulted border, hover background and hover border.
                    var materialDarkBlueSecondaryHoverBackground2Key = new ThemeKey { Theme = typeof(MaterialDarkBlueSkinHelper), Key = "SecondaryHoverBackground" };
                    var materialDarkBlueSecondaryHoverBackground2 = Application.Current.TryFindResource(materialDarkBlueSecondaryHoverBackground2Key) as SolidColorBrush;

                    var materialDarkBlueSecondaryForegroundKey = new ThemeKey { Theme = typeof(MaterialDarkBlueSkinHelper), Key = "SecondaryForeground" };
                    var materialDarkBlueSecondaryForeground = Application.Current.TryFindResource(materialDarkBlueSecondaryForegroundKey) as SolidColorBrush;

                    var materialDarkBluePrimaryForegroundKey = new ThemeKey { Theme = typeof(MaterialDarkBlueSkinHelper), Key = "PrimaryForeground" };
                    var materialDarkBluePrimaryForeground = Application.Current.TryFindResource(materialDarkBluePrimaryForegroundKey) as SolidColorBrush;


                    var materialDarkBluePrimaryDarkKey = new ThemeKey { Theme = typeof(MaterialDarkBlueSkinHelper), Key = "PrimaryDark" };
                    var materialDarkBluePrimaryDark = Application.Current.TryFindResource(materialDarkBluePrimaryDarkKey) as SolidColorBrush;


                    Application.Current.Resources["CogMenuItemDefaultedBorderBrush"] = materialDarkBlueSecondaryHoverBackground;

                    Application.Current.Resources["CogMenuItemMouseBackgroundBrush"] = materialDarkBlueSecondaryHoverBackground2;
                    Application.Current.Resources["CogMenuItemMouseBorderBrush"] = materialDarkBlueSecondaryHoverBackground2;
                    Application.Current.Resources["CogMenuItemMouseForegroundBrush"] = materialDarkBlueSecondaryForeground;//Mouse Hover


                    Application.Current.Resources["CogMenuItemPressedBackgroundBrush"] = materialDarkBluePrimaryDark;
                    Application.Current.Resources["CogMenuItemPressedBorderBrush"] = materialDarkBluePrimaryDark;
                    Application.Current.Resources["CogMenuItemPressedForegroundBrush"] = materialDarkBluePrimaryForeground;//Mouse Pressed

                    Application.Current.Resources["CogMenuItemCheckedBackgroundBrush"] = materialDarkBluePrimaryDark;
                    Application.Current.Resources["CogMenuItemCheckedBorderBrush"] = materialDarkBluePrimaryDark;
                    Application.Current.Resources["CogMenuItemCheckedForegroundBrush"] = materialDarkBluePrimaryForeground;


                    break;
                // The light Material themes write only WarningColor, ErrorColor, NeutralColor and
                // IconBaseColor, with the same four values as Office2019Colorful and the default
                // branch. The four status colors are not written, so they keep whatever an earlier
                // dark-theme call or the application's own resources put there.
                case "MaterialLight":
                    Application.Current.Resources["WarningColor"] = Color.FromRgb(0xE1, 0xE1, 0x00);
                    Application.Current.Resources["ErrorColor"] = Color.FromRgb(0xE5, 0x32, 0x32);
                    Application.Current.Resources["NeutralColor"] = Color.FromRgb(0x87, 0x87, 0xFF);
                    Application.Current.Resources["IconBaseColor"] = Colors.Black;

                    // Brush keys and menu mapping are the same as in the dark Material cases; only
                    // the skin helper type changes.
                    var materialLightSecondaryHoverBackgroundKey = new ThemeKey { Theme = typeof(MaterialLightSkinHelper), Key = "SecondaryHoverBackground" };
                    var materialLightSecondaryHoverBackground = Application.Current.TryFindResource(materialLightSecondaryHoverBackgroundKey) as SolidColorBrush;

                    // Same key as the previous lookup, so hover background and hover border share
                    // the defaulted-border brush, as in the other Material cases.
                    var materialLightSecondaryHoverBackground2Key = new ThemeKey { Theme = typeof(MaterialLightSkinHelper), Key = "SecondaryHoverBackground" };
                    var materialLightSecondaryHoverBackground2 = Application.Current.TryFindResource(materialLightSecondaryHoverBackground2Key) as SolidColorBrush;

                    var materialLightSecondaryForegroundKey = new ThemeKey { Theme = typeof(MaterialLightSkinHelper), Key = "SecondaryForeground" };
                    var materialLightSecondaryForeground = Application.Current.TryFindResource(materialLightSecondaryForegroundKey) as SolidColorBrush;

                    var materialLightPrimaryForegroundKey = new ThemeKey { Theme = typeof(MaterialLightSkinHelper), Key = "PrimaryForeground" };
                    var materialLightPrimaryForeground = Application.Current.TryFindResource(materialLightPrimaryForegroundKey) as SolidColorBrush;


                    var materialLightPrimaryDarkKey = new ThemeKey { Theme = typeof(MaterialLightSkinHelper), Key = "PrimaryDark" };
                    var materialLightPrimaryDark = Application.Current.TryFindResource(materialLightPrimaryDarkKey) as SolidColorBrush;


                    // If the MaterialLight resources are not loaded, every entry assigned here
                    // becomes null, and elements taking these keys as Background or BorderBrush
                    // draw nothing for those states.
                    Application.Current.Resources["CogMenuItemDefaultedBorderBrush"] = materialLightSecondaryHoverBackground;

                    Application.Current.Resources["CogMenuItemMouseBackgroundBrush"] = materialLightSecondaryHoverBackground2;
                    Application.Current.Resources["CogMenuItemMouseBorderBrush"] = materialLightSecondaryHoverBackground2;
                    Application.Current.Resources["CogMenuItemMouseForegroundBrush"] = materialLightSecondaryForeground;//Mouse Hover


                    Application.Current.Resources["CogMenuItemPressedBackgroundBrush"] = materialLightPrimaryDark;
                    Application.Current.Resources["CogMenuItemPressedBorderBrush"] = materialLightPrimaryDark;
                    Application.Current.Resources["CogMenuItemPressedForegroundBrush"] = materialLightPrimaryForeground;//Mouse Pressed

                    Application.Current.Resources["CogMenuItemCheckedBackgroundBrush"] = materialLightPrimaryDark;
                    Application.Current.Resources["CogMenuItemCheckedBorderBrush"] = materialLightPrimaryDark;
                    Application.Current.Resources["CogMenuItemCheckedForegroundBrush"] = materialLightPrimaryForeground;



                    break;
                // Identical to MaterialLight in fixed colors, brush keys and mapping, but resolved
                // through MaterialLightBlueSkinHelper.
                case "MaterialLightBlue":
                    Application.Current.Resources["WarningColor"] = Color.FromRgb(0xE1, 0xE1, 0x00);
                    Application.Current.Resources["ErrorColor"] = Color.FromRgb(0xE5, 0x32, 0x32);
                    Application.Current.Resources["NeutralColor"] = Color.FromRgb(0x87, 0x87, 0xFF);
                    Application.Current.Resources["IconBaseColor"] = Colors.Black;

                    var materialLightBlueSecondaryHoverBackgroundKey = new ThemeKey { Theme = typeof(MaterialLightBlueSkinHelper), Key = "SecondaryHoverBackground" };
                    var materialLightBlueSecondaryHoverBackground = Application.Current.TryFindResource(materialLightBlueSecondaryHoverBackgroundKey) as SolidColorBrush;

                    // Same key as the lookup before it; both variables hold one brush.
                    var materialLightBlueSecondaryHoverBackground2Key = new ThemeKey { Theme = typeof(MaterialLightBlueSkinHelper), Key = "SecondaryHoverBackground" };
                    var materialLightBlueSecondaryHoverBackground2 = Application.Current.TryFindResource(materialLightBlueSecondaryHoverBackground2Key) as SolidColorBrush;

                    var materialLightBlueSecondaryForegroundKey = new ThemeKey { Theme = typeof(MaterialLightBlueSkinHelper), Key = "SecondaryForeground" };
                    var materialLightBlueSecondaryForeground = Application.Current.TryFindResource(materialLightBlueSecondaryForegroundKey) as SolidColorBrush;

                    var materialLightBluePrimaryForegroundKey = new ThemeKey { Theme = typeof(MaterialLightBlueSkinHelper), Key = "PrimaryForeground" };
                    var materialLightBluePrimaryForeground = Application.Current.TryFindResource(materialLightBluePrimaryForegroundKey) as SolidColorBrush;


                    var materialLightBluePrimaryDarkKey = new ThemeKey { Theme = typeof(MaterialLightBlueSkinHelper), Key = "PrimaryDark" };
                    var materialLightBluePrimaryDark = Application.Current.TryFindResource(materialLightBluePrimaryDarkKey) as SolidColorBrush;


                    Application.Current.Resources["CogMenuItemDefaultedBorderBrush"] = materialLightBlueSecondaryHoverBackground;

                    Application.Current.Resources["CogMenuItemMouseBackgroundBrush"] = materialLightBlueSecondaryHoverBackground2;
                    Application.Current.Resources["CogMenuItemMouseBorderBrush"] = materialLightBlueSecondaryHoverBackground2;
                    Application.Current.Resources["CogMenuItemMouseForegroundBrush"] = materialLightBlueSecondaryForeground;//Mouse Hover


                    Application.Current.Resources["CogMenuItemPressedBackgroundBrush"] = materialLightBluePrimaryDark;
                    Application.Current.Resources["CogMenuItemPressedBorderBrush"] = materialLightBluePrimaryDark;
                    // PrimaryForeground supplies the pressed and checked text, paired with the
                    // PrimaryDark fill and border used for those states.
                    Application.Current.Resources["CogMenuItemPressedForegroundBrush"] = materialLightBluePrimaryForeground;//Mouse Pressed

                    Application.Current.Resources["CogMenuItemCheckedBackgroundBrush"] = materialLightBluePrimaryDark;
                    Application.Current.Resources["CogMenuItemCheckedBorderBrush"] = materialLightBluePrimaryDark;
                    Application.Current.Resources["CogMenuItemCheckedForegroundBrush"] = materialLightBluePrimaryForeground;

                    break;
                // Office2019Black writes the same eight colors, with the same values, as
                // MaterialDark. Its brush keys differ: the Office2019 themes use
                // SecondaryBorderHovered, SecondaryBackgroundHovered and
                // SecondaryForegroundHovered for hover, and PrimaryColorDark2 for pressed and
                // checked.
                case "Office2019Black":
                    Application.Current.Resources["WarningColor"] = Color.FromRgb(0x8A, 0xD4, 0x00); // Darken the Chartreuse color;
                    Application.Current.Resources["ErrorColor"] = Color.FromRgb(0xBE, 0x00, 0x00);//Darken the red color
                    Application.Current.Resources["NeutralColor"] = Color.FromRgb(0x00, 0x00, 0xC8);
                    Application.Current.Resources["IconBaseColor"] = Color.FromRgb(0xE0, 0xE0, 0xE0);
                    Application.Current.Resources["ApproveColor"] = Color.FromRgb(0x05, 0x87, 0x13);
                    Application.Current.Resources["RejectedColor"] = Color.FromRgb(0xA5, 0x0F, 0x0F);
                    Application.Current.Resources["PendingColor"] = Color.FromRgb(0x58, 0x5A, 0xF5);
                    Application.Current.Resources["ImportedColor"] = Color.FromRgb(0x04, 0x4B, 0x0B);



                    // Despite the HoverBackground in its name, this variable holds the
                    // SecondaryBorderHovered brush; it feeds both the defaulted border and the
                    // hover border below.
                    var office2019BlackSecondaryHoverBackgroundKey = new ThemeKey { Theme = typeof(Office2019BlackSkinHelper), Key = "SecondaryBorderHovered" };
                    var office2019BlackSecondaryHoverBackground = Application.Current.TryFindResource(office2019BlackSecondaryHoverBackgroundKey) as SolidColorBrush;

                    // The hover fill, SecondaryBackgroundHovered, which goes only into
                    // CogMenuItemMouseBackgroundBrush.
                    var office2019BlackSecondaryHoverBackground2Key = new ThemeKey { Theme = typeof(Office2019BlackSkinHelper), Key = "SecondaryBackgroundHovered" };
                    var office2019BlackSecondaryHoverBackground2 = Application.Current.TryFindResource(office2019BlackSecondaryHoverBackground2Key) as SolidColorBrush;

                    var office2019BlackSecondaryForegroundKey = new ThemeKey { Theme = typeof(Office2019BlackSkinHelper), Key = "SecondaryForegroundHovered" };
                    var office2019BlackSecondaryForeground = Application.Current.TryFindResource(office2019BlackSecondaryForegroundKey) as SolidColorBrush;

                    var office2019BlackPrimaryForegroundKey = new ThemeKey { Theme = typeof(Office2019BlackSkinHelper), Key = "PrimaryForeground" };
                    var office2019BlackPrimaryForeground = Application.Current.TryFindResource(office2019BlackPrimaryForegroundKey) as SolidColorBrush;


                    var office2019BlackPrimaryDarkKey = new ThemeKey { Theme = typeof(Office2019BlackSkinHelper), Key = "PrimaryColorDark2" };
                    var office2019BlackPrimaryDark = Application.Current.TryFindResource(office2019BlackPrimaryDarkKey) as SolidColorBrush;


                    // Looks up PrimaryColorDark2 again, so office2019BlackPrimaryBorder is the
                    // same brush as office2019BlackPrimaryDark and pressed or checked items get a
                    // border matching their fill. Pointing this key elsewhere would give those
                    // states a distinct border without changing the fill.
                    var office2019BlackPrimaryBorderKey = new ThemeKey { Theme = typeof(Office2019BlackSkinHelper), Key = "PrimaryColorDark2" };
                    var office2019BlackPrimaryBorder = Application.Current.TryFindResource(office2019BlackPrimaryBorderKey) as SolidColorBrush;

                    // The defaulted border and the hover border both use SecondaryBorderHovered,
                    // so a defaulted item shows the same outline as a hovered one.
                    Application.Current.Resources["CogMenuItemDefaultedBorderBrush"] = office2019BlackSecondaryHoverBackground;

                    Application.Current.Resources["CogMenuItemMouseBackgroundBrush"] = office2019BlackSecondaryHoverBackground2;
                    // Unlike the Material cases, the hover border comes from a border brush rather
                    // than from the hover background.
                    Application.Current.Resources["CogMenuItemMouseBorderBrush"] = office2019BlackSecondaryHoverBackground;
                    Application.Current.Resources["CogMenuItemMouseForegroundBrush"] = office2019BlackSecondaryForeground;//Mouse Hover


                    Application.Current.Resources["CogMenuItemPressedBackgroundBrush"] = office2019BlackPrimaryDark;
                    Application.Current.Resources["CogMenuItemPressedBorderBrush"] = office2019BlackPrimaryBorder;
                    Application.Current.Resources["CogMenuItemPressedForegroundBrush"] = office2019BlackPrimaryForeground;//Mouse Pressed

                    // Checked reuses exactly the pressed fill, border and text, so a checked item
                    // looks like one being held down.
                    Application.Current.Resources["CogMenuItemCheckedBackgroundBrush"] = office2019BlackPrimaryDark;
                    Application.Current.Resources["CogMenuItemCheckedBorderBrush"] = office2019BlackPrimaryBorder;
                    Application.Current.Resources["CogMenuItemCheckedForegroundBrush"] = office2019BlackPrimaryForeground;



                    break;
                // Office2019Colorful is the default of CurrentTheme and CurrentThemeName. Its four
                // fixed colors equal those of the default branch and the Material light themes,
                // and it writes no status colors.
                case "Office2019Colorful":
                    Application.Current.Resources["WarningColor"] = Color.FromRgb(0xE1, 0xE1, 0x00);
                    Application.Current.Resources["ErrorColor"] = Color.FromRgb(0xE5, 0x32, 0x32);
                    Application.Current.Resources["NeutralColor"] = Color.FromRgb(0x87, 0x87, 0xFF);
                    Application.Current.Resources["IconBaseColor"] = Colors.Black;

                    // Six lookups over five distinct keys, the same set as Office2019Black with
                    // PrimaryColorDark2 fetched twice, resolved through
                    // Office2019ColorfulSkinHelper.
                    var office2019ColorfulSecondaryHoverBackgroundKey = new ThemeKey { Theme = typeof(Office2019ColorfulSkinHelper), Key = "SecondaryBorderHovered" };
                    var office2019ColorfulSecondaryHoverBackground = Application.Current.TryFindResource(office2019ColorfulSecondaryHoverBackgroundKey) as SolidColorBrush;

                    var office2019ColorfulSecondaryHoverBackground2Key = new ThemeKey { Theme = typeof(Office2019ColorfulSkinHelper), Key = "SecondaryBackgroundHovered" };
                    var office2019ColorfulSecondaryHoverBackground2 = Application.Current.TryFindResource(office2019ColorfulSecondaryHoverBackground2Key) as SolidColorBrush;

                    var office2019ColorfulSecondaryForegroundKey = new ThemeKey { Theme = typeof(Office2019ColorfulSkinHelper), Key = "SecondaryForegroundHovered" };
                    var office2019ColorfulSecondaryForeground = Application.Current.TryFindResource(office2019ColorfulSecondaryForegroundKey) as SolidColorBrush;

                    var office2019ColorfulPrimaryForegroundKey = new ThemeKey { Theme = typeof(Office2019ColorfulSkinHelper), Key = "PrimaryForeground" };
                    var office2019ColorfulPrimaryForeground = Application.Current.TryFindResource(office2019ColorfulPrimaryForegroundKey) as SolidColorBrush;


                    var office2019ColorfulPrimaryDarkKey = new ThemeKey { Theme = typeof(Office2019ColorfulSkinHelper), Key = "PrimaryColorDark2" };
                    var office2019ColorfulPrimaryDark = Application.Current.TryFindResource(office2019ColorfulPrimaryDarkKey) as SolidColorBrush;


                    var office2019ColorfulPrimaryBorderKey = new ThemeKey { Theme = typeof(Office2019ColorfulSkinHelper), Key = "PrimaryColorDark2" };
                    var office2019ColorfulPrimaryBorder = Application.Current.TryFindResource(office2019ColorfulPrimaryBorderKey) as SolidColorBrush;

                    // Mapping matches Office2019Black: the hovered border brush for defaulted and
                    // hover borders, PrimaryColorDark2 for pressed and checked fill and border.
                    Application.Current.Resources["CogMenuItemDefaultedBorderBrush"] = office2019ColorfulSecondaryHoverBackground;

                    Application.Current.Resources["CogMenuItemMouseBackgroundBrush"] = office2019ColorfulSecondaryHoverBackground2;
                    Application.Current.Resources["CogMenuItemMouseBorderBrush"] = office2019ColorfulSecondaryHoverBackground;
                    Application.Current.Resources["CogMenuItemMouseForegroundBrush"] = office2019ColorfulSecondaryForeground;//Mouse Hover


                    Application.Current.Resources["CogMenuItemPressedBackgroundBrush"] = office2019ColorfulPrimaryDark;
                    Application.Current.Resources["CogMenuItemPressedBorderBrush"] = office2019ColorfulPrimaryBorder;
                    Application.Current.Resources["CogMenuItemPressedForegroundBrush"] = office2019ColorfulPrimaryForeground;//Mouse Pressed

                    Application.Current.Resources["CogMenuItemCheckedBackgroundBrush"] = office2019ColorfulPrimaryDark;
                    Application.Current.Resources["CogMenuItemCheckedBorderBrush"] = office2019ColorfulPrimaryBorder;
                    Application.Current.Resources["CogMenuItemCheckedForegroundBrush"] = office2019ColorfulPrimaryForeground;



                    break;
                // Office2019DarkGray writes only four colors, so ApproveColor, RejectedColor,
                // PendingColor and ImportedColor keep their previous values when this theme is
                // chosen.
                case "Office2019DarkGray":
                    Application.Current.Resources["WarningColor"] = Color.FromRgb(0xEB, 0xEB, 0x00);
                    Application.Current.Resources["ErrorColor"] = Color.FromRgb(0xBE, 0x00, 0x00);
                    // This NeutralColor value appears in no other case, while the IconBaseColor
                    // value is shared only with Windows11Dark.
                    Application.Current.Resources["NeutralColor"] = Color.FromRgb(0x78, 0x78, 0xFF);
                    Application.Current.Resources["IconBaseColor"] = Color.FromRgb(0xEE, 0xEE, 0xEE);



                    // Brush lookups use the Office2019 key set through
                    // Office2019DarkGraySkinHelper.
                    var office2019DarkGraySecondaryHoverBackgroundKey = new ThemeKey { Theme = typeof(Office2019DarkGraySkinHelper), Key = "SecondaryBorderHovered" };
                    var office2019DarkGraySecondaryHoverBackground = Application.Current.TryFindResource(office2019DarkGraySecondaryHoverBackgroundKey) as SolidColorBrush;

                    var office2019DarkGraySecondaryHoverBackground2Key = new ThemeKey { Theme = typeof(Office2019DarkGraySkinHelper), Key = "SecondaryBackgroundHovered" };
                    var office2019DarkGraySecondaryHoverBackground2 = Application.Current.TryFindResource(office2019DarkGraySecondaryHoverBackground2Key) as SolidColorBrush;

                    var office2019DarkGraySecondaryForegroundKey = new ThemeKey { Theme = typeof(Office2019DarkGraySkinHelper), Key = "SecondaryForegroundHovered" };
                    var office2019DarkGraySecondaryForeground = Application.Current.TryFindResource(office2019DarkGraySecondaryForegroundKey) as SolidColorBrush;

                    var office2019DarkGrayPrimaryForegroundKey = new ThemeKey { Theme = typeof(Office2019DarkGraySkinHelper), Key = "PrimaryForeground" };
                    var office2019DarkGrayPrimaryForeground = Application.Current.TryFindResource(office2019DarkGrayPrimaryForegroundKey) as SolidColorBrush;


                    var office2019DarkGrayPrimaryDarkKey = new ThemeKey { Theme = typeof(Office2019DarkGraySkinHelper), Key = "PrimaryColorDark2" };
                    var office2019DarkGrayPrimaryDark = Application.Current.TryFindResource(office2019DarkGrayPrimaryDarkKey) as SolidColorBrush;


                    var office2019DarkGrayPrimaryBorderKey = new ThemeKey { Theme = typeof(Office2019DarkGraySkinHelper), Key = "PrimaryColorDark2" };
                    var office2019DarkGrayPrimaryBorder = Application.Current.TryFindResource(office2019DarkGrayPrimaryBorderKey) as SolidColorBrush;

                    Application.Current.Resources["CogMenuItemDefaultedBorderBrush"] = office2019DarkGraySecondaryHoverBackground;

                    Application.Current.Resources["CogMenuItemMouseBackgroundBrush"] = office2019DarkGraySecondaryHoverBackground2;
                    Application.Current.Resources["CogMenuItemMouseBorderBrush"] = office2019DarkGraySecondaryHoverBackground;
                    // Hover text takes SecondaryForegroundHovered, the Office2019 hover-specific
                    // foreground key.
                    Application.Current.Resources["CogMenuItemMouseForegroundBrush"] = office2019DarkGraySecondaryForeground;//Mouse Hover


                    Application.Current.Resources["CogMenuItemPressedBackgroundBrush"] = office2019DarkGrayPrimaryDark;
                    Application.Current.Resources["CogMenuItemPressedBorderBrush"] = office2019DarkGrayPrimaryBorder;
                    Application.Current.Resources["CogMenuItemPressedForegroundBrush"] = office2019DarkGrayPrimaryForeground;//Mouse Pressed

                    Application.Current.Resources["CogMenuItemCheckedBackgroundBrush"] = office2019DarkGrayPrimaryDark;
                    Application.Current.Resources["CogMenuItemCheckedBorderBrush"] = office2019DarkGrayPrimaryBorder;
                    Application.Current.Resources["CogMenuItemCheckedForegroundBrush"] = office2019DarkGrayPrimaryForeground;



                    break;
                // Office2019HighContrast writes all eight colors. Its WarningColor and ErrorColor
                // appear in no other case, its NeutralColor is the one the light themes use, and
                // its icon and four status colors repeat MaterialDark's.
                case "Office2019HighContrast":
                    Application.Current.Resources["WarningColor"] = Color.FromRgb(0xBF, 0xBF, 0x00);
                    Application.Current.Resources["ErrorColor"] = Color.FromRgb(0xE2, 0x00, 0x00);
                    Application.Current.Resources["NeutralColor"] = Color.FromRgb(0x87, 0x87, 0xFF);
                    Application.Current.Resources["IconBaseColor"] = Color.FromRgb(0xE0, 0xE0, 0xE0);
                    Application.Current.Resources["ApproveColor"] = Color.FromRgb(0x05, 0x87, 0x13);
                    Application.Current.Resources["RejectedColor"] = Color.FromRgb(0xA5, 0x0F, 0x0F);
                    Application.Current.Resources["PendingColor"] = Color.FromRgb(0x58, 0x5A, 0xF5);
                    Application.Current.Resources["ImportedColor"] = Color.FromRgb(0x04, 0x4B, 0x0B);


                    // Same Office2019 key set, resolved through Office2019HighContrastSkinHelper;
                    // any key this theme lacks leaves the matching menu entry null.
                    var office2019HighContrastSecondaryHoverBackgroundKey = new ThemeKey { Theme = typeof(Office2019HighContrastSkinHelper), Key = "SecondaryBorderHovered" };
                    var office2019HighContrastSecondaryHoverBackground = Application.Current.TryFindResource(office2019HighContrastSecondaryHoverBackgroundKey) as SolidColorBrush;

                    var office2019HighContrastSecondaryHoverBackground2Key = new ThemeKey { Theme = typeof(Office2019HighContrastSkinHelper), Key = "SecondaryBackgroundHovered" };
                    var office2019HighContrastSecondaryHoverBackground2 = Application.Current.TryFindResource(office2019HighContrastSecondaryHoverBackground2Key) as SolidColorBrush;

                    var office2019HighContrastSecondaryForegroundKey = new ThemeKey { Theme = typeof(Office2019HighContrastSkinHelper), Key = "SecondaryForegroundHovered" };
                    var office2019HighContrastSecondaryForeground = Application.Current.TryFindResource(office2019HighContrastSecondaryForegroundKey) as SolidColorBrush;

                    var office2019HighContrastPrimaryForegroundKey = new ThemeKey { Theme = typeof(Office2019HighContrastSkinHelper), Key = "PrimaryForeground" };
                    var office2019HighContrastPrimaryForeground = Application.Current.TryFindResource(office2019HighContrastPrimaryForegroundKey) as SolidColorBrush;


                    var office2019HighContrastPrimaryDarkKey = new ThemeKey { Theme = typeof(Office2019HighContrastSkinHelper), Key = "PrimaryColorDark2" };
                    var office2019HighContrastPrimaryDark = Application.Current.TryFindResource(office2019HighContrastPrimaryDarkKey) as SolidColorBrush;


                    var office2019HighContrastPrimaryBorderKey = new ThemeKey { Theme = typeof(Office2019HighContrastSkinHelper), Key = "PrimaryColorDark2" };
                    var office2019HighContrastPrimaryBorder = Application.Current.TryFindResource(office2019HighContrastPrimaryBorderKey) as SolidColorBrush;

                    Application.Current.Resources["CogMenuItemDefaultedBorderBrush"] = office2019HighContrastSecondaryHoverBackground;

                    Application.Current.Resources["CogMenuItemMouseBackgroundBrush"] = office2019HighContrastSecondaryHoverBackground2;
                    Application.Current.Resources["CogMenuItemMouseBorderBrush"] = office2019HighContrastSecondaryHoverBackground;
                    Application.Current.Resources["CogMenuItemMouseForegroundBrush"] = office2019HighContrastSecondaryForeground;//Mouse Hover


                    // Pressed and checked again share PrimaryColorDark2 for both fill and border.
                    Application.Current.Resources["CogMenuItemPressedBackgroundBrush"] = office2019HighContrastPrimaryDark;
                    Application.Current.Resources["CogMenuItemPressedBorderBrush"] = office2019HighContrastPrimaryBorder;
                    Application.Current.Resources["CogMenuItemPressedForegroundBrush"] = office2019HighContrastPrimaryForeground;//Mouse Pressed

                    Application.Current.Resources["CogMenuItemCheckedBackgroundBrush"] = office2019HighContrastPrimaryDark;
                    Application.Current.Resources["CogMenuItemCheckedBorderBrush"] = office2019HighContrastPrimaryBorder;
                    Application.Current.Resources["CogMenuItemCheckedForegroundBrush"] = office2019HighContrastPrimaryForeground;



                    break;
                // Office2019HighContrastWhite shares all four of its colors with Office2019White,
                // SystemTheme and Windows11Light; against the Material light themes only
                // WarningColor differs.
                case "Office2019HighContrastWhite":
                    Application.Current.Resources["WarningColor"] = Color.FromRgb(0xF0, 0xF0, 0x00);
                    Application.Current.Resources["ErrorColor"] = Color.FromRgb(0xE5, 0x32, 0x32);
                    Application.Current.Resources["NeutralColor"] = Color.FromRgb(0x87, 0x87, 0xFF);
                    Application.Current.Resources["IconBaseColor"] = Colors.Black;



                    // Office2019 key set through Office2019HighContrastWhiteSkinHelper.
                    var office2019HighContrastWhiteSecondaryHoverBackgroundKey = new ThemeKey { Theme = typeof(Office2019HighContrastWhiteSkinHelper), Key = "SecondaryBorderHovered" };
                    var office2019HighContrastWhiteSecondaryHoverBackground = Application.Current.TryFindResource(office2019HighContrastWhiteSecondaryHoverBackgroundKey) as SolidColorBrush;

                    var office2019HighContrastWhiteSecondaryHoverBackground2Key = new ThemeKey { Theme = typeof(Office2019HighContrastWhiteSkinHelper), Key = "SecondaryBackgroundHovered" };
                    var office2019HighContrastWhiteSecondaryHoverBackground2 = Application.Current.TryFindResource(office2019HighContrastWhiteSecondaryHoverBackground2Key) as SolidColorBrush;

                    var office2019HighContrastWhiteSecondaryForegroundKey = new ThemeKey { Theme = typeof(Office2019HighContrastWhiteSkinHelper), Key = "SecondaryForegroundHovered" };
                    var office2019HighContrastWhiteSecondaryForeground = Application.Current.TryFindResource(office2019HighContrastWhiteSecondaryForegroundKey) as SolidColorBrush;

                    var office2019HighContrastWhitePrimaryForegroundKey = new ThemeKey { Theme = typeof(Office2019HighContrastWhiteSkinHelper), Key = "PrimaryForeground" };
                    var office2019HighContrastWhitePrimaryForeground = Application.Current.TryFindResource(office2019HighContrastWhitePrimaryForegroundKey) as SolidColorBrush;


                    var office2019HighContrastWhitePrimaryDarkKey = new ThemeKey { Theme = typeof(Office2019HighContrastWhiteSkinHelper), Key = "PrimaryColorDark2" };
                    var office2019HighContrastWhitePrimaryDark = Application.Current.TryFindResource(office2019HighContrastWhitePrimaryDarkKey) as SolidColorBrush;


                    var office2019HighContrastWhitePrimaryBorderKey = new ThemeKey { Theme = typeof(Office2019HighContrastWhiteSkinHelper), Key = "PrimaryColorDark2" };
                    var office2019HighContrastWhitePrimaryBorder = Application.Current.TryFindResource(office2019HighContrastWhitePrimaryBorderKey) as SolidColorBrush;

                    Application.Current.Resources["CogMenuItemDefaultedBorderBrush"] = office2019HighContrastWhiteSecondaryHoverBackground;

                    Application.Current.Resources["CogMenuItemMouseBackgroundBrush"] = office2019HighContrastWhiteSecondaryHoverBackground2;
                    // Defaulted and hover borders share the hovered border brush here too.
                    Application.Current.Resources["CogMenuItemMouseBorderBrush"] = office2019HighContrastWhiteSecondaryHoverBackground;
                    Application.Current.Resources["CogMenuItemMouseForegroundBrush"] = office2019HighContrastWhiteSecondaryForeground;//Mouse Hover


                    Application.Current.Resources["CogMenuItemPressedBackgroundBrush"] = office2019HighContrastWhitePrimaryDark;
                    Application.Current.Resources["CogMenuItemPressedBorderBrush"] = office2019HighContrastWhitePrimaryBorder;
                    Application.Current.Resources["CogMenuItemPressedForegroundBrush"] = office2019HighContrastWhitePrimaryForeground;//Mouse Pressed

                    Application.Current.Resources["CogMenuItemCheckedBackgroundBrush"] = office2019HighContrastWhitePrimaryDark;
                    Application.Current.Resources["CogMenuItemCheckedBorderBrush"] = office2019HighContrastWhitePrimaryBorder;
                    Application.Current.Resources["CogMenuItemCheckedForegroundBrush"] = office2019HighContrastWhitePrimaryForeground;



                    break;
                // Same four colors as Office2019HighContrastWhite, and no status colors.
                case "Office2019White":
                    Application.Current.Resources["WarningColor"] = Color.FromRgb(0xF0, 0xF0, 0x00);
                    Application.Current.Resources["ErrorColor"] = Color.FromRgb(0xE5, 0x32, 0x32);
                    Application.Current.Resources["NeutralColor"] = Color.FromRgb(0x87, 0x87, 0xFF);
                    Application.Current.Resources["IconBaseColor"] = Colors.Black;

                    // Looks up the Office2019 hover keys through Office2019WhiteSkinHelper.
                    var office2019WhiteSecondaryHoverBackgroundKey = new ThemeKey { Theme = typeof(Office2019WhiteSkinHelper), Key = "SecondaryBorderHovered" };
                    var office2019WhiteSecondaryHoverBackground = Application.Current.TryFindResource(office2019WhiteSecondaryHoverBackgroundKey) as SolidColorBrush;

                    var office2019WhiteSecondaryHoverBackground2Key = new ThemeKey { Theme = typeof(Office2019WhiteSkinHelper), Key = "SecondaryBackgroundHovered" };
                    var office2019WhiteSecondaryHoverBackground2 = Application.Current.TryFindResource(office2019WhiteSecondaryHoverBackground2Key) as SolidColorBrush;

                    var office2019WhiteSecondaryForegroundKey = new ThemeKey { Theme = typeof(Office2019WhiteSkinHelper), Key = "SecondaryForegroundHovered" };
                    var office2019WhiteSecondaryForeground = Application.Current.TryFindResource(office2019WhiteSecondaryForegroundKey) as SolidColorBrush;

                    var office2019WhitePrimaryForegroundKey = new ThemeKey { Theme = typeof(Office2019WhiteSkinHelper), Key = "PrimaryForeground" };
                    var office2019WhitePrimaryForeground = Application.Current.TryFindResource(office2019WhitePrimaryForegroundKey) as SolidColorBrush;


                    var office2019WhitePrimaryDarkKey = new ThemeKey { Theme = typeof(Office2019WhiteSkinHelper), Key = "PrimaryColorDark2" };
                    var office2019WhitePrimaryDark = Application.Current.TryFindResource(office2019WhitePrimaryDarkKey) as SolidColorBrush;


                    // Second PrimaryColorDark2 lookup, so pressed and checked borders match their
                    // fill.
                    var office2019WhitePrimaryBorderKey = new ThemeKey { Theme = typeof(Office2019WhiteSkinHelper), Key = "PrimaryColorDark2" };
                    var office2019WhitePrimaryBorder = Application.Current.TryFindResource(office2019WhitePrimaryBorderKey) as SolidColorBrush;

                    Application.Current.Resources["CogMenuItemDefaultedBorderBrush"] = office2019WhiteSecondaryHoverBackground;

                    Application.Current.Resources["CogMenuItemMouseBackgroundBrush"] = office2019WhiteSecondaryHoverBackground2;
                    Application.Current.Resources["CogMenuItemMouseBorderBrush"] = office2019WhiteSecondaryHoverBackground;
                    Application.Current.Resources["CogMenuItemMouseForegroundBrush"] = office2019WhiteSecondaryForeground;//Mouse Hover


                    Application.Current.Resources["CogMenuItemPressedBackgroundBrush"] = office2019WhitePrimaryDark;
                    Application.Current.Resources["CogMenuItemPressedBorderBrush"] = office2019WhitePrimaryBorder;
                    Application.Current.Resources["CogMenuItemPressedForegroundBrush"] = office2019WhitePrimaryForeground;//Mouse Pressed

                    Application.Current.Resources["CogMenuItemCheckedBackgroundBrush"] = office2019WhitePrimaryDark;
                    Application.Current.Resources["CogMenuItemCheckedBorderBrush"] = office2019WhitePrimaryBorder;
                    Application.Current.Resources["CogMenuItemCheckedForegroundBrush"] = office2019WhitePrimaryForeground;



                    break;
                // SystemTheme takes its menu brushes from WPF SystemColors instead of ThemeKey
                // lookups, so none of its menu entries depend on a Syncfusion resource being
                // found.
                case "SystemTheme":

                    Application.Current.Resources["WarningColor"] = Color.FromRgb(0xF0, 0xF0, 0x00);
                    Application.Current.Resources["ErrorColor"] = Color.FromRgb(0xE5, 0x32, 0x32);
                    Application.Current.Resources["NeutralColor"] = Color.FromRgb(0x87, 0x87, 0xFF);
                    Application.Current.Resources["IconBaseColor"] = Colors.Black;

                    // HighlightBrush fills seven of the ten menu entries: defaulted border, hover
                    // border, hover text, and the pressed and checked fills and borders.
                    Application.Current.Resources["CogMenuItemDefaultedBorderBrush"] = SystemColors.HighlightBrush;

                    // Hover fill is ControlBrush, so a hovered item keeps a control-colored
                    // background and shows hover through highlight-colored border and text.
                    Application.Current.Resources["CogMenuItemMouseBackgroundBrush"] = SystemColors.ControlBrush;
                    Application.Current.Resources["CogMenuItemMouseBorderBrush"] = SystemColors.HighlightBrush;
                    Application.Current.Resources["CogMenuItemMouseForegroundBrush"] = SystemColors.HighlightBrush;//Mouse Hover


                    Application.Current.Resources["CogMenuItemPressedBackgroundBrush"] = SystemColors.HighlightBrush;
                    Application.Current.Resources["CogMenuItemPressedBorderBrush"] = SystemColors.HighlightBrush;
                    // Pressed and checked items get a highlight fill with HighlightTextBrush text,
                    // the SystemColors pair meant to be drawn together.
                    Application.Current.Resources["CogMenuItemPressedForegroundBrush"] = SystemColors.HighlightTextBrush;//Mouse Pressed

                    Application.Current.Resources["CogMenuItemCheckedBackgroundBrush"] = SystemColors.HighlightBrush;
                    Application.Current.Resources["CogMenuItemCheckedBorderBrush"] = SystemColors.HighlightBrush;
                    Application.Current.Resources["CogMenuItemCheckedForegroundBrush"] = SystemColors.HighlightTextBrush;



                    break;
                // Windows11Dark writes the same eight colors as MaterialDark except IconBaseColor,
                // which it shares with Office2019DarkGray. Its brushes come from ten distinct
                // Windows11 keys, and pressed and checked get separate brushes.
                case "Windows11Dark":

                    Application.Current.Resources["WarningColor"] = Color.FromRgb(0x8A, 0xD4, 0x00); // Darken the Chartreuse color;
                    Application.Current.Resources["ErrorColor"] = Color.FromRgb(0xBE, 0x00, 0x00);//Darken the red color
                    Application.Current.Resources["NeutralColor"] = Color.FromRgb(0x00, 0x00, 0xC8);
                    Application.Current.Resources["IconBaseColor"] = Color.FromRgb(0xEE, 0xEE, 0xEE);
                    Application.Current.Resources["ApproveColor"] = Color.FromRgb(0x05, 0x87, 0x13);
                    Application.Current.Resources["RejectedColor"] = Color.FromRgb(0xA5, 0x0F, 0x0F);
                    Application.Current.Resources["PendingColor"] = Color.FromRgb(0x58, 0x5A, 0xF5);
                    Application.Current.Resources["ImportedColor"] = Color.FromRgb(0x04, 0x4B, 0x0B);

                    // BorderAlt3 feeds only the defaulted border; the hover border comes from
                    // ButtonBorderBrushHovered in the next lookup, so unlike in the Office2019
                    // cases the two borders can differ.
                    var Windows11DarkSecondaryHoverBackgroundKey = new ThemeKey { Theme = typeof(Windows11DarkSkinHelper), Key = "BorderAlt3" };
                    var Windows11DarkSecondaryHoverBackground = Application.Current.TryFindResource(Windows11DarkSecondaryHoverBackgroundKey) as SolidColorBrush;

                    var Windows11DarkSecondaryHoverBackground1Key = new ThemeKey { Theme = typeof(Windows11DarkSkinHelper), Key = "ButtonBorderBrushHovered" };
                    var Windows11DarkSecondaryHoverBackground1 = Application.Current.TryFindResource(Windows11DarkSecondaryHoverBackground1Key) as SolidColorBrush;

                    var Windows11DarkSecondaryHoverBackground2Key = new ThemeKey { Theme = typeof(Windows11DarkSkinHelper), Key = "SecondaryBackgroundHovered" };
                    var Windows11DarkSecondaryHoverBackground2 = Application.Current.TryFindResource(Windows11DarkSecondaryHoverBackground2Key) as SolidColorBrush;

                    var Windows11DarkSecondaryForegroundKey = new ThemeKey { Theme = typeof(Windows11DarkSkinHelper), Key = "SecondaryForegroundHovered" };
                    var Windows11DarkSecondaryForeground = Application.Current.TryFindResource(Windows11DarkSecondaryForegroundKey) as SolidColorBrush;

                    // Names in this block do not follow their keys:
                    // Windows11DarkPrimarySecondaryForeground holds SecondaryForegroundSelected,
                    // and Windows11DarkPrimaryDark below holds SecondaryBackgroundSelected.
                    var Windows11DarkPrimarySecondaryForegroundKey = new ThemeKey { Theme = typeof(Windows11DarkSkinHelper), Key = "SecondaryForegroundSelected" };
                    var Windows11DarkPrimarySecondaryForeground = Application.Current.TryFindResource(Windows11DarkPrimarySecondaryForegroundKey) as SolidColorBrush;

                    var Windows11DarkPrimaryForegroundKey = new ThemeKey { Theme = typeof(Windows11DarkSkinHelper), Key = "PrimaryForeground" };
                    var Windows11DarkPrimaryForeground = Application.Current.TryFindResource(Windows11DarkPrimaryForegroundKey) as SolidColorBrush;

                    var Windows11DarkPrimaryDarkKey = new ThemeKey { Theme = typeof(Windows11DarkSkinHelper), Key = "SecondaryBackgroundSelected" };
                    var Windows11DarkPrimaryDark = Application.Current.TryFindResource(Windows11DarkPrimaryDarkKey) as SolidColorBrush;


                    var Windows11DarkPrimaryBorderKey = new ThemeKey { Theme = typeof(Windows11DarkSkinHelper), Key = "SecondaryBorderSelected" };
                    var Windows11DarkPrimaryBorder = Application.Current.TryFindResource(Windows11DarkPrimaryBorderKey) as SolidColorBrush;

                    // ButtonBorderBrushToggled and PrimaryBackground are used only for the checked
                    // state.
                    var Windows11DarkCheckBorderKey = new ThemeKey { Theme = typeof(Windows11DarkSkinHelper), Key = "ButtonBorderBrushToggled" };
                    var Windows11DarkCheckBorder = Application.Current.TryFindResource(Windows11DarkCheckBorderKey) as SolidColorBrush;

                    var Windows11DarkPrimaryBackgroundKey = new ThemeKey { Theme = typeof(Windows11DarkSkinHelper), Key = "PrimaryBackground" };
                    var Windows11DarkPrimaryBackground = Application.Current.TryFindResource(Windows11DarkPrimaryBackgroundKey) as SolidColorBrush;


                    Application.Current.Resources["CogMenuItemDefaultedBorderBrush"] = Windows11DarkSecondaryHoverBackground;

                    Application.Current.Resources["CogMenuItemMouseBackgroundBrush"] = Windows11DarkSecondaryHoverBackground2;
                    Application.Current.Resources["CogMenuItemMouseBorderBrush"] = Windows11DarkSecondaryHoverBackground1;
                    Application.Current.Resources["CogMenuItemMouseForegroundBrush"] = Windows11DarkSecondaryForeground;//Mouse Hover


                    // Pressed uses the Selected variants: SecondaryBackgroundSelected for fill,
                    // SecondaryBorderSelected for border and SecondaryForegroundSelected for text.
                    Application.Current.Resources["CogMenuItemPressedBackgroundBrush"] = Windows11DarkPrimaryDark;
                    Application.Current.Resources["CogMenuItemPressedBorderBrush"] = Windows11DarkPrimaryBorder;
                    Application.Current.Resources["CogMenuItemPressedForegroundBrush"] = Windows11DarkPrimarySecondaryForeground;//Mouse Pressed

                    // Checked differs from pressed here: PrimaryBackground for fill,
                    // ButtonBorderBrushToggled for border and PrimaryForeground for text, so a
                    // checked item does not look like one being held down.
                    Application.Current.Resources["CogMenuItemCheckedBackgroundBrush"] = Windows11DarkPrimaryBackground;
                    Application.Current.Resources["CogMenuItemCheckedBorderBrush"] = Windows11DarkCheckBorder;
                    Application.Current.Resources["CogMenuItemCheckedForegroundBrush"] = Windows11DarkPrimaryForeground;


                    break;
                // Windows11Light repeats Windows11Dark's ten lookups and mapping through
                // Windows11LightSkinHelper, but, like the other light themes, writes only four
                // colors.
                case "Windows11Light":

                    Application.Current.Resources["WarningColor"] = Color.FromRgb(0xF0, 0xF0, 0x00);
                    Application.Current.Resources["ErrorColor"] = Color.FromRgb(0xE5, 0x32, 0x32);
                    Application.Current.Resources["NeutralColor"] = Color.FromRgb(0x87, 0x87, 0xFF);
                    Application.Current.Resources["IconBaseColor"] = Colors.Black;

                    // Same split as Windows11Dark: BorderAlt3 for the defaulted border,
                    // ButtonBorderBrushHovered for the hover border.
                    var Windows11LightSecondaryHoverBackgroundKey = new ThemeKey { Theme = typeof(Windows11LightSkinHelper), Key = "BorderAlt3" };
                    var Windows11LightSecondaryHoverBackground = Application.Current.TryFindResource(Windows11LightSecondaryHoverBackgroundKey) as SolidColorBrush;

                    var Windows11LightSecondaryHoverBackground1Key = new ThemeKey { Theme = typeof(Windows11LightSkinHelper), Key = "ButtonBorderBrushHovered" };
                    var Windows11LightSecondaryHoverBackground1 = Application.Current.TryFindResource(Windows11LightSecondaryHoverBackground1Key) as SolidColorBrush;

                    var Windows11LightSecondaryHoverBackground2Key = new ThemeKey { Theme = typeof(Windows11LightSkinHelper), Key = "SecondaryBackgroundHovered" };
                    var Windows11LightSecondaryHoverBackground2 = Application.Current.TryFindResource(Windows11LightSecondaryHoverBackground2Key) as SolidColorBrush;

                    var Windows11LightSecondaryForegroundKey = new ThemeKey { Theme = typeof(Windows11LightSkinHelper), Key = "SecondaryForegroundHovered" };
                    var Windows11LightSecondaryForeground = Application.Current.TryFindResource(Windows11LightSecondaryForegroundKey) as SolidColorBrush;

                    var Windows11LightPrimarySecondaryForegroundKey = new ThemeKey { Theme = typeof(Windows11LightSkinHelper), Key = "SecondaryForegroundSelected" };
                    var Windows11LightPrimarySecondaryForeground = Application.Current.TryFindResource(Windows11LightPrimarySecondaryForegroundKey) as SolidColorBrush;

                    var Windows11LightPrimaryForegroundKey = new ThemeKey { Theme = typeof(Windows11LightSkinHelper), Key = "PrimaryForeground" };
                    var Windows11LightPrimaryForeground = Application.Current.TryFindResource(Windows11LightPrimaryForegroundKey) as SolidColorBrush;

                    var Windows11LightPrimaryDarkKey = new ThemeKey { Theme = typeof(Windows11LightSkinHelper), Key = "SecondaryBackgroundSelected" };
                    var Windows11LightPrimaryDark = Application.Current.TryFindResource(Windows11LightPrimaryDarkKey) as SolidColorBrush;


                    var Windows11LightPrimaryBorderKey = new ThemeKey { Theme = typeof(Windows11LightSkinHelper), Key = "SecondaryBorderSelected" };
                    var Windows11LightPrimaryBorder = Application.Current.TryFindResource(Windows11LightPrimaryBorderKey) as SolidColorBrush;

                    var Windows11LightCheckBorderKey = new ThemeKey { Theme = typeof(Windows11LightSkinHelper), Key = "ButtonBorderBrushToggled" };
                    var Windows11LightCheckBorder = Application.Current.TryFindResource(Windows11LightCheckBorderKey) as SolidColorBrush;

                    var Windows11LightPrimaryBackgroundKey = new ThemeKey { Theme = typeof(Windows11LightSkinHelper), Key = "PrimaryBackground" };
                    var Windows11LightPrimaryBackground = Application.Current.TryFindResource(Windows11LightPrimaryBackgroundKey) as SolidColorBrush;


                    Application.Current.Resources["CogMenuItemDefaultedBorderBrush"] = Windows11LightSecondaryHoverBackground;

                    Application.Current.Resources["CogMenuItemMouseBackgroundBrush"] = Windows11LightSecondaryHoverBackground2;
                    Application.Current.Resources["CogMenuItemMouseBorderBrush"] = Windows11LightSecondaryHoverBackground1;
                    Application.Current.Resources["CogMenuItemMouseForegroundBrush"] = Windows11LightSecondaryForeground;//Mouse Hover


                    Application.Current.Resources["CogMenuItemPressedBackgroundBrush"] = Windows11LightPrimaryDark;
                    Application.Current.Resources["CogMenuItemPressedBorderBrush"] = Windows11LightPrimaryBorder;
                    Application.Current.Resources["CogMenuItemPressedForegroundBrush"] = Windows11LightPrimarySecondaryForeground;//Mouse Pressed

                    // Checked again takes the primary background and the toggled border rather
                    // than the pressed brushes.
                    Application.Current.Resources["CogMenuItemCheckedBackgroundBrush"] = Windows11LightPrimaryBackground;
                    Application.Current.Resources["CogMenuItemCheckedBorderBrush"] = Windows11LightCheckBorder;
                    Application.Current.Resources["CogMenuItemCheckedForegroundBrush"] = Windows11LightPrimaryForeground;



                    break;
                // Any unrecognized name lands here and writes only four colors, with the same
                // values as Office2019Colorful. No CogMenuItem* brush or status color is touched,
                // so they keep the values of the last recognized theme, or the application's own
                // values if none ran.
                default:
                    Application.Current.Resources["WarningColor"] = Color.FromRgb(0xE1, 0xE1, 0x00);
                    Application.Current.Resources["ErrorColor"] = Color.FromRgb(0xE5, 0x32, 0x32);
                    Application.Current.Resources["NeutralColor"] = Color.FromRgb(0x87, 0x87, 0xFF);
                    Application.Current.Resources["IconBaseColor"] = Colors.Black;

                    break;
            }
        }

        /// <summary>
        /// Parses color text with WPF's ColorConverter and never throws: null, empty or unparsable
        /// input all return Colors.Transparent. Callers cannot tell a bad string from one that
        /// names Transparent, since both give the same result.
        /// </summary>
        public static Color GetColorFromHexString(string hexColorText)
        {
            try
            {
                if (string.IsNullOrEmpty(hexColorText))
                {
                    return Colors.Transparent;
                }
                else
                {
                    // ConvertFromString accepts hex forms such as "#RGB", "#ARGB", "#RRGGBB" and
                    // "#AARRGGBB" as well as named colors, so "#FF0000" and "Red" give the same
                    // opaque color. Forms without an alpha digit come out fully opaque.
                    return (Color)ColorConverter.ConvertFromString(hexColorText);
                }
            }
            catch
            {
                // The bare catch maps every exception, such as the FormatException from text like
                // "abc", to transparent.
                return Colors.Transparent;
            }
        }

        /// <summary>
        /// Registers font settings with SfSkinManager for each of the thirteen themes ChangeTheme
        /// recognizes, each filled from the current Windows SystemFonts values, so every theme gets
        /// identical sizes.
        /// </summary>
        public static void SetThemeFontSize(double fs)
        {
            // Reads the system font sizes once; a later change in Windows font settings is not
            // reflected until this runs again.
            var MenuFontSize = SystemFonts.MenuFontSize;
            var MessageFontSize = SystemFonts.MessageFontSize;
            var CaptionFontSize = SystemFonts.CaptionFontSize;
            var SmallCaptionFontSize = SystemFonts.SmallCaptionFontSize;
            // SubTitleFontSize reads MenuFontSize and BodyAltFontSize reads MessageFontSize, so
            // the local SubTitleFontSize feeds the SubHeaderFontSize setting, while the
            // SubTitleFontSize setting takes SmallCaptionFontSize.
            var SubTitleFontSize = SystemFonts.MenuFontSize;
            var BodyAltFontSize = SystemFonts.MessageFontSize;

            // For each theme, HeaderFontSize and SubHeaderFontSize come from the menu font,
            // BodyFontSize and BodyAltFontSize from the message font, and TitleFontSize from the
            // caption font. The name comes from nameof, so it always equals the VisualStyles
            // member and the matching ChangeTheme case label.
            SfSkinManager.RegisterThemeSettings(nameof(VisualStyles.MaterialDark), new MaterialDarkThemeSettings { HeaderFontSize = MenuFontSize, BodyFontSize = MessageFontSize, TitleFontSize = CaptionFontSize, SubTitleFontSize = SmallCaptionFontSize, SubHeaderFontSize = SubTitleFontSize, BodyAltFontSize = BodyAltFontSize });
            SfSkinManager.RegisterThemeSettings(nameof(VisualStyles.MaterialDarkBlue), new MaterialDarkBlueThemeSettings { HeaderFontSize = MenuFontSize, BodyFontSize = MessageFontSize, TitleFontSize = CaptionFontSize, SubTitleFontSize = SmallCaptionFontSize, SubHeaderFontSize = SubTitleFontSize, BodyAltFontSize = BodyAltFontSize });
            SfSkinManager.RegisterThemeSettings(nameof(VisualStyles.MaterialLight), new MaterialLightThemeSettings { HeaderFontSize = MenuFontSize, BodyFontSize = MessageFontSize, TitleFontSize = CaptionFontSize, SubTitleFontSize = SmallCaptionFontSize, SubHeaderFontSize = SubTitleFontSize, BodyAltFontSize = BodyAltFontSize });
            SfSkinManager.RegisterThemeSettings(nameof(VisualStyles.MaterialLightBlue), new MaterialLightBlueThemeSettings { HeaderFontSize = MenuFontSize, BodyFontSize = MessageFontSize, TitleFontSize = CaptionFontSize, SubTitleFontSize = SmallCaptionFontSize, SubHeaderFontSize = SubTitleFontSize, BodyAltFontSize = BodyAltFontSize });
            SfSkinManager.RegisterThemeSettings(nameof(VisualStyles.Office2019Black), new Office2019BlackThemeSettings { HeaderFontSize = MenuFontSize, BodyFontSize = MessageFontSize, TitleFontSize = CaptionFontSize, SubTitleFontSize = SmallCaptionFontSize, SubHeaderFontSize = SubTitleFontSize, BodyAltFontSize = BodyAltFontSize });
            SfSkinManager.RegisterThemeSettings(nameof(VisualStyles.Office2019Colorful), new Office2019ColorfulThemeSettings { HeaderFontSize = MenuFontSize, BodyFontSize = MessageFontSize, TitleFontSize = CaptionFontSize, SubTitleFontSize = SmallCaptionFontSize, SubHeaderFontSize = SubTitleFontSize, BodyAltFontSize = BodyAltFontSize });
            SfSkinManager.RegisterThemeSettings(nameof(VisualStyles.Office2019DarkGray), new Office2019DarkGrayThemeSettings { HeaderFontSize = MenuFontSize, BodyFontSize = MessageFontSize, TitleFontSize = CaptionFontSize, SubTitleFontSize = SmallCaptionFontSize, SubHeaderFontSize = SubTitleFontSize, BodyAltFontSize = BodyAltFontSize });
            SfSkinManager.RegisterThemeSettings(nameof(VisualStyles.Office2019HighContrast), new Office2019HighContrastThemeSettings { HeaderFontSize = MenuFontSize, BodyFontSize = MessageFontSize, TitleFontSize = CaptionFontSize, SubTitleFontSize = SmallCaptionFontSize, SubHeaderFontSize = SubTitleFontSize, BodyAltFontSize = BodyAltFontSize });
            SfSkinManager.RegisterThemeSettings(nameof(VisualStyles.Office2019HighContrastWhite), new Office2019HighContrastWhiteThemeSettings { HeaderFontSize = MenuFontSize, BodyFontSize = MessageFontSize, TitleFontSize = CaptionFontSize, SubTitleFontSize = SmallCaptionFontSize, SubHeaderFontSize = SubTitleFontSize, BodyAltFontSize = BodyAltFontSize });
            SfSkinManager.RegisterThemeSettings(nameof(VisualStyles.Office2019White), new Office2019WhiteThemeSettings { HeaderFontSize = MenuFontSize, BodyFontSize = MessageFontSize, TitleFontSize = CaptionFontSize, SubTitleFontSize = SmallCaptionFontSize, SubHeaderFontSize = SubTitleFontSize, BodyAltFontSize = BodyAltFontSize });
            // SystemTheme gets font settings here too, although ChangeTheme gives it SystemColors
            // brushes rather than ThemeKey lookups.
            SfSkinManager.RegisterThemeSettings(nameof(VisualStyles.SystemTheme), new SystemThemeThemeSettings { HeaderFontSize = MenuFontSize, BodyFontSize = MessageFontSize, TitleFontSize = CaptionFontSize, SubTitleFontSize = SmallCaptionFontSize, SubHeaderFontSize = SubTitleFontSize, BodyAltFontSize = BodyAltFontSize });
            SfSkinManager.RegisterThemeSettings(nameof(VisualStyles.Windows11Dark), new Windows11DarkThemeSettings { HeaderFontSize = MenuFontSize, BodyFontSize = MessageFontSize, TitleFontSize = CaptionFontSize, SubTitleFontSize = SmallCaptionFontSize, SubHeaderFontSize = SubTitleFontSize, BodyAltFontSize = BodyAltFontSize });
            // Last of the thirteen registrations; a new theme needs its own line here, a using for
            // its namespace and a matching case in ChangeTheme.
            SfSkinManager.RegisterThemeSettings(nameof(VisualStyles.Windows11Light), new Windows11LightThemeSettings { HeaderFontSize = MenuFontSize, BodyFontSize = MessageFontSize, TitleFontSize = CaptionFontSize, SubTitleFontSize = SmallCaptionFontSize, SubHeaderFontSize = SubTitleFontSize, BodyAltFontSize = BodyAltFontSize });
        }
    }
}
