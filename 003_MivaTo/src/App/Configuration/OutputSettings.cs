using System.Collections.Generic;
namespace App.Configuration
{
    /// <summary>
    /// Each field is saved under the key shown in GetTranslations. SetTranslation must accept
    /// exactly those keys for a round trip.
    /// </summary>
    internal class OutputSettings : ITranslationSource
    {
        public bool verbose;
        public bool quiet;
        public string logFile;
        public string tag;
        public string outputPath;
        private string prefix;

        public string GetPrefix()
        {
            return prefix;
        }

        public void SetPrefix(string value)
        {
            prefix = value;
        }

        public string GetLanguageName()
        {
            return "Email";
        }
        public Dictionary<string, string> GetTranslations()
        {
            // A null string field is written as a null value, not as "".
            return new Dictionary<string, string>
            {
                { "useSmartSettings", verbose.ToString() },
                { "sendOnlyFirstPage", quiet.ToString() },
                { "emailReceiver", logFile },
                { "fileType", outputPath },
                { "emailPassword", GetPrefix()},
                { "emailSender", tag },
            };
        }
        /// <summary>
        /// Unknown keys are ignored. The bool keys become false when their text does not parse.
        /// </summary>
        public void SetTranslation(string keyName, string keyValue)
        {
            switch (keyName)
            {
                case "useSmartSettings":
                    bool.TryParse(keyValue, out verbose);
                    break;
                case "sendOnlyFirstPage":
                    bool.TryParse(keyValue, out quiet);
                    break;
                case "emailReceiver":
                    logFile = keyValue;
                    break;
                case "fileType":
                    outputPath = keyValue;
                    break;
                case "emailPassword":
                    SetPrefix(keyValue);
                    break;
                case "emailSender":
                    tag = keyValue;
                    break;
            }
        }
    }
}
