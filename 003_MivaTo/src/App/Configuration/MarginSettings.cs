using System.Collections.Generic;
namespace App.Configuration
{
    /// <summary>
    /// Each int field is saved as decimal text under the key shown. SetTranslation reads the same
    /// keys back.
    /// </summary>
    internal class MarginSettings : ITranslationSource
    {
        public int marginTop;
        public int marginLeft;
        public int marginRight;
        public int marginBottom;

        public string GetLanguageName()
        {
            return "ScannerSettings";
        }
        public Dictionary<string, string> GetTranslations()
        {
            return new Dictionary<string, string>
            {
                { "pixelTypeMode", string.Concat(marginTop) },
                { "resolutionX", string.Concat(marginLeft) },
                { "resolutionY", string.Concat(marginRight) },
                { "brightnessContrast", string.Concat(marginBottom) }
            };
        }
        /// <summary>
        /// Unknown keys leave all fields unchanged. A value that does not parse as an int, such as
        /// "abc" or an overflowing "99999999999", sets its field to 0.
        /// </summary>
        public void SetTranslation(string keyName, string keyValue)
        {
            switch (keyName)
            {
                case "pixelTypeMode":
                    int.TryParse(keyValue, out marginTop);
                    break;
                case "resolutionX":
                    int.TryParse(keyValue, out marginLeft);
                    break;
                case "resolutionY":
                    int.TryParse(keyValue, out marginRight);
                    break;
                case "brightnessContrast":
                    int.TryParse(keyValue, out marginBottom);
                    break;
            }
        }
    }
}
