/*
 * Checks a typed password against one derived from the current day. Passed is set when they match,
 * and the dialog closes either way, so callers read Passed rather than DialogResult.
 */
using System;
using System.Windows;

namespace WelraBex.Modules.SharedView;
/// <summary>
/// Interaction logic for PasswordDialog.xaml
/// </summary>
public partial class PasswordDialog
{
    public bool Passed { get; set; }

    public PasswordDialog()
    {
        Passed = false;
        InitializeComponent();
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        // Compared case-sensitively with the password for the moment of the click, so the expected
        // value changes at local midnight.
        if (ResponseTextBox.Password.Equals(GetDailyPassword(DateTime.Now)))
        {
            Passed = true;
        }
        Close();
    }

    private static string GetDailyPassword(DateTime myday)
    {
        var listedValues = new[] { 
            "festoon",
            "finagle",
            "acumen" ,
            "impetus" ,
            "wisdom" ,
            "quirky" ,
            "jetsam" ,
            "bastion" ,
            "kindle" ,
            "bibble" ,
            "dream" ,
            "scion" ,
            "magnate" ,
            "melange" ,
            "comfort" ,
            "sonder" ,
            "burgeon" ,
            "meldrop" ,
            "carouse" ,
            "myriad" ,
            "timorous" ,
            "nauseant" ,
            "dainty" ,
            "paradigm" ,
            "defile" ,
            "noisome" ,
            "visceral" ,
            "eschew" ,
            "fatuous" ,
            "wittol" ,
            "quire" ,
            "apricate" ,
            "acnestis" ,
            "belief" ,
            "bravery" ,
            "fiction" ,
            "justice" };

        var listedOtherValues = new[] { "!", "%", ":" };

        var epoch = new DateTime(1970, 1, 1);
        // Whole days since 1970 drive every selector below; for dates from 1970 on this is
        // non-negative, so each remainder is a valid index.
        var difference = (myday - epoch).Days;
        var indexProperty = difference % 3;
        var numberProperty = difference % 8;
        var wordProperty = difference % 37;
        var capitalProperty = difference % 5;
        var After10Years = myday.Year % 8;

        var word = listedValues[wordProperty];
        // Upper-cases the letter at position capitalProperty, which runs from 0 to 4; the shortest
        // words have five letters, so that position always exists.
        word = word.Substring(0, capitalProperty) + word.Substring(capitalProperty, 1).ToUpper() + word.Substring(capitalProperty + 1);

        // For a day count of 40: the prefix is 40 % 8 + 2 = 2, the word is index 3 (impetus) with
        // its first letter capitalised, and the symbol is index 1 (%). The year mod 8 plus 2
        // follows.
        return (numberProperty + 2) + word + listedOtherValues[indexProperty] + (After10Years + 2);
    }
}
