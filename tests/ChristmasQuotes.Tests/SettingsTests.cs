/*
 * Tests that AppSettings returns defaults, adds and updates values in the folder named by
 * PHONE_STORAGE, and that its stored birth date and gender reach the ad request Phone.Run reports.
 */
using System;
using Xunit;

namespace ChristmasQuotes.Tests
{
    /// <summary>
    /// AppSettings in this process, its storage the PHONE_STORAGE folder; the tests of this class
    /// run one after another.
    /// </summary>
    public class SettingsTests
    {
        static SettingsTests()
        {
            // Points storage at a fresh folder before any test, so the first GetValueOrDefault
            // finds no key.
            Environment.SetEnvironmentVariable("PHONE_STORAGE", Phone.NewStorage());
        }

        [Fact]
        public void AMissingKeyGivesTheDefaultThenIsAddedThenUpdated()
        {
            var settings = new AppSettings();
            string second = "second";

            Assert.Equal("none", settings.GetValueOrDefault("SettingsTests", "none"));
            Assert.True(settings.AddOrUpdateValue("SettingsTests", "first"));
            Assert.Equal("first", settings.GetValueOrDefault("SettingsTests", "none"));
            Assert.True(settings.AddOrUpdateValue("SettingsTests", second));
            // Storing the value already held returns false, so AddOrUpdateValue reports whether
            // anything changed.
            Assert.False(settings.AddOrUpdateValue("SettingsTests", second));
            Assert.Equal("second", settings.GetValueOrDefault("SettingsTests", "none"));
        }

        [Fact]
        public void TheAdRequestCarriesTheStoredBirthDateAndGender()
        {
            string storage = Phone.NewStorage();
            Environment.SetEnvironmentVariable("PHONE_STORAGE", storage);
            // Built only for its setters, which write into the storage set just above.
            new AppSettings { UserBirthday = "12/25/1985", UserGender = "female" };

            Assert.StartsWith("ad requested: YOUR_AD_UNIT_ID\n", Phone.Run(Phone.NewStorage()));
            // From 12/25/1985 only year and month reach the request, as 1985/12.
            Assert.StartsWith("ad requested: YOUR_AD_UNIT_ID, gender Female, birth date 1985/12\n", Phone.Run(storage));
        }
    }
}
