/*
 * Data-contract shape of a JSON object whose "data" array holds FBUser entries, read through the
 * library's JSON serializer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace ChristmasQuotes.HelperClasses
{
    [DataContract]
    public class FBFriends
    {
        private FBUser[] m_aFriends;

        /// <summary>
        /// The JSON key "data" fills Friends; other keys in the object are ignored when reading.
        /// </summary>
        [DataMember(Name = "data")]
        public FBUser[] Friends
        {
            get
            {
                return m_aFriends;
            }
            set
            {
                m_aFriends = value;
            }
        }
    }
}
