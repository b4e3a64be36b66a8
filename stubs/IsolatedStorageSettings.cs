// Stand-in for the phone's System.IO.IsolatedStorage.IsolatedStorageSettings: the application's
// settings, kept in a file of its isolated storage by Save and read back on first use.
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "__ApplicationSettings";
        private static IsolatedStorageSettings applicationSettings;
        private Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                if (applicationSettings == null)
                {
                    applicationSettings = new IsolatedStorageSettings();
                    using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        if (store.FileExists(FileName))
                        {
                            using (var stream = store.OpenFile(FileName, FileMode.Open))
                            {
                                applicationSettings.values = (Dictionary<string, object>)Serializer().ReadObject(stream);
                            }
                        }
                    }
                }
                return applicationSettings;
            }
        }

        public object this[string key]
        {
            get { return values[key]; }
            set { values[key] = value; }
        }

        public bool Contains(string key)
        {
            return values.ContainsKey(key);
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            object stored;
            if (values.TryGetValue(key, out stored))
            {
                value = (T)stored;
                return true;
            }
            value = default(T);
            return false;
        }

        public void Save()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var stream = store.OpenFile(FileName, FileMode.Create))
            {
                Serializer().WriteObject(stream, values);
            }
        }

        /// <summary>
        /// No known types are passed here, so values beyond the serializer's built-in types fail to
        /// save; the phone's class registers the types of the stored values.
        /// </summary>
        private static DataContractSerializer Serializer()
        {
            return new DataContractSerializer(typeof(Dictionary<string, object>));
        }
    }
}
