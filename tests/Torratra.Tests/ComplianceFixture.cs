using System;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using Controllers;
using Torratra.Common;
using Torratra.Compliance.Resources;
using Torratra.Compliance.SQL;
using Xunit;
using Sample = Torratra.DataTypes.Sample.Sample;

namespace Torratra.Tests
{
    /// <summary>
    /// All test classes of the collection share this one fixture, so one database and one
    /// controller singleton serve the whole run, and xUnit runs these tests one after another.
    /// </summary>
    [CollectionDefinition("Compliance")]
    public sealed class ComplianceCollection : ICollectionFixture<ComplianceFixture> { }

    /// <summary>
    /// The compliance controllers as the start creates them (one per process), on a database in a temporary folder.
    /// </summary>
    public sealed class ComplianceFixture : IDisposable
    {
        public const string AdminPassword = "<initial-admin-password>";
        public const string UserPassword = "Routine#Pass1";

        /// <summary>
        /// A fresh folder per run, so no database from an earlier run is reused.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public ComplianceFixture()
        {
            Directory.CreateDirectory(Folder);
            GlobalParams.IsCompliance = true;
            WithoutSynchronizationContext(() =>
                Assert.True(ComplianceController.InitializeSingleton(Path.Combine(Folder, SqlStrings.DatabaseFileName), true)));
        }

        /// <summary>
        /// Runs the action without a synchronization context: with no UI dispatcher to return to, the events of the
        /// controllers it creates run on the thread that raises them, and an async method it starts goes on on the pool.
        /// </summary>
        public static void WithoutSynchronizationContext(Action action)
        {
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                action();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        /// <summary>
        /// A spectrum of 1901 points with peaks at 600, 1000 and 1600 cm-1, as the P-value model tests make it.
        /// </summary>
        public static Sample NewSample(Random random, string name)
        {
            // scale lies between 1000 and 1200. Each value is a rising baseline (0.2 at index 0,
            // 0.39 at 1900), plus a Gaussian of height 1 at indices 600, 1000 and 1600 that falls
            // to 1/e about seven points away, plus noise of at most ±0.001. At index 1000 that
            // gives about 1.3 × scale.
            var scale = 1000 * (1 + 0.2 * random.NextDouble());
            var intensities = Enumerable.Range(0, 1901).Select(i => (float)(scale * (0.2 + 0.0001 * i
                + new[] { 600, 1000, 1600 }.Sum(c => Math.Exp(-(i - c) * (i - c) / 50.0)) + 0.002 * (random.NextDouble() - 0.5)))).ToList();
            return new Sample { SampleId = Guid.NewGuid(), Name = name, FirstWavenumber = 400, IntensitiesCount = intensities.Count, Intensities = intensities };
        }

        public ComplianceController Compliance => ComplianceController.Singleton();

        public UsersController Users => Compliance.UsersController;

        public static SecureString Secure(string text)
        {
            var secure = new SecureString();
            foreach (var c in text)
            {
                secure.AppendChar(c);
            }
            return secure;
        }

        /// <summary>
        /// Logs in as the login screen does, after logging off whoever is logged in.
        /// </summary>
        public bool LogIn(string userName, string password)
        {
            Users.Logoff(false);
            return Users.UserLogin(Sha1Key.GuidFromString(userName), userName, Secure(password));
        }

        /// <summary>
        /// Creates a user as the administrator, with <see cref="UserPassword" /> and no password change due; leaves the user logged in.
        /// </summary>
        public void CreateUser(string userName, UserGroups group)
        {
            Assert.True(LogIn("admin", AdminPassword));
            // xUnit builds the test class anew for every test, so the user is created only the
            // first time and later calls just log in.
            if (Users.GetUser(userName) == null)
            {
                Assert.True(Users.Admin.CreateUser(userName, userName + " Full", Sha1Key.GetHash("First#Pass1"), (int)group));
                var user = Users.GetUser(userName);
                Assert.Equal(string.Empty, Users.ChangePassword(user, Secure(UserPassword), Secure(UserPassword), null, false));
            }
            Assert.True(LogIn(userName, UserPassword));
        }

        public void Dispose()
        {
            // Logs off before the folder holding the database is deleted.
            Users.Logoff(false);
            Directory.Delete(Folder, true);
        }
    }
}
