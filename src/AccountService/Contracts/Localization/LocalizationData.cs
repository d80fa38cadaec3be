using System;
using System.Collections.Generic;
using MessagePack;

namespace AccountService.Contracts.Localization
{
    /// <summary>
    /// Represents the language settings for all accounts
    /// </summary>
    [MessagePackObject]
    public class LocalizationData
    {
        /// <summary>
        /// The available languages
        /// </summary>
        [Key(0)]
        public Dictionary<string, LocizeLanguage> Languages { get; set; }

        /// <summary>
        /// The global translation strings for each namespace and language
        /// </summary>
        [Key(1)]
        public LocalizationNamespaces GlobalTranslations { get; set; }

        /// <summary>
        /// The custom translation strings for each namespace and language per account
        /// </summary>
        [Key(2)]
        public Dictionary<Guid, LocalizationNamespaces> AccountSpecificTranslations;
    }



    /// <summary>
    /// Represents a locize language, whether it has been updated and its completeness 
    /// </summary>
    [MessagePackObject]
    public class LocizeLanguage
    {
        /// <summary>
        /// The name of the language
        /// </summary>
        [Key(0)]
        public string Name { get; set; }

        /// <summary>
        /// The native name of the language
        /// </summary>
        [Key(1)]
        public string NativeName { get; set; }

        /// <summary>
        /// Whether this language is marked as a reference language on locize
        /// </summary>
        [Key(2)]
        public bool IsReferenceLanguage { get; set; }

        /// <summary>
        /// Percentages of translation completeness for each namespace 
        /// </summary>
        [Key(3)]
        public Dictionary<string, float> Translated { get; set; }
    }

    /// <summary>
    /// Represents a class that contains all namespaces
    /// </summary>
    [MessagePackObject]
    public class LocalizationNamespaces
    {
        /// <summary>
        /// The namespaces and their languages and their messages
        /// </summary>
        [Key(0)]
        public Dictionary<string, Namespace> Namespaces { get; set; }
    }

    /// <summary>
    /// Represents a namespace in locize
    /// </summary>
    [MessagePackObject]
    public class Namespace
    {
        /// <summary>
        /// Every language in this namespace and its messages
        /// </summary>
        [Key(0)]
        public Dictionary<string, Language> Languages { get; set; }
    }

    /// <summary>
    /// A class that holds all the messages for a specific language
    /// </summary>
    [MessagePackObject]
    public class Language
    {
        /// <summary>
        /// Every language in this namespace a pair of key: value where keys are the keys in the UI that need to be translated and the values, obviously, the translated text
        /// </summary>
        [Key(0)]
        public Dictionary<string, string> Messages { get; set; }
    }
}
