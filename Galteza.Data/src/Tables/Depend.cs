/*
 * Represents a dependent as an ORM record whose observable properties raise change notifications.
 * The twelve month flags are kept in step with the comma-separated CoveredMonths string: each
 * flag's change handler adds or removes its own token, and CoveredAllYear sets every flag at once.
 * SetCoveredMonths goes the other way and turns flags on from an already-filled CoveredMonths
 * string. Call it after CoveredMonths has been loaded.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;

public partial class Depend : WahooRecord
{
    [PrimaryKey]
    [AutoGen]
    public int SequenceNbr { get; set; }
    /// <summary>
    /// Changing either name part also raises a change notification for FullName.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FullName))]
    string? firstName;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FullName))]
    string? lastName;
    [ObservableProperty]
    string? mI;
    [ObservableProperty]
    DateTime? dOB;
    [ObservableProperty]
    string? sex;
    [ObservableProperty]
    string? relationship;
    [ObservableProperty]
    string? sSN;
    /// <summary>
    /// Holds tokens such as "Jan,Feb," with a trailing comma after each month name.
    /// </summary>
    [ObservableProperty]
    string? coveredMonths;
    public string EmpNbr { get; set; } = string.Empty;
    [ObservableProperty]
    bool activeFlag = true;
    /// <summary>
    /// This flag and the month flags carry WahooIgnore, while CoveredMonths does not.
    /// </summary>
    [ObservableProperty][property: WahooIgnore]
    bool coveredAllYear;
    
    /// <summary>
    /// The toolkit runs a changed handler only when the value really changes, so only months that
    /// differ from value update CoveredMonths.
    /// </summary>
    partial void OnCoveredAllYearChanged(bool value)
    {
        Jan = value;
        Feb = value;
        Mar = value;
        Apr = value;
        May = value;
        Jun = value;
        Jul = value;
        Aug = value;
        Sep = value;
        Oct = value;
        Nov = value;
        Dec = value;
    }
    [ObservableProperty][property: WahooIgnore]
    bool jan;

    partial void OnJanChanged(bool value)
    {
        // The token includes its trailing comma so that removal matches one whole entry.
        CoveredMonths = ReplaceCoveredMonthsString(value, $"{nameof(Jan)},", CoveredMonths);
    }
    [ObservableProperty][property: WahooIgnore]
    bool feb;

    partial void OnFebChanged(bool value)
    {
        CoveredMonths = ReplaceCoveredMonthsString(value, $"{nameof(Feb)},", CoveredMonths);
    }
    [ObservableProperty][property: WahooIgnore]
    bool mar;

    partial void OnMarChanged(bool value)
    {
        CoveredMonths = ReplaceCoveredMonthsString(value, $"{nameof(Mar)},", CoveredMonths);
    }
    [ObservableProperty][property: WahooIgnore]
    bool apr;

    partial void OnAprChanged(bool value)
    {
        CoveredMonths = ReplaceCoveredMonthsString(value, $"{nameof(Apr)},", CoveredMonths);
    }
    [ObservableProperty][property: WahooIgnore]
    bool may;

    partial void OnMayChanged(bool value)
    {
        CoveredMonths = ReplaceCoveredMonthsString(value, $"{nameof(May)},", CoveredMonths);
    }
    [ObservableProperty][property: WahooIgnore]
    bool jun;

    partial void OnJunChanged(bool value)
    {
        CoveredMonths = ReplaceCoveredMonthsString(value, $"{nameof(Jun)},", CoveredMonths);
    }
    [ObservableProperty][property: WahooIgnore]
    bool jul;

    partial void OnJulChanged(bool value)
    {
        CoveredMonths = ReplaceCoveredMonthsString(value, $"{nameof(Jul)},", CoveredMonths);
    }
    [ObservableProperty][property: WahooIgnore]
    bool aug;

    partial void OnAugChanged(bool value)
    {
        CoveredMonths = ReplaceCoveredMonthsString(value, $"{nameof(Aug)},", CoveredMonths);
    }
    [ObservableProperty][property: WahooIgnore]
    bool sep;

    partial void OnSepChanged(bool value)
    {
        CoveredMonths = ReplaceCoveredMonthsString(value, $"{nameof(Sep)},", CoveredMonths);
    }
    [ObservableProperty][property: WahooIgnore]
    bool oct;

    partial void OnOctChanged(bool value)
    {
        CoveredMonths = ReplaceCoveredMonthsString(value, $"{nameof(Oct)},", CoveredMonths);
    }
    [ObservableProperty][property: WahooIgnore]
    bool nov;

    partial void OnNovChanged(bool value)
    {
        CoveredMonths = ReplaceCoveredMonthsString(value, $"{nameof(Nov)},", CoveredMonths);
    }
    [ObservableProperty][property: WahooIgnore]
    bool dec;

    partial void OnDecChanged(bool value)
    {
        CoveredMonths = ReplaceCoveredMonthsString(value, $"{nameof(Dec)},", CoveredMonths);
    }
    public string? FullName 
    {
        // If both parts are null, the getter returns a single space.
        get => FirstName + " " + LastName;
        set
        {
            // Expects a non-null value and keeps only the first two space-separated parts: "Ann
            // Marie Lee" gives FirstName "Ann" and LastName "Marie".
            var split = value!.Split(' ');
            FirstName = split[0];
            // A single word becomes FirstName, and LastName gets the placeholder text.
            LastName = split.Length > 1 ? split[1] : "No Last Name";
            OnPropertyChanged(nameof(FullName));
        }
    }
    /// <summary>
    /// Takes the month token with its comma, such as "Feb,", and returns the rebuilt string. A null
    /// string is treated as empty, so adding "Jan," to null gives "Jan,".
    /// </summary>
    public static string? ReplaceCoveredMonthsString(bool value, string months, string? coveredMonths)
    {
        String replacedcoveredMonths = string.Empty;
        if(coveredMonths is not null)
            replacedcoveredMonths = string.Join(",", coveredMonths.Split(',').Distinct().ToArray());
        // Continuing the example, removing "Feb," from "Jan,Feb," leaves "Jan,".
        if(!value)//remove value
            return replacedcoveredMonths.Replace(months, string.Empty);
        else//add value
            return replacedcoveredMonths + months;
    }
    /// <summary>
    /// Only turns flags on and never clears them. Unknown tokens and the empty token after the
    /// final comma match no case and are skipped. Each flag that changes also fires its handler,
    /// which rewrites CoveredMonths while this loop works on the split it made earlier.
    /// </summary>
    public void SetCoveredMonths()
    {
        if (CoveredMonths is null)
            return;
        foreach (var item in CoveredMonths.Split(','))
        {
            switch (item)
            {
                case nameof(Jan):
                    Jan = true;
                    break;
                case nameof(Feb):
                    Feb = true;
                    break;
                case nameof(Mar):
                    Mar = true;
                    break;
                case nameof(Apr):
                    Apr = true;
                    break;
                case nameof(May):
                    May = true;
                    break;
                case nameof(Jun):
                    Jun = true;
                    break;
                case nameof(Jul):
                    Jul = true;
                    break;
                case nameof(Aug):
                    Aug = true;
                    break;
                case nameof(Sep):
                    Sep = true;
                    break;
                case nameof(Oct):
                    Oct = true;
                    break;
                case nameof(Nov):
                    Nov = true;
                    break;
                case nameof(Dec):
                    Dec = true;
                    break;
            }
        }
    }
}
