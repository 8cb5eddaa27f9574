using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.IsolatedStorage;

namespace ChristmasQuotes
{
    /// <summary>
    /// A class that stored some isolated storage data used in this app
    /// </summary>
    public class AppSettings
    {
        /// <summary>
        /// All keys of this class live in the app-wide settings dictionary; changes are written to
        /// storage only when Save is called.
        /// </summary>
        IsolatedStorageSettings isolatedStore;

        //name of Facebook access token that is saved on isolated storage
        const string FBAccessTokenKeyName = "FBAccessToken";
        //name of user home town that is saved on isolated storage
        const string UserHomeTownKey = "UserHomeTown";
        //name of user birthday that is saved on isolated storage
        const string UserBirthdayKey = "UserBirthday";
        //name of user gender that is saved on isolated storage
        const string UserGenderKey = "UserGender";

        //default value of Facebook access token that is saved on isolated storage
        const string FBAccessTokenValue = "";
        //default value of user home town that is saved on isolated storage
        const string UserHomeTownValue = "";
        //default value of user birthday that is saved on isolated storage
        const string UserBirthdayValue = "";
        //default value of user gender that is saved on isolated storage
        const string UserGenderValue = "";


        //name of app name that is saved on isolated storage
        const string AppNameKeyName = "AppName";
        //default value of app name that is saved on isolated storage
        const string AppNameValue = "Christmas Quotes";

        //name of app email that is saved on isolated storage
        const string AppEmailKeyName = "AppEmail";
        //default value of app email that is saved on isolated storage
        const string AppEmailValue = "feedback@quotes-app.example";

        /// <summary>
        /// Constructor to get the isolated storage settings for this app
        /// </summary>
        public AppSettings()
        {
            try
            {
                isolatedStore = IsolatedStorageSettings.ApplicationSettings;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Update a setting value for our application. If the setting does not
        /// exist, then add the setting.
        /// </summary>
        /// <param name="Key"></param>
        /// <param name="value"></param>
        /// <returns>True if new value added. False if existing value updated.</returns>
        public bool AddOrUpdateValue(string Key, Object value)
        {
            // True when the store was written to. False when the same object is already stored
            // under Key, or when another exception is swallowed below.
            bool valueChanged = false;

            // If the key exists
            try
            {
                // != on object compares references, so an equal string held in a different
                // instance still counts as a change and is written again.
                if (isolatedStore[Key] != value)
                {
                    // If the value has changed, update and save the setting value
                    isolatedStore[Key] = value;
                    valueChanged = true;
                }
            }
            catch (KeyNotFoundException)
            {
                // Otherwise, add the key.
                isolatedStore.Add(Key, value);
                // A missing key ends up here, so the key is added rather than assigned.
                valueChanged = true;
            }
            catch (ArgumentException)
            {
                // Otherwise, add the key.
                isolatedStore.Add(Key, value);
                valueChanged = true;
            }
            catch (Exception)
            {
            }
            // Nothing is persisted yet. The property setters below call Save right after this.
            return valueChanged;
        }

        /// <summary>
        /// Get a setting value from the isolated storage
        /// </summary>
        /// <typeparam name="valueType"></typeparam>
        /// <param name="Key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public valueType GetValueOrDefault<valueType>(string Key, valueType defaultValue)
        {
            valueType value;

            // If the key exists, retrieve the value.
            try
            {
                // A stored value of another type throws InvalidCastException here. Unlike a
                // missing key, that is not turned into the default.
                value = (valueType)isolatedStore[Key];
            }
            catch (KeyNotFoundException)
            {
                // A missing key falls back to the caller's default, and nothing is written to the
                // store.
                value = defaultValue;
            }
            catch (ArgumentException)
            {
                value = defaultValue;
            }

            return value;
        }

        /// <summary>
        /// Get the app email from the isolated storage
        /// </summary>
        public string AppEmail
        {
            get
            {
                // There is no setter, so the constant default is returned unless some other code
                // stores this key.
                return GetValueOrDefault<string>(AppEmailKeyName, AppEmailValue);
            }
        }

        /// <summary>
        /// Get the app name from the isolated storage
        /// </summary>
        public string AppName
        {
            get
            {
                return GetValueOrDefault<string>(AppNameKeyName, AppNameValue);
            }
        }

        /// <summary>
        /// Save the Facebook access token to the isolated storage
        /// </summary>
        public string FBAccessToken
        {
            get
            {
                return GetValueOrDefault<string>(FBAccessTokenKeyName, FBAccessTokenValue);
            }
            set
            {
                // Each setter saves at once, so the value survives the app being closed.
                AddOrUpdateValue(FBAccessTokenKeyName, value);
                Save();
            }
        }

        /// <summary>
        /// Save the current user's home town to the isolated storage
        /// </summary>
        public string UserHomeTown
        {
            get
            {
                return GetValueOrDefault<string>(UserHomeTownKey, UserHomeTownValue);
            }
            set
            {
                AddOrUpdateValue(UserHomeTownKey, value);
                Save();
            }
        }

        /// <summary>
        /// Save the current user's birthday to the isolated storage
        /// </summary>
        public string UserBirthday
        {
            get
            {
                return GetValueOrDefault<string>(UserBirthdayKey, UserBirthdayValue);
            }
            set
            {
                AddOrUpdateValue(UserBirthdayKey, value);
                Save();
            }
        }

        /// <summary>
        /// Save the current user's gender to the isolated storage
        /// </summary>
        public string UserGender
        {
            get
            {
                return GetValueOrDefault<string>(UserGenderKey, UserGenderValue);
            }
            set
            {
                AddOrUpdateValue(UserGenderKey, value);
                Save();
            }
        }

        /// <summary>
        /// Save the user data to the isolated storage
        /// </summary>
        public void Save()
        {
            // Flushes every pending settings change, not only the one just made.
            isolatedStore.Save();
        }
    }
}
