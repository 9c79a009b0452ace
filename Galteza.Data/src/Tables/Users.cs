/*
 * Declares two records deriving from WahooRecord. In Users, the CommunityToolkit.Mvvm source
 * generator turns each [ObservableProperty] field into a public property that raises change
 * notifications, and FullName is derived from the name fields. LoginUser carries a smaller set of
 * plain properties.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Tables;
using WahooORM;

namespace Galteza.Data.Tables
{
    public partial class Users : WahooRecord
    {
        /// <summary>
        /// Built on each read, so with Firstname "Ana" and an empty Lastname it returns "Ana " with
        /// a trailing space. The name fields notify it because it has no backing field of its own.
        /// </summary>
        public string FullName => Firstname + " " + Lastname;

        /// <summary>
        /// The property: target puts PrimaryKey and AutoGen on the generated UserId property rather
        /// than on this field.
        /// </summary>
        [ObservableProperty]
        [property: PrimaryKey]
        [property: AutoGen]
        private int _userId;

        [ObservableProperty]
        private string _userName = string.Empty;

        [ObservableProperty]
        private string _passwordHash = string.Empty;

        [ObservableProperty]
        private string _passwordHash1;

        [ObservableProperty]
        private string _passwordHash2;

        [ObservableProperty]
        private string _mappedUser;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(FullName))]
        private string _firstname = string.Empty;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(FullName))]
        private string _lastname = string.Empty;

        [ObservableProperty]
        private bool _enabled;

        [ObservableProperty]
        private byte[] _permissions = [];

        [ObservableProperty]
        private DateTime? _lastPWChange;

        [ObservableProperty]
        private DateTime? _lastLogon;

        [ObservableProperty]
        private int? _imageId;

        [ObservableProperty]
        private bool _enforcePwdPolicy;

        [ObservableProperty]
        private bool _isAdmin;

        [ObservableProperty]
        private byte[] _confirmationPreferences = [];

        [ObservableProperty]
        private WahooTable<UserGroups> _userGroupsList;
    }

    public class LoginUser : WahooRecord
    {
        public int UserID { get; set; }

        public string UserName { get; set; } = string.Empty;

        public int LoginStatus { get; set; }

        public byte[] Permissions { get; set; } = [];

        public byte[] ReportPermissions { get; set; } = [];
    }
}
