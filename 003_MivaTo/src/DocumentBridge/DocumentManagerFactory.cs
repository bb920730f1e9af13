/*
 * Picks the document manager implementation. The COM-forwarding singleton is tried first; if
 * getting or initializing it throws, the failure is logged and the in-process DocumentManager
 * singleton is initialized and returned instead.
 */
using Diagnostics2;
using MivaToMain.DocumentManager;

namespace DocumentBridge
{
    class DocumentManagerFactory
    {
        internal static BelreTo.Interface.IDocumentManager CreateDocumentManager()
        {
            try
            {
                ComDocumentManager documentManager = ComDocumentManager.GetInstance();
                documentManager.Initialize("dummy");
                Logger.GetInstance().WriteMessage("UDM DocumentManager Success!", LogLevel.Debug, true);
                return documentManager;
            }
            catch (System.Exception e)
            {
                Logger.GetInstance().WriteMessage("UDM DocumentManager Failed!\r\n" + e.Message, LogLevel.Debug, true);
            }
            // Reached only after the try block threw. DocumentManager.Initialize accepts only the
            // key "dummy", so the same key is passed on both paths.
            Logger.GetInstance().WriteMessage("Use Direct Ref!", LogLevel.Debug, true);
            DocumentManager documentmanager = DocumentManager.Instance;
            documentmanager.Initialize("dummy");
            return documentmanager;
        }
    }
}
