using System.Diagnostics.CodeAnalysis;

using CommunityToolkit.Mvvm.ComponentModel;

using WahooORM;
namespace Galteza.Data.Tables
{
  public partial class MenuItem : WahooRecord
  {

    #region ********  CONSTRUCTOR
    public MenuItem() 
    {
    } // eof constructor
    #endregion ********  CONSTRUCTOR

    #region ********  PROPERTIES
    // temporary - observable properties
    [ObservableProperty]
    private bool _isRunning;
    [ObservableProperty]
    private bool _isFavorite;
    [ObservableProperty]
    private bool _canChangeEnabled = true;
    [ObservableProperty]
    private bool _canDeleteEnabled = true;
    [ObservableProperty]
    private bool _hasFullControl ;
    [ObservableProperty]
    private bool _isSelected;
    [ObservableProperty]
    private bool _inheritedFromGroup = true;
    [ObservableProperty]
    private bool _showAddFavorites;
    [ObservableProperty]
    private bool _showRemoveFavorites;
    [ObservableProperty]
    private int _originalMenuItemParent;
    [ObservableProperty]
    private string _groupPermissionValue;
    [ObservableProperty]
    private string _effectivePermissionValue;
    [ObservableProperty]
    private string _menuParentDescription;
    [ObservableProperty]
    private SynchronizedObservableCollection<MenuItem> _menuItems = new SynchronizedObservableCollection<MenuItem>() ;
    [ObservableProperty]
    private int _userSortOrder;


    // regular properties
    /// <summary>
    /// Primary key - MenuItemID
    /// </summary>
    [PrimaryKey, AutoGen]
    public int MenuItemId { get; set; }

    /// <summary>
    /// Named constant - MenuItem
    /// </summary>
    public int MenuIdentifier { get; set; }

    public int ParentMenuItem { get; set; }

    public string ExecuteCommandLine { get; set; }
  

    public int MenuCategory { get; set; }
    public string BitmapUri { get; set; } 
    public int HelpIndex { get; set; }                   // NOT IDENTITY COLUMN
    public int Debug { get; set; }
    public string DisplayName { get; set; } = string.Empty;
    public byte[] AvailableSecurity { get; set; } = Array.Empty<byte>();                  // NOT IDENTITY COLUMN
    public string VideoUrl { get; set; } = string.Empty;
    /// <summary>
    /// Determines whether is video available.
    /// </summary>
    /// <value>
    /// <c>true</c> if is video available; otherwise, <c>false</c>.
    /// </value>
    public bool IsVideoAvailable { get => !string.IsNullOrEmpty(VideoUrl); }

    /// <summary>
    /// Determines whether is help available.
    /// </summary>
    /// <value>
    /// <c>true</c> if is help available; otherwise, <c>false</c>.
    /// </value>
    public bool IsHelpAvailable { get => HelpIndex != 0; }

    /// <summary>
    /// Determines whether this instance can view.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance can view; otherwise, <c>false</c>.
    /// </value>
    public bool CanView { get => _canView;
      set
      {
        // SetProperty runs first so the cascade below sees the new view value; clearing view
        // forces change and delete off and locks both checkboxes, giving permission "N".
        SetProperty(ref _canView, value);
        if( value == false )
        {
          EffectivePermissionValue = "N";
          CanChange                = false;
          CanDelete                = false;
          CanDeleteEnabled         = false;
          CanChangeEnabled         = false;
        }
        else
        {
          // When view is turned on but change is already set, the stronger existing permission
          // letter is kept rather than downgraded to "V".
          if( CanChange == false )
          {
            EffectivePermissionValue = "V";
          }
          CanChangeEnabled = true;
        }
      }
    }
    bool _canView;

    /// <summary>
    /// Determines whether this instance can delete.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance can delete; otherwise, <c>false</c>.
    /// </value>
    public bool CanDelete
    { get => _canDelete;
      set
      {
        // Setting delete forces change and view on, which in turn re-run their own setters;
        // permission letter ends as "D".
        SetProperty(ref _canDelete, value);
        if( value == false )
        {
          // Clearing delete drops to "U" only when change is still held; otherwise the letter is
          // left to the other setters.
          if( CanChange == true )
          {
            EffectivePermissionValue = "U";
          }
        }
        else
        {
          EffectivePermissionValue = "D";
          CanChange = true;
          CanView   = true;
        }
      }
    }
    bool _canDelete;

    /// <summary>
    /// Determines whether this instance can change.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance can change; otherwise, <c>false</c>.
    /// </value>
    public bool CanChange
    { get => _canChange;
      set
      {
        // Clearing change cascades into CanDelete = false, so delete can never stay on without
        // change.
        SetProperty(ref _canChange, value);
        if( value == false )
        {
          if( CanView == true )
          {
            EffectivePermissionValue = "V";
          }
          CanDelete        = false;
          CanDeleteEnabled = false;
        }
        else
        {
          // With delete already on, the letter stays "D" instead of falling back to "U".
          if( CanDelete == false )
          {
            EffectivePermissionValue = "U";
          }
          // Turning change on also forces view on, keeping the order view, change, delete
          // consistent in one direction.
          CanView                  = true;
          CanDeleteEnabled         = true;
        }
      }
    }
    bool _canChange;
    /// <summary>
    /// Icon for the Menu Item
    /// </summary>
    /// <value>The menu icon.</value>
    
    public object? MenuIcon { get; set; }
    #endregion ********  PROPERTIES

    #region ********  METHODS
    /// <summary>
    /// Returns DisplayName, which defaults to an empty string rather than null.
    /// </summary>
    public override string? ToString() => DisplayName;

    #endregion ********  METHODS

  } // eof MenuItem class 

} // eof namespace
