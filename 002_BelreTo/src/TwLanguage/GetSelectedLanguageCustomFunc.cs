namespace TwLanguage
{
    /// <summary>
    /// Hook that replaces the stored language choice (LanguageManager.GetSelectedLanguageCustom).
    /// </summary>
    public delegate string GetSelectedLanguageCustomFunc();
}
