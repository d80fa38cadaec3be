using MessagePack;

namespace AccountService.Contracts.Localization
{
    /// <summary>
    /// Represents the language settings selected by the user
    /// </summary>
    [MessagePackObject]
    public class AvailableLanguage
    {
        /// <summary>
        /// The unique key of the chosen language
        /// </summary>
        [Key(0)]
        public string Key { get; set; }

        /// <summary>
        /// The native name of the chosen language
        /// </summary>
        [Key(1)]
        public string Name { get; set; }
    }
}
