// Stand-in of the phone's IsolatedStorageSettings: the app's settings, kept in the phone's storage
// folder (the PHONE_STORAGE setting, by default a folder in the install folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        private static IsolatedStorageSettings s_applicationSettings;
        private readonly Dictionary<string, object> m_settings = new Dictionary<string, object>();
        private readonly DataContractSerializer m_serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

        private IsolatedStorageSettings()
        {
            if (File.Exists(FilePath))
            {
                using (var stream = File.OpenRead(FilePath))
                {
                    m_settings = (Dictionary<string, object>)m_serializer.ReadObject(stream);
                }
            }
        }

        internal static string Folder =>
            Environment.GetEnvironmentVariable("PHONE_STORAGE") ?? Path.Combine(AppContext.BaseDirectory, "IsolatedStore");

        private static string FilePath => Path.Combine(Folder, "ApplicationSettings.xml");

        public static IsolatedStorageSettings ApplicationSettings =>
            s_applicationSettings ?? (s_applicationSettings = new IsolatedStorageSettings());

        /// <summary>
        /// Reading a missing key throws KeyNotFoundException.
        /// </summary>
        public object this[string key]
        {
            get { return m_settings[key]; }
            set { m_settings[key] = value; }
        }

        /// <summary>
        /// Adding a present key throws ArgumentException.
        /// </summary>
        public void Add(string key, object value)
        {
            m_settings.Add(key, value);
        }

        public void Save()
        {
            Directory.CreateDirectory(Folder);
            using (var stream = File.Create(FilePath))
            {
                m_serializer.WriteObject(stream, m_settings);
            }
        }
    }
}
