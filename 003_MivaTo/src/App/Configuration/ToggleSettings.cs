using System.Collections.Generic;
namespace App.Configuration
{
    /// <summary>
    /// "sendOnlyFirstPage" here belongs to this group's own dictionary, separate from the same key
    /// in OutputSettings.
    /// </summary>
    internal class ToggleSettings : ITranslationSource
    {
        public bool interactive;
        public bool silent;

        public string GetLanguageName()
        {
            return "Http";
        }
        public Dictionary<string, string> GetTranslations()
        {
            return new Dictionary<string, string>
            {
                { "useSoapAction", interactive.ToString() },
                { "sendOnlyFirstPage", silent.ToString() }
            };
        }
        /// <summary>
        /// Unknown keys are ignored. Text that does not parse as a bool sets the field to false.
        /// </summary>
        public void SetTranslation(string keyName, string keyValue)
        {
            switch (keyName)
            {
                case "useSoapAction":
                    bool.TryParse(keyValue, out interactive);
                    break;
                case "sendOnlyFirstPage":
                    bool.TryParse(keyValue, out silent);
                    break;
            }
        }
    }
}
