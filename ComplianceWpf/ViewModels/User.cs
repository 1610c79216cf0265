/*
 * Holds one user's editable details for binding: enabled flag, user name, full name and group,
 * each raising a property-change notification when set. A new instance starts enabled, with empty
 * names and the routine-user group. Copy overwrites all four fields from a database user record.
 */
using System;
using System.ComponentModel;
using Torratra.Compliance.Resources;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.Common;
using Torratra.Helpers;

namespace ComplianceWpf.ViewModels
{
    public class User : ViewModelBase
    {
        public User()
        {
            Enabled = true;
            UserName = String.Empty;
            FullName = String.Empty;
            Group = UserGroups.RoutineUser;
        }

        private bool _enabled;

        public bool Enabled
        {
            get { return _enabled; }
            set 
            {
                _enabled = value;
                OnPropertyChanged("Enabled");
            }
        }

        private string _userName;
        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                OnPropertyChanged("UserName");
            }
        }

        private string _fullName;

        public string FullName
        {
            get { return _fullName; }
            set
            {
                _fullName = value;
                OnPropertyChanged("FullName");
            }
        }

        private UserGroups _group;

        [Browsable(false)]
        public UserGroups Group
        {
            get { return _group; }
            set 
            {
                _group = value;
                OnPropertyChanged("Group");
            }
        }

        public string GroupName
        {
            // Derived on every read from Group.
            get { return Group.AsString(); }
        }

        public void Copy(DbUser dbUser)
        {
            // A null record leaves all current values unchanged.
            if (dbUser != null)
            {
                Enabled = dbUser.Enabled.CloneObject();
                FullName = dbUser.FullName.CloneObject();
                // GroupId is cast to the enum without a range check, so an unknown id gives an
                // unnamed enum value.
                Group = ((UserGroups)dbUser.GroupId).CloneObject();
                UserName = dbUser.UserName.CloneObject();
            }
        }
    }
}
