using System;
using System.Linq;
using Newtonsoft.Json;
using Torratra.Common;
using Torratra.DataTypes;

namespace Torratra.Compliance.ORM.VirtualObjects
{
    /// <summary>
    /// A user of the software.
    /// </summary>
    public class DbUser
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DbUser" /> class.
        /// </summary>
        public DbUser()
        {
        }

        /// <summary>
        /// Intializes a new instance of the DbUser class.
        /// </summary>
        /// <param name="userName">The username of the user.</param>
        /// <param name="fullName">The full name of the user.</param>
        /// <param name="password">The password of the user.</param>
        /// <param name="group">The user role.</param>
        public DbUser(string userName, string fullName, string password, int group)
        {
            // The id is computed from userName by Sha1Key.GuidFromString rather than generated, so
            // it is tied to the name given here.
            UserId = Sha1Key.GuidFromString(userName);
            UserName = userName;
            FullName = fullName;
            Password = password;
            GroupId = group;
            Enabled = true;
            // Created and PasswordChanged take one shared timestamp, so a new account's password
            // counts as set at creation time.
            Created = PasswordChanged = (long) new GlobalDateTime(true).UnixTime;
            // DateTime.MinValue, marked UTC so no local offset applies, stands for no login yet;
            // its Unix time is negative, -62135596800 when counted in seconds.
            LastLogin = (long) new GlobalDateTime(DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc)).UnixTime;
            ChangePassword = false;
            PasswordFailCount = 0;
            RsaXmlParameters = Rsa.GetNewParameters();
            // Empty rather than null, because Equals calls SequenceEqual on this array and would
            // throw on null.
            RecentPasswords = new string[0];
        }

        /// <summary>
        /// Gets or sets the user id.
        /// </summary>
        public virtual Guid UserId { get; set; }

        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        public virtual string UserName { get; set; }

        /// <summary>
        /// Gets or sets the full name of the user.
        /// </summary>
        public virtual string FullName { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        public virtual string Password { get; set; }

        /// <summary>
        /// Gets or sets the user group.
        /// </summary>
        public virtual int GroupId { get; set; }

        /// <summary>
        /// Gets or sets the flag indicating if the user is enabled.
        /// </summary>
        public virtual bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets the creation date.
        /// </summary>
        public virtual long Created { get; set; }

        /// <summary>
        /// Gets or sets the last login time.
        /// </summary>
        public virtual long LastLogin { get; set; }

        /// <summary>
        /// Gets or sets the last time the password changed.
        /// </summary>
        public virtual long PasswordChanged { get; set; }

        /// <summary>
        /// Gets or sets the flag indicating the user must change their password at
        /// their next login.
        /// </summary>
        public virtual bool ChangePassword { get; set; }

        /// <summary>
        /// Gets or sets the number of consecutive times the user failed to enter their
        /// correct password.
        /// </summary>
        public virtual int PasswordFailCount { get; set; }

        /// <summary>
        /// Gets or sets the user's RSA key as XML parameters.
        /// </summary>
        public virtual string RsaXmlParameters { get; set; }

        /// <summary>
        /// Gets or sets the user's recent passwords.
        /// </summary>
        public virtual string[] RecentPasswords { get; set; }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // A null or non-DbUser argument gives false. UserName, FullName, Password and
            // RecentPasswords must be non-null on this instance, or the calls below throw.
            var eq = obj is DbUser;
            if (eq)
            {
                var y = (DbUser) obj;
                eq &= UserId.Equals(y.UserId);
                // String.Equals here is ordinal and case-sensitive, so "Admin" and "admin" differ.
                eq &= UserName.Equals(y.UserName);
                eq &= FullName.Equals(y.FullName);
                eq &= Password.Equals(y.Password);
                eq &= GroupId == y.GroupId;
                eq &= Enabled == y.Enabled;
                eq &= Created == y.Created;
                eq &= PasswordChanged == y.PasswordChanged;
                eq &= LastLogin == y.LastLogin;
                eq &= ChangePassword == y.ChangePassword;
                eq &= PasswordFailCount == y.PasswordFailCount;
                // == tolerates null on either side, unlike the Equals calls above.
                eq &= RsaXmlParameters == y.RsaXmlParameters;
                eq &= RecentPasswords.SequenceEqual(y.RecentPasswords);
            }
            return eq;
        }

        /// <summary>
        /// Converts a DbUser value into a User.
        /// </summary>
        /// <returns>The converted value.</returns>
        public virtual User ToUser()
        {
            // Only these four fields reach User; password, key, flags and timestamps stay on
            // DbUser. UserGuid uses the default Guid format, 36 characters with hyphens.
            return new User
            {
                FullName = FullName,
                UserGuid = UserId.ToString(),
                UserName = UserName,
                GroupId = GroupId
            };
        }
    }
}
