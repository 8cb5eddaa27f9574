using System.Runtime.Serialization;

namespace ChristmasQuotes.HelperClasses
{
    /// <summary>
    /// The parts of a Facebook user's profile that the app keeps.
    /// </summary>
    [DataContract]
    public class FBUser
    {
        [DataMember(Name = "birthday")]
        public string Birthday { get; set; }

        [DataMember(Name = "gender")]
        public string Gender { get; set; }

        [DataMember(Name = "hometown")]
        public FBHomeTown HomeTown { get; set; }
    }

    /// <summary>
    /// The user's home town, a page with an id and a name.
    /// </summary>
    [DataContract]
    public class FBHomeTown
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }
    }
}
