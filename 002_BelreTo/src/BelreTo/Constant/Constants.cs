namespace BelreTo.Constant
{
    public static class Constants
    {
        /// <summary>Message of the exception a document manager throws before Initialize.</summary>
        public const string ERROR_NOT_INITIALIZED = "The document manager is not initialized.";
    }
}
