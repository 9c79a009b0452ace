namespace WelraBex.Interop;

// ----------------------------
// DSOP_SCOPE_TYPE_FLAGS
//  values for flScope on DSOP_SCOPE_INIT_INFO

//
// Scope Type Flags
//
// TARGET_COMPUTER                - for targeted computer
// UPLEVEL_JOINED_DOMAIN          - for uplevel hosting domain
// DOWNLEVEL_JOINED_DOMAIN        - for downlevel joined domain
// ENTERPRISE_DOMAIN              - forest root domain
// GLOBAL_CATALOG                 - global catalog
// EXTERNAL_UPLEVEL_DOMAIN        - domain in uplevel domain's forest
// EXTERNAL_DOWNLEVEL_DOMAIN      - domain in downlevel domain's forest
// WORKGROUP                      - workgroup
// USER_ENTERED_UPLEVEL_DOMAIN    - user explicitly typed in name of an uplevel domain
// USER_ENTERED_DOWNLEVEL_DOMAIN  - user explicitly typed in name of a downlevel domain
//

// DSOP_INIT_INFO_FLAGS
//flags passed in DSOP_INIT_INFO

//
// If DSOP_FLAG_MULTISELECT is
// set, then the dialog will include a checkbox and treat the object picker
// as supporting multiselect.
//
internal class DSOP_INIT_INFO_FLAGS
{
    public const uint DSOP_FLAG_MULTISELECT = 0x00000001;
    public const uint DSOP_FLAG_SKIP_TARGET_COMPUTER_DC_CHECK = 0x00000002;

}

//flags passed in DSOP_SCOPE_INIT_INFO
internal class DSOP_SCOPE_INIT_INFO_FLAGS
{
    public const uint DSOP_SCOPE_FLAG_STARTING_SCOPE = 0x00000001;
    public const uint DSOP_SCOPE_FLAG_WANT_PROVIDER_WINNT = 0x00000002;
    public const uint DSOP_SCOPE_FLAG_WANT_PROVIDER_LDAP = 0x00000004;
    public const uint DSOP_SCOPE_FLAG_WANT_PROVIDER_GC = 0x00000008;
    /// <summary>
    /// Asks for object paths to be returned in SID form.
    /// </summary>
    public const uint DSOP_SCOPE_FLAG_WANT_SID_PATH = 0x00000010;
    public const uint DSOP_SCOPE_FLAG_WANT_DOWNLEVEL_BUILTIN_PATH = 0x00000020;

    /// <summary>
    /// Bits from here to 0x400 set which object kinds the scope's default filter shows.
    /// </summary>
    public const uint DSOP_SCOPE_FLAG_DEFAULT_FILTER_USERS = 0x00000040;
    public const uint DSOP_SCOPE_FLAG_DEFAULT_FILTER_GROUPS = 0x00000080;
    public const uint DSOP_SCOPE_FLAG_DEFAULT_FILTER_COMPUTERS = 0x00000100;
    public const uint DSOP_SCOPE_FLAG_DEFAULT_FILTER_CONTACTS = 0x00000200;
    public const uint DSOP_SCOPE_FLAG_DEFAULT_FILTER_SERVICE_ACCOUNTS = 0x00000400;

}

/// <summary>
/// Each scope type is a single bit, so several scope types can be combined in one value with
/// bitwise OR.
/// </summary>
internal class DSOP_SCOPE_TYPE_FLAGS
{
    public const uint DSOP_SCOPE_TYPE_TARGET_COMPUTER = 0x00000001;//the target computer
    public const uint DSOP_SCOPE_TYPE_UPLEVEL_JOINED_DOMAIN = 0x00000002;

    public const uint DSOP_SCOPE_TYPE_DOWNLEVEL_JOINED_DOMAIN = 0x00000004;
    public const uint DSOP_SCOPE_TYPE_ENTERPRISE_DOMAIN = 0x00000008;
    public const uint DSOP_SCOPE_TYPE_GLOBAL_CATALOG = 0x00000010;
    public const uint DSOP_SCOPE_TYPE_EXTERNAL_UPLEVEL_DOMAIN = 0x00000020;
    public const uint DSOP_SCOPE_TYPE_EXTERNAL_DOWNLEVEL_DOMAIN = 0x00000040;
    public const uint DSOP_SCOPE_TYPE_WORKGROUP = 0x00000080;

    /// <summary>
    /// These bits cover domain names that the user typed in, rather than domains the system found.
    /// </summary>
    public const uint DSOP_SCOPE_TYPE_USER_ENTERED_UPLEVEL_SCOPE = 0x00000100;
    public const uint DSOP_SCOPE_TYPE_USER_ENTERED_DOWNLEVEL_SCOPE = 0x00000200;
}
