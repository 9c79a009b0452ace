/*
 * Observable user account record with name parts, password hash fields, a mapped user, enabled and
 * admin flags, timestamps and a permission byte array, keyed by a generated UserId. Every stored
 * property raises change notification through SetProperty. FullName is derived from the two name
 * parts.
 */
using System;
using WahooORM;

namespace DravelorReportViewer.Model
{
    public class Users : ObservableWahooRecord
    {
        int         _userId;
        string      _userName;
        string      _passwordHash;
        string      _passwordHash1;
        string      _passwordHash2;
        string      _mappedUser;
        string      _firstname;
        string      _lastname;
        bool        _enabled;
        DateTime?   _lastPwChange;
        DateTime?   _lastLogon;
        byte[]      _permissions;
        int?        _imageId;
        bool        _enforcePwdPolicy;
        bool        _isAdmin;

        [PrimaryKey]
        [AutoGen]
        public int UserId
        {
            get => _userId;
            set => SetProperty(ref _userId, value);
        }

        public string UserName
        {
            get => _userName;
            set => SetProperty(ref _userName, value);
        }

        public string PasswordHash
        {
            get => _passwordHash;
            set => SetProperty(ref _passwordHash, value);
        }
        
        public string PasswordHash1
        {
            get => _passwordHash1;
            set => SetProperty(ref _passwordHash1, value);
        }
        
        public string PasswordHash2
        {
            get => _passwordHash2;
            set => SetProperty(ref _passwordHash2, value);
        }

        public string MappedUser
        {
            get => _mappedUser;
            set => SetProperty(ref _mappedUser, value);
        }
        
        public string Firstname
        {
            get => _firstname;
            set
            {
                // FullName has no setter or field, so its change is raised by hand after every
                // Firstname set, whatever SetProperty decides about equality.
                SetProperty(ref _firstname, value);
                OnPropertyChanged(nameof(FullName));
            }
        }
        
        public string Lastname
        {
            get => _lastname;
            set
            {
                // Same as Firstname: keeps FullName bindings current.
                SetProperty(ref _lastname, value);
                OnPropertyChanged(nameof(FullName));
            }
        }

        public bool Enabled
        {
            get => _enabled;
            set => SetProperty(ref _enabled, value);
        }

        /// <summary>
        /// LastPWChange and LastLogon are nullable, so a missing timestamp is stored as null rather
        /// than as a default date.
        /// </summary>
        public DateTime? LastPWChange
        {
            get => _lastPwChange;
            set => SetProperty(ref _lastPwChange, value);
        }

        public DateTime? LastLogon
        {
            get => _lastLogon;
            set => SetProperty(ref _lastLogon, value);
        }

        public byte[] Permissions
        {
            get => _permissions;
            set => SetProperty(ref _permissions, value);
        }

        public int? ImageId
        {
            get => _imageId;
            set => SetProperty(ref _imageId, value);
        }
        public bool EnforcePwdPolicy
        {
            get => _enforcePwdPolicy;
            set => SetProperty(ref _enforcePwdPolicy, value);
        }
        
        public bool IsAdmin
        {
            get => _isAdmin;
            set => SetProperty(ref _isAdmin, value);
        }
        /// <summary>
        /// Plain concatenation with no trimming: Firstname "A" with Lastname null gives "A ", and
        /// two null names give a single space.
        /// </summary>
        public string FullName => Firstname + " " + Lastname;
    }
}
