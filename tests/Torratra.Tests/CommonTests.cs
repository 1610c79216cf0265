/*
 * Checks the Torratra.Common helpers against results worked out separately. DES licence encryption
 * is undone with the framework's own DES decryptor, RSA signatures are checked with the public key
 * alone, and SHA-1 hashes and name-based GUIDs are compared with fixed values. JSON, BSON and zip
 * files are written to a fresh temporary folder, read back, and the folder is deleted in a finally
 * block. GlobalDateTime must map a UTC time to Unix seconds and back. ThreadedEvent must call each
 * handler directly or, when raised from another thread, post through the context it captured when
 * built, and ERR must write to the log files that DataLocations names.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Torratra.Common;
using ICSharpCode.SharpZipLib.Zip;
using Torratra.DataTypes;
using Xunit;

namespace Torratra.Tests
{
    public class CommonTests
    {
        [Fact]
        public void DesLicenseEncryptIsDesCbcUnderTheKeysHash()
        {
            var data = Encoding.UTF8.GetBytes("licence for serial 12345");
            var cipher = Des.LicenseEncrypt("device-key", data);

            // Only the first data.Length bytes are compared, because the 24-byte text gains a
            // whole block of padding and the cipher comes out at 32 bytes.
            Assert.NotEqual(data, cipher.Take(data.Length));
            Assert.NotEqual(cipher, Des.LicenseEncrypt("other-key", data));
            // Rebuilds the cipher with the framework's DES: CBC with this fixed IV, and a key made
            // of the first 8 characters of the lower-cased hex SHA-1 of the key string, taken as
            // UTF-8 bytes. Getting the plain text back pins down how LicenseEncrypt derives its
            // key.
            using (var des = new DESCryptoServiceProvider { Mode = CipherMode.CBC, IV = new byte[] { 160, 11, 192, 13, 16, 8, 128, 6 } })
            {
                des.Key = Encoding.UTF8.GetBytes(Sha1Key.GetHash("device-key").ToLower().Substring(0, 8));
                Assert.Equal(data, des.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }

        [Fact]
        public void RsaSignatureVerifiesWithThePublicKeyOnlyForTheSignedHash()
        {
            var keys = Rsa.GetNewParameters();
            var publicKey = Rsa.GetPublicProperties(keys);
            var hash = Sha1Key.ComputeHash("signed record");

            var signature = Rsa.SignData(hash, keys);

            // An RSA key written as XML carries its private exponent in a D element, so the
            // missing element shows that only the public part is kept.
            Assert.DoesNotContain("<D>", publicKey);
            Assert.True(Rsa.VerifySignedData(hash, signature, publicKey));
            // The same signature checked against the hash of a different text must fail.
            Assert.False(Rsa.VerifySignedData(Sha1Key.ComputeHash("altered record"), signature, publicKey));
            // Signing with a key string that has no private part gives null rather than a
            // signature or an exception.
            Assert.Null(Rsa.SignData(hash, publicKey));
        }

        [Fact]
        public void Sha1KeyHashesAndMakesNameBasedGuids()
        {
            // The expected value is the SHA-1 digest of "abc" as 40 upper-case hex digits with no
            // separators, and ComputeHash must give the same 20 bytes.
            Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", Sha1Key.GetHash("abc"));
            Assert.Equal(Sha1Key.GetHash("abc"), BitConverter.ToString(Sha1Key.ComputeHash("abc")).Replace("-", ""));
            // RFC 4122 version 5 name-based UUID in the OID namespace
            Assert.Equal(new Guid("06fdadf1-729d-5183-becc-b595c45fbeed"), Sha1Key.GuidFromString("Torratra"));
            // An empty name maps to Guid.Empty and not to a hashed GUID.
            Assert.Equal(Guid.Empty, Sha1Key.GuidFromString(string.Empty));
        }

        /// <summary>
        /// Plain data type for the JSON and BSON round trip.
        /// </summary>
        public class Settings
        {
            public string Name { get; set; }
            public int[] Values { get; set; }
        }

        [Fact]
        public void JsonToolsSavesAndLoadsFilesPlainAndEncrypted()
        {
            // A GUID-named folder keeps repeated or parallel runs apart.
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            try
            {
                var settings = new Settings { Name = "Raman", Values = new[] { 785, 1064 } };
                var json = Path.Combine(folder, "settings.json");
                var bson = Path.Combine(folder, "settings.bin");

                Assert.True(JsonTools.SerializeFile(settings, json));
                Assert.True(JsonTools.SerializeFileToBson(settings, bson));

                Assert.Contains("\"Raman\"", File.ReadAllText(json));
                // BSON stores strings as UTF-8, so if the name cannot be found as text, the .bin
                // file is more than plain BSON.
                Assert.DoesNotContain("Raman", Encoding.UTF8.GetString(File.ReadAllBytes(bson)));
                foreach (var loaded in new[] { JsonTools.DeserializeFile<Settings>(json), JsonTools.DeserializeFileFromBson<Settings>(bson) })
                {
                    Assert.Equal("Raman", loaded.Name);
                    Assert.Equal(new[] { 785, 1064 }, loaded.Values);
                }
                // A missing file gives null instead of an exception.
                Assert.Null(JsonTools.DeserializeFile<Settings>(Path.Combine(folder, "missing.json")));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ZippingToolsZipsTheSupportFolderAndLocksTheManufacturersCopy()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var errors = Path.Combine(folder, "errors");
            Directory.CreateDirectory(Path.Combine(errors, "DatabaseSST"));
            File.WriteAllText(Path.Combine(errors, "LogError.txt"), "log line");
            File.WriteAllText(Path.Combine(errors, "DatabaseSST", "20_01_01"), "{}");
            try
            {
                var plain = Path.Combine(folder, "SupportFile.zip");
                var locked = Path.Combine(folder, "DeviceSupport.zip");
                // The two calls write the same tree twice, once as an ordinary zip and once as a
                // password-protected one.
                Assert.True(ZippingTools.FastZipDirectory(errors, plain, true, false));
                Assert.True(ZippingTools.FastZipVelvivelDirectory(errors, locked, true));
                // A missing source folder gives false and leaves no zip file behind.
                Assert.False(ZippingTools.FastZipDirectory(Path.Combine(folder, "missing"), Path.Combine(folder, "none.zip"), true));
                Assert.False(File.Exists(Path.Combine(folder, "none.zip")));

                using (var zip = new ZipFile(plain))
                {
                    // Entry names are relative to the zipped folder and use forward slashes. They
                    // are sorted first because no order inside the archive is assumed.
                    Assert.Equal(new[] { "DatabaseSST/20_01_01", "LogError.txt" }, zip.Cast<ZipEntry>().Select(x => x.Name).OrderBy(x => x));
                    Assert.Equal("log line", new StreamReader(zip.GetInputStream(zip.GetEntry("LogError.txt"))).ReadToEnd());
                }

                using (var zip = new ZipFile(locked))
                {
                    var entry = zip.GetEntry("LogError.txt");
                    Assert.True(entry.IsCrypted);
                    // The encrypted entry can't be read until the zip's password is set to
                    // SecurityStrings.CommonZipPassword.
                    Assert.ThrowsAny<Exception>(() => new StreamReader(zip.GetInputStream(entry)).ReadToEnd());
                    zip.Password = SecurityStrings.CommonZipPassword;
                    Assert.Equal("log line", new StreamReader(zip.GetInputStream(entry)).ReadToEnd());
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void GlobalDateTimeConvertsBetweenUtcAndUnixTime()
        {
            var utc = new DateTime(2024, 2, 29, 12, 30, 15, DateTimeKind.Utc);
            var time = new GlobalDateTime(utc);

            // The number is the count of seconds from the Unix epoch to the UTC time built above.
            Assert.Equal(1709209815, time.UnixTime);
            Assert.True(time.Equals(utc));
            // The test expects the same instant, converted to a local-kind DateTime, not to count
            // as equal.
            Assert.False(time.Equals(utc.ToLocalTime()));
            Assert.Equal(utc, new GlobalDateTime(1709209815L).ToDateTime().UtcDateTime);
            // GlobalDateTime(true) is read before UtcNow, so the difference is at most 0. The -2
            // lower bound allows for a second boundary passing between the two reads.
            Assert.InRange(new GlobalDateTime(true).UnixTime - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -2, 0);
        }

        [Fact]
        public void ThreadedEventDeliversToEverySubscriber()
        {
            var source = new ThreadedEvent<TypedEventArgs<string>>();
            var received = new StringBuilder();
            source.Event += (sender, args) => received.Append("a:" + args.Data);
            source.Event += (sender, args) => received.Append(" b:" + args.Data);

            source.Raise(new TypedEventArgs<string>("synced"));

            // Both handlers have already run, in the order they were added, when Raise returns.
            Assert.Equal("a:synced b:synced", received.ToString());
        }

        /// <summary>
        /// Keeps each post instead of running it, so the test can see that a raise went through the
        /// context and then run the callback itself.
        /// </summary>
        private class QueueContext : SynchronizationContext
        {
            public int Posted;
            public SendOrPostCallback Callback;

            public override void Post(SendOrPostCallback d, object state)
            {
                Posted++;
                Callback = d;
            }
        }

        [Fact]
        public void ThreadedEventRaisedOnAnotherThreadGoesThroughTheCreatorsContext()
        {
            var context = new QueueContext();
            var previous = SynchronizationContext.Current;
            // ThreadedEvent takes the current context when it is built. The queue context is
            // therefore set only around the constructor, and the old one is restored in the
            // finally block so the test thread is left as it was.
            SynchronizationContext.SetSynchronizationContext(context);
            ThreadedEvent<EventArgs> source;
            try
            {
                source = new ThreadedEvent<EventArgs>();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
            var calls = 0;
            source.Event += (sender, args) => calls++;

            var worker = new Thread(() => source.Raise());
            worker.Start();
            worker.Join();

            // Raising from the worker called no handler. It only posted once to the creator's
            // context.
            Assert.Equal(0, calls);
            Assert.Equal(1, context.Posted);
            // Running the posted callback is what delivers the event.
            context.Callback(null);
            Assert.Equal(1, calls);
        }

        [Fact]
        public void ErrRecordsAndLogsAnError()
        {
            var err = new ERR(false);
            // A fresh GUID in the message lets the test find this run's line in a log file that
            // may hold earlier runs.
            var message = "interlock open " + Guid.NewGuid();

            err.SetError(ErrorCodeEnum.InterlockUnSafe, message);
            err.LogError();

            Assert.True(err.IsAnError);
            Assert.Equal(ErrorCodeEnum.InterlockUnSafe, err.ErrorCode);
            var entry = File.ReadAllLines(DataLocations.Load().SoftwareLogFilePath).Last(l => l.Contains(message));
            Assert.Contains("InterlockUnSafe", entry);
            // The logged line must also name the test method that set the error.
            Assert.Contains(nameof(ErrRecordsAndLogsAnError), entry);

            err.LogException(new InvalidOperationException("port closed"));
            Assert.Contains("port closed", File.ReadAllText(DataLocations.Load().NlogFilePath));

            // CleanError clears the error flag that SetError raised.
            err.CleanError();
            Assert.False(err.IsAnError);
        }
    }
}
