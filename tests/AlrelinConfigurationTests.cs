/*
 * Checks that ConfigManager.SetDemoPasswords writes the demo passwords into the settings file, by
 * reading the file back through a second manager and then restoring the previous passwords.
 */
using System;
using Mirivio.Extentions.Configuration.Implimentation;
using Xunit;

namespace Tests
{
    [Collection("MariaDB")]
    public class AlrelinConfigurationTests
    {
        /// <summary>What the next program start reads from the settings file.</summary>
        static Config ReadBack()
        {
            // The constructor is non-public, so Activator is told to use it. A new manager reads
            // the file instead of sharing Instance's in-memory Current.
            return ((ConfigManager)Activator.CreateInstance(typeof(ConfigManager), true)).Current;
        }

        [Fact]
        public void DemoPasswordsAreSavedForTheNextStart()
        {
            var manager = ConfigManager.Instance;
            string root = manager.Current.RootPassword, password = manager.Current.Password;
            try
            {
                manager.SetDemoPasswords();
                var next = ReadBack();
                Assert.Equal(next.RootPasswordOld, next.RootPassword);
                Assert.Equal(next.RootPasswordOld, next.Password);
                Assert.Equal(manager.Current.ApplicationKey, next.ApplicationKey);
                Assert.True(manager.IsExistUserData());
            }
            finally
            {
                // Restoring and saving in finally keeps the previous passwords for later tests
                // even when an assert fails.
                manager.Current.RootPassword = root;
                manager.Current.Password = password;
                manager.Save();
            }
        }
    }
}
