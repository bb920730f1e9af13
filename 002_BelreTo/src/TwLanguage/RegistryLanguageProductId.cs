namespace TwLanguage
{
    /// <summary>
    /// Product ids for language settings; values start at zero and follow declaration order. The
    /// program stores NotConfigured as 6, so later products follow it.
    /// </summary>
    public enum RegistryLanguageProductId
    {
        TSPrintServer = 0,
        TSPrintClient,
        TSScanServer,
        TSScanClient,
        TSWebCamServer,
        TSWebCamClient,
		NotConfigured,
        TWAIN_MivaTo,
        Utilize,
        pelmeVik2_Converter,
        UI_TWAIN,
    }
}
