using System.Collections.Concurrent;
using System.Collections.Generic;
using MessagePack;
using Newtonsoft.Json;

namespace Brisalia.Commons.Security
{
    [MessagePackObject]
    public class Role
    {
        /// <summary>
        /// The MessagePack keys fix the serialized layout. Changing or reusing an index breaks
        /// reading of data written earlier.
        /// </summary>
        [Key(0)] public string Name { get; set; }
        [Key(1)] public string AppId { get; set; }
        [Key(2)] public string Description { get; set; }
        [Key(3)] public RuleBehaviourType BehaviourType { get; set; }
        [Key(4)] public List<Rule> Rules { get; set; }
        [Key(5)] public List<Rule> SkipRules { get; set; }
        /// <summary>
        /// Child roles are followed by Principal only when BehaviourType is USE_CHILD_ROLES.
        /// </summary>
        [Key(6)] public List<Role> Roles { get; set; }
    }

    [MessagePackObject]
    public class Rule
    {
        [Key(0)] public string Url { get; set; }
        [Key(1)] public string Methods { get; set; }
    }


}
