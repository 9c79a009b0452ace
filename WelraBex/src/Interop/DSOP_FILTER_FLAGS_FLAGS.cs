using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WelraBex.Interop
{
    /// <summary>
    /// Specifies the types of objects to include in the scope.
    /// </summary>
    class DSOP_FILTER_FLAGS_FLAGS
    {
        /// <summary>
        /// Include the advanced view in the list of scopes. If this flag is not specified, a user can only select the default scope.
        /// </summary>
        public const uint DSOP_FILTER_INCLUDE_ADVANCED_VIEW = 0x00000001; // include advanced 

        /// <summary>
        /// Create a scope that contains all user objects in the scope's location
        /// </summary>
        public const uint DSOP_FILTER_USERS = 0x00000002; // user objects

        /// <summary>
        /// Create a scope that contains all built-in local groups in the scope's location.
        /// </summary>
        public const uint DSOP_FILTER_BUILTIN_GROUPS = 0x00000004; // built-in groups

        /// <summary>
        /// Create a scope that contains all well-known security principals in the scope's location
        /// </summary>
        public const uint DSOP_FILTER_WELL_KNOWN_PRINCIPALS = 0x00000008; // well known principals

        /// <summary>
        /// Create a scope that contains universal groups in a domain, that can be a member of other groups global to the domain
        /// </summary>
        public const uint DSOP_FILTER_UNIVERSAL_GROUPS_DL = 0x00000010; // universal groups

        /// <summary>
        /// Create a scope that contains universal security groups in a domain
        /// </summary>
        public const uint DSOP_FILTER_UNIVERSAL_GROUPS_SE = 0x00000020; // universal security groups

        /// <summary>
        /// Create a scope that contains enabled global groups
        /// </summary>
        public const uint DSOP_FILTER_GLOBAL_GROUPS_DL = 0x00000040; // global groups

        /// <summary>
        /// Create a scope that contains global security groups that can be members only of other groups in the domain
        /// </summary>
        public const uint DSOP_FILTER_GLOBAL_GROUPS_SE = 0x00000080; // global security groups

        /// <summary>
        /// Create a scope that contains domain local groups that can be a member only of groups in the same domain.
        /// </summary>
        public const uint DSOP_FILTER_DOMAIN_LOCAL_GROUPS_DL = 0x00000100; // domain local groups

        /// <summary>
        /// Create a scope that contains domain local security groups that can only be a member of other groups in the domain
        /// </summary>
        public const uint DSOP_FILTER_DOMAIN_LOCAL_GROUPS_SE = 0x00000200; // domain local security groups

        /// <summary>
        /// Create a scope that contains all contact objects in the specified location
        /// </summary>
        public const uint DSOP_FILTER_CONTACTS = 0x00000400; // contact objects

        /// <summary>
        /// Create a scope that contains all computer objects in the specified location
        /// </summary>
        public const uint DSOP_FILTER_COMPUTERS = 0x00000800; // computer objects

        /// <summary>
        /// Create a scope that contains all service accounts in the specified location
        /// </summary>
        public const uint DSOP_FILTER_SERVICE_ACCOUNTS = 0x00001000; // service accounts
    }

    /// <summary>
    /// The types of objects that the operation can select. These are called downlevel flags because 
    /// they are provided for backwards compatibility with the LookupAccountSid and LookupAccountName 
    /// Win32 APIs.
    /// </summary>
    class DSOP_DOWNLEVEL_FLAGS
    {
        /// <summary>
        /// Users in a scope's domain.
        /// </summary>
        public const uint DSOP_DOWNLEVEL_FILTER_USERS = 0x80000001; // DSOP_DOWNLEVEL_FILTER_USERS

        /// <summary>
        /// Nondomain local groups. With this flag, the operation returns all groups except domain local groups.
        /// </summary>
        public const uint DSOP_DOWNLEVEL_FILTER_LOCAL_GROUPS = 0x80000002; // DSOP_DOWNLEVEL_FILTER_GROUPS        

        /// <summary>
        /// Both local and global groups. With this flag, the operation returns all groups.
        /// </summary>
        public const uint DSOP_DOWNLEVEL_FILTER_GLOBAL_GROUPS = 0x80000004; // DSOP_DOWNLEVEL_FILTER_ALL_GROUPS        

        /// <summary>
        /// Computers.
        /// </summary>
        public const uint DSOP_DOWNLEVEL_FILTER_COMPUTERS = 0x80000008; // DSOP_DOWNLEVEL_FILTER_COMPUTER        

        /// <summary>
        /// The "Everyone" group for computers running Windows NT 4.0 or earlier
        /// </summary>
        public const uint DSOP_DOWNLEVEL_FILTER_WORLD = 0x80000010; // DSOP_DOWNLEVEL_FILTER_EVERYONE        

        /// <summary>
        /// Authenticated user.
        /// </summary>
        public const uint DSOP_DOWNLEVEL_FILTER_AUTHENTICATED_USER = 0x80000020; // DSOP_DOWNLEVEL_FILTER_AUTHENTICATED_USER        

        /// <summary>
        /// Anonymous user.
        /// </summary>
        public const uint DSOP_DOWNLEVEL_FILTER_ANONYMOUS = 0x80000040; // DSOP_DOWNLEVEL_FILTER_ANONYMOUS        

        /// <summary>
        /// Batch users.
        /// </summary>
        public const uint DSOP_DOWNLEVEL_FILTER_BATCH = 0x80000080; // DSOP_DOWNLEVEL_FILTER_BATCH        

        /// <summary>
        /// Creator/owner.
        /// </summary>
        public const uint DSOP_DOWNLEVEL_FILTER_CREATOR_OWNER = 0x80000100; // DSOP_DOWNLEVEL_FILTER_CREATOR_OWNER        

        /// <summary>
        /// Creator/owner group.
        /// </summary>
        public const uint DSOP_DOWNLEVEL_FILTER_CREATOR_GROUP = 0x80000200; // DSOP_DOWNLEVEL_FILTER_CREATOR_GROUP        

        /// <summary>
        /// Logins from dial-in users.
        /// </summary>
        public const uint DSOP_DOWNLEVEL_FILTER_DIALUP = 0x80000400; // DSOP_DOWNLEVEL_FILTER_DIALUP        

        /// <summary>
        /// Logins from interactive users.
        /// </summary>
        public const uint DSOP_DOWNLEVEL_FILTER_INTERACTIVE = 0x80000800; // DSOP_DOWNLEVEL_FILTER_INTERACTIVE        

        /// <summary>
        /// Logins from network users.
        /// </summary>
        public const uint DSOP_DOWNLEVEL_FILTER_NETWORK = 0x80001000; // DSOP_DOWNLEVEL_FILTER_NETWORK        

        /// <summary>
        /// Logins from services.
        /// </summary>
        public const uint DSOP_DOWNLEVEL_FILTER_SERVICE = 0x80002000; // DSOP_DOWNLEVEL_FILTER_SERVICE        

        /// <summary>
        /// Logins from the system account.
        /// </summary>
        public const uint DSOP_DOWNLEVEL_FILTER_SYSTEM = 0x80004000; // DSOP_DOWNLEVEL_FILTER_SYSTEM        

        /// <summary>
        /// Exclude all well-known principals, that are not users or groups. These include Batch, Creator/Owner, 
        /// Creator/Owner Group, Dial-up, Interactive, Network, Service and System.
        /// </summary>
        public const uint DSOP_DOWNLEVEL_FILTER_EXCLUDE_BUILTIN_GROUPS = 0x80008000; // DSOP_DOWNLEVEL_FILTER_EXCLUDE_BUILTIN_GROUPS        

        /// <summary>
        /// Terminal server users.
        /// </summary>
        public const uint DSOP_DOWNLEVEL_FILTER_TERMINAL_SERVER = 0x80010000; // DSOP_DOWNLEVEL_FILTER_TERMINAL_SERVER        

        /// <summary>
        /// All well-known security principals that are users or groups. This includes Authenticated User, Anonymous, 
        /// Batch users, Creator/ Owner, Creator/Owner Group, 
        /// Dial-up users, Interactive users, Local System, Network users, Service users and Terminal Server users.
        /// </summary>
        public const uint DSOP_DOWNLEVEL_FILTER_ALL_WELLKNOWN_SIDS = 0x80020000; // DSOP_DOWNLEVEL_FILTER_ALL_WELLKNOWN_SIDS        

        /// <summary>
        /// Local service users.
        /// </summary>
        public const uint DSOP_DOWNLEVEL_FILTER_LOCAL_SERVICE = 0x80040000; // DSOP_DOWNLEVEL_FILTER_LOCAL_SERVICE        

        /// <summary>
        /// Network Service users.
        /// </summary>
        public const uint DSOP_DOWNLEVEL_FILTER_NETWORK_SERVICE = 0x80080000; // DSOP_DOWNLEVEL_FILTER_NETWORK_SERVICE        

        /// <summary>
        /// Remote logins.
        /// </summary>
        public const uint DSOP_DOWNLEVEL_FILTER_REMOTE_LOGON = 0x80100000; // DSOP_DOWNLEVEL_FILTER_REMOTE_LOGON        

        /// <summary>
        /// Internet users.
        /// </summary>
        public const uint DSOP_DOWNLEVEL_FILTER_INTERNET_USER = 0x80200000; // DSOP_DOWNLEVEL_FILTER_INTERNET_USER        

        /// <summary>
        /// Beginning with Windows Server 2008 and Windows Vista with SP1: The object's owner.
        /// </summary>
        public const uint DSOP_DOWNLEVEL_FILTER_OWNER_RIGHTS = 0x80400000; // DSOP_DOWNLEVEL_FILTER_OWNER_RIGHTS        

        /// <summary>
        /// Beginning with Windows Server 2008 and Windows Vista with SP1: Services.
        /// </summary>
        public const uint DSOP_DOWNLEVEL_FILTER_SERVICES = 0x80800000; // DSOP_DOWNLEVEL_FILTER_SERVICES        

        /// <summary>
        /// Beginning with Windows Server 2008 and Windows Vista with SP1: Interactive and local logon users.
        /// </summary>
        public const uint DSOP_DOWNLEVEL_FILTER_LOCAL_LOGON = 0x81000000; // DSOP_DOWNLEVEL_FILTER_LOCAL_LOGON        

        /// <summary>
        /// Beginning with Windows Server 2008 and Windows Vista with SP1: This organization's certified device.
        /// </summary>
        public const uint DSOP_DOWNLEVEL_FILTER_THIS_ORG_CERT = 0x82000000; // DSOP_DOWNLEVEL_FILTER_THIS_ORG_CERT

        /// <summary>
        /// Beginning with Windows 7 and Windows Server 2008 R2: Internet Information Services (IIS) application pool.
        /// </summary>
        public const uint DSOP_DOWNLEVEL_FILTER_IIS_APP_POOL = 0x84000000;
    }
    /// <summary>
    /// Holds the name of the clipboard format under which the directory object picker returns its
    /// selection.
    /// </summary>
    class CLIPBOARD_FORMAT
    {
        /// <summary>
        /// The value is the format name itself. Data is looked up by this exact string, so it must
        /// not be changed.
        /// </summary>
        public const string CFSTR_DSOP_DS_SELECTION_LIST = "CFSTR_DSOP_DS_SELECTION_LIST";
    }
}
