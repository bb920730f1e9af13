using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace CodeSigning
{
    /// <summary>
    /// Security utilities
    /// </summary>
    internal static partial class TrustVerifier
    {
        
      /// <summary>
      /// Read from the string table and parsed as a Guid on every call to VerifyFile, so it must
      /// hold valid GUID text.
      /// </summary>
      private static readonly string genericVerifyActionId;
      private static readonly System.IntPtr noUiWindowHandle;

      /// <summary>
      /// The WINTRUST_DATA structure is passed as the second parameter when WinVerifyTrust is called.
      /// </summary>
      [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
      private partial class WinTrustData
      {
        /// <summary>
        /// Fields are marshalled in declaration order and must match the WINTRUST_DATA layout;
        /// reordering or inserting fields breaks the native call.
        /// </summary>
        private uint structSize;
        private System.IntPtr policyCallbackData;
        private System.IntPtr sipClientData;
        private TrustVerifier.TrustUiOption uiChoice;
        private TrustVerifier.TrustRevocationOption revocationChecks;
        private TrustVerifier.TrustUnionKind unionChoice;
        private readonly System.IntPtr fileInfoPtr;
        private TrustVerifier.TrustStateAction stateAction;
        private System.IntPtr stateData;
        private string urlReference;
        private TrustVerifier.TrustProviderFlags providerFlags;
        private TrustVerifier.TrustUiContext uiContext;

        /// <summary>
        /// Frees the unmanaged file information
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        ~WinTrustData()
        {
          // The file information block must stay allocated until WinVerifyTrust returns; it is
          // freed only when this object is finalized.
          System.Runtime.InteropServices.Marshal.FreeCoTaskMem(this.fileInfoPtr);
        }
      }

      /// <summary>
      /// The WINTRUST_FILE_INFO structure
      /// </summary>
      [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
      private partial class TrustCatalogInfo
      {
        /// <summary>
        /// Field order must match the WINTRUST_FILE_INFO layout for the same reason as
        /// WinTrustData.
        /// </summary>
        private uint structSize;
        private readonly System.IntPtr filePathPtr;
        private System.IntPtr fileHandle;
        private System.IntPtr knownSubject;

        /// <summary>
        /// Frees the unmanaged file path
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        ~TrustCatalogInfo()
        {
          // The path memory is released only when this object is finalized.
          System.Runtime.InteropServices.Marshal.FreeCoTaskMem(this.filePathPtr);
        }
      }

      /// <summary>
      /// Verify the digital signature in the specified file, leveraging Wintrust.dll
      /// </summary>
      /// <param name="windowHandle"></param>
      /// <param name="actionId"></param>
      /// <param name="data"></param>
      /// <returns>The trust result</returns>
      [DllImport("wintrust.dll", EntryPoint = "WinVerifyTrust", ExactSpelling = true, CharSet = CharSet.Unicode)]
      private static extern TrustResult WinVerifyTrust([In]System.IntPtr windowHandle, [In, MarshalAs(UnmanagedType.LPStruct)] System.Guid actionId, [In]TrustVerifier.WinTrustData data);

      [MethodImpl(MethodImplOptions.NoInlining)]
      static TrustVerifier()
      {
        TrustVerifier.genericVerifyActionId = Localization.StringTable.Get(46572);
        // A handle of -1 tells WinVerifyTrust not to interact with the user, so no dialog appears.
        TrustVerifier.noUiWindowHandle = new System.IntPtr(-1);
      }

      /// <summary>
      /// Get an X509Certificate2 from a certificate file name.
      /// </summary>
      /// <param name="certificateFileName"></param>
      /// <returns></returns>
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static X509Certificate2 LoadCertificate(string certificateFileName)
      {
        // Throws if the file is missing or does not hold a readable certificate.
        return new X509Certificate2(certificateFileName);
      }

      /// <summary>
      /// Verify the digital signature in the specified file.
      /// </summary>
      /// <returns>The trust result for the file</returns>
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static TrustResult VerifyFile(string fileName)
      {
        TrustVerifier.WinTrustData data = new TrustVerifier.WinTrustData(fileName);
        // Throws FormatException if the action id text is not a valid GUID.
        System.Guid actionId = new System.Guid(genericVerifyActionId);
        // The native result is returned unchanged, and interpreting it is left to the caller.
        return TrustVerifier.WinVerifyTrust(noUiWindowHandle, actionId, data);
      }
    }
}
