/*
 * Extends GLTrans with a disposal date plus HasErrors and ErrorMessage, which
 * UncalculateFixedAssetsViewModel sets on displayed rows to flag entries that cannot be
 * uncalculated.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Tables;
using System.Diagnostics.CodeAnalysis;
using WahooORM;
namespace WelraBex.Modules.FixedAssets;

public partial class FATrans : GLTrans
{
    [ObservableProperty]
    private DateTime? _dispDate;


    [ObservableProperty]
    [WahooIgnore]
    private bool _hasErrors;

    [ObservableProperty]
    [WahooIgnore]
    private string? _errorMessage;


}
