namespace TwLanguage
{
    /// <summary>
    /// Product ids for language settings; values start at zero and follow declaration order, so new
    /// products go before NotConfigured.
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
    }
}
