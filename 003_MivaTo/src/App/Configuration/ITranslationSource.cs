using System.Collections.Generic;

namespace App.Configuration
{
    /// <summary>
    /// One section of the settings file: its element name, its values by key, and one loaded value
    /// applied back.
    /// </summary>
    internal interface ITranslationSource
    {
        string GetLanguageName();

        Dictionary<string, string> GetTranslations();

        void SetTranslation(string keyName, string keyValue);
    }

    /// <summary>Where the scanner takes its paper from; saved as its number.</summary>
    internal enum TransferMode
    {
        Flatbed,
        Feeder
    }
}
