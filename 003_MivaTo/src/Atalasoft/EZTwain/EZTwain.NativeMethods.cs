/*
 * Declares P/Invoke entry points into the native EZTwain library. The library drives TWAIN
 * scanners and also handles DIB images, capability containers, barcode, OCR, PDF and upload calls.
 * The private externs return a pointer to an ANSI string instead of a string. That keeps the
 * marshaler from freeing native memory, but the caller must copy the text into a managed string
 * itself. The public externs are called directly. A scan opens a source, sets units, resolution,
 * pixel type and paper size, calls Acquire, and releases the returned DIB with DIB_Free.
 * Capability queries return an int container handle that is read through the CONTAINER_ functions
 * and then released with CONTAINER_Free.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Atalasoft.EZTwain
{
    /// <summary>
    /// The entry points of the native EZTwain library (Eztwain4.dll) that the binding calls: source
    /// selection, capability containers, DIB buffers and the string getters wrapped in EZTwain.cs.
    /// </summary>
    public abstract partial class EZTwain
    {
        /// <summary>
        /// Every declaration binds to this module name. The loader resolves it at the first extern
        /// call, so a missing DLL surfaces there as DllNotFoundException rather than at startup.
        /// </summary>
        private const string EZTwainLibrary = "Eztwain4.dll";

        /// <summary>
        /// The IntPtr return is a native ANSI string that must be copied, for example with
        /// Marshal.PtrToStringAnsi. The same holds for every private extern down to ks.
        /// </summary>
        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_SourceName", CharSet = CharSet.Ansi)]
        private static extern IntPtr jy();

        [DllImport(EZTwainLibrary, EntryPoint = "DIB_PrinterName", CharSet = CharSet.Ansi)]
        private static extern IntPtr jz(int i);

        /// <summary>
        /// hdoc is a native document handle passed through unchanged.
        /// </summary>
        [DllImport(EZTwainLibrary, EntryPoint = "DOC_Filename", CharSet = CharSet.Ansi)]
        private static extern IntPtr ka(IntPtr hdoc);

        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_ExtensionFromFormat", CharSet = CharSet.Ansi)]
        private static extern IntPtr kb(int nFF, string sDefExt);

        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_TiffTagAscii", CharSet = CharSet.Ansi)]
        private static extern IntPtr kc(string sFilename, int nPage, int nTag);

        [DllImport(EZTwainLibrary, EntryPoint = "PDF_DocumentProperty", CharSet = CharSet.Ansi)]
        private static extern IntPtr kd(string sFilename, string sProperty);

        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_LastOutputFile", CharSet = CharSet.Ansi)]
        private static extern IntPtr ke();

        [DllImport(EZTwainLibrary, EntryPoint = "UPLOAD_Response", CharSet = CharSet.Ansi)]
        private static extern IntPtr kf();

        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_LastErrorText", CharSet = CharSet.Ansi)]
        private static extern IntPtr kg();

        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_NextSourceName", CharSet = CharSet.Ansi)]
        private static extern IntPtr kh();

        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_DefaultSourceName", CharSet = CharSet.Ansi)]
        private static extern IntPtr ki();

        [DllImport(EZTwainLibrary, EntryPoint = "BARCODE_EngineName", CharSet = CharSet.Ansi)]
        private static extern IntPtr kj(int nEngine);

        [DllImport(EZTwainLibrary, EntryPoint = "BARCODE_TypeName", CharSet = CharSet.Ansi)]
        private static extern IntPtr kk(int nType);

        [DllImport(EZTwainLibrary, EntryPoint = "BARCODE_Text", CharSet = CharSet.Ansi)]
        private static extern IntPtr kl(int n);

        [DllImport(EZTwainLibrary, EntryPoint = "OCR_EngineName", CharSet = CharSet.Ansi)]
        private static extern IntPtr km(int nEngine);

        [DllImport(EZTwainLibrary, EntryPoint = "OCR_Text", CharSet = CharSet.Ansi)]
        private static extern IntPtr kn();

        /// <summary>
        /// hcon is the int container handle returned by Get or GetCurrent, and n picks an item in
        /// it.
        /// </summary>
        [DllImport(EZTwainLibrary, EntryPoint = "CONTAINER_StringValue", CharSet = CharSet.Ansi)]
        private static extern IntPtr ko(int hcon, int n);

        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_CustomData", CharSet = CharSet.Ansi)]
        private static extern IntPtr kp();

        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_ExtendedInfoString", CharSet = CharSet.Ansi)]
        private static extern IntPtr kq(int eiCode, int n);

        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_LogFileName", CharSet = CharSet.Ansi)]
        private static extern IntPtr kr();

        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_BuildName", CharSet = CharSet.Ansi)]
        private static extern IntPtr ks();

        /// <summary>
        /// DIB_Size reports a byte count for the DIB behind hdib without changing or freeing the
        /// handle.
        /// </summary>
        [DllImport(EZTwainLibrary, EntryPoint = "DIB_Size", CharSet = CharSet.Ansi)]
        public static extern int DIB_Size(IntPtr hdib);

        /// <summary>
        /// The byte array is pinned and passed as a pointer for this call only. nbMax tells the
        /// native side its capacity, so it must not exceed pBuffer.Length or writes could run past
        /// the array.
        /// </summary>
        [DllImport(EZTwainLibrary, EntryPoint = "DIB_WriteToBuffer", CharSet = CharSet.Ansi)]
        public static extern int DIB_WriteToBuffer(IntPtr hdib, int nFormat, byte[] pBuffer, int nbMax);

        /// <summary>
        /// nBytes must not exceed pBuffer.Length. The returned DIB handle is native memory the
        /// caller releases with DIB_Free.
        /// </summary>
        [DllImport(EZTwainLibrary, EntryPoint = "DIB_LoadFromBuffer", CharSet = CharSet.Ansi)]
        public static extern IntPtr DIB_LoadFromBuffer(byte[] pBuffer, int nBytes);

        /// <summary>
        /// A bool return or argument crosses as a 4-byte Win32 BOOL, the P/Invoke default.
        /// </summary>
        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_OpenSource", CharSet = CharSet.Ansi)]
        public static extern bool OpenSource(string sSourceName);

        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_CloseSource", CharSet = CharSet.Ansi)]
        public static extern bool CloseSource();

        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_UnloadSourceManager", CharSet = CharSet.Ansi)]
        public static extern bool UnloadSourceManager();

        /// <summary>
        /// Returns the TWAIN session state number defined by the TWAIN standard, which runs from 1
        /// to 7.
        /// </summary>
        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_State", CharSet = CharSet.Ansi)]
        public static extern int State();

        /// <summary>
        /// GetSourceList prepares the source list that GetNextSourceName then reads one name per
        /// call.
        /// </summary>
        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_GetSourceList", CharSet = CharSet.Ansi)]
        public static extern bool GetSourceList();

        /// <summary>
        /// The StringBuilder's capacity is the buffer handed to native code, so it must be
        /// allocated large enough before the call.
        /// </summary>
        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_GetNextSourceName", CharSet = CharSet.Ansi)]
        public static extern bool GetNextSourceName(StringBuilder sName);

        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_GetDefaultSourceName", CharSet = CharSet.Ansi)]
        public static extern bool GetDefaultSourceName(StringBuilder sName);

        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_SetCurrentUnits", CharSet = CharSet.Ansi)]
        public static extern bool SetCurrentUnits(int nUnits);

        /// <summary>
        /// The result is a container handle, not the value itself. Read it with the CONTAINER_
        /// functions and release it with CONTAINER_Free.
        /// </summary>
        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_Get", CharSet = CharSet.Ansi)]
        public static extern int Get(int uCap);

        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_GetCurrent", CharSet = CharSet.Ansi)]
        public static extern int GetCurrent(int uCap);

        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_SetResolution", CharSet = CharSet.Ansi)]
        public static extern bool SetResolution(double dRes);

        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_GetXResolution", CharSet = CharSet.Ansi)]
        public static extern double GetXResolution();

        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_GetCurrentThreshold", CharSet = CharSet.Ansi)]
        public static extern double GetCurrentThreshold();

        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_SetPaperSize", CharSet = CharSet.Ansi)]
        public static extern bool SetPaperSize(int nPaper);

        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_HasFeeder", CharSet = CharSet.Ansi)]
        public static extern bool HasFeeder();

        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_ProbablyHasFlatbed", CharSet = CharSet.Ansi)]
        public static extern bool ProbablyHasFlatbed();

        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_IsFeederSelected", CharSet = CharSet.Ansi)]
        public static extern bool IsFeederSelected();

        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_UniversalLicense", CharSet = CharSet.Ansi)]
        public static extern void UniversalLicense(string sKey, int n);

        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_SetAppTitle", CharSet = CharSet.Ansi)]
        public static extern void SetAppTitle(string sTitle);

        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_SetPixelType", CharSet = CharSet.Ansi)]
        public static extern bool SetPixelType(int nPixType);

        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_SetMultiTransfer", CharSet = CharSet.Ansi)]
        public static extern void SetMultiTransfer(bool bMulti);

        /// <summary>
        /// hwndApp is the owner window for the source's dialog. The result is a DIB handle that the
        /// caller owns until DIB_Free; check it for IntPtr.Zero before use.
        /// </summary>
        [DllImport(EZTwainLibrary, EntryPoint = "TWAIN_Acquire", CharSet = CharSet.Ansi)]
        public static extern IntPtr Acquire(IntPtr hwndApp);

        [DllImport(EZTwainLibrary, EntryPoint = "DIB_Free", CharSet = CharSet.Ansi)]
        public static extern void DIB_Free(IntPtr hdib);

        /// <summary>
        /// After this call the handle must not be read again.
        /// </summary>
        [DllImport(EZTwainLibrary, EntryPoint = "CONTAINER_Free", CharSet = CharSet.Ansi)]
        public static extern void CONTAINER_Free(int hcon);

        /// <summary>
        /// The format tells which readers apply. Item containers are read with ItemCount, ItemType,
        /// IntValue, FloatValue and CurrentValueInt; range containers with MinValue, MaxValue and
        /// StepSize.
        /// </summary>
        [DllImport(EZTwainLibrary, EntryPoint = "CONTAINER_Format", CharSet = CharSet.Ansi)]
        public static extern int CONTAINER_Format(int hcon);

        [DllImport(EZTwainLibrary, EntryPoint = "CONTAINER_ItemCount", CharSet = CharSet.Ansi)]
        public static extern int CONTAINER_ItemCount(int hcon);

        [DllImport(EZTwainLibrary, EntryPoint = "CONTAINER_ItemType", CharSet = CharSet.Ansi)]
        public static extern int CONTAINER_ItemType(int hcon);

        [DllImport(EZTwainLibrary, EntryPoint = "CONTAINER_IntValue", CharSet = CharSet.Ansi)]
        public static extern int CONTAINER_IntValue(int hcon, int n);

        [DllImport(EZTwainLibrary, EntryPoint = "CONTAINER_FloatValue", CharSet = CharSet.Ansi)]
        public static extern double CONTAINER_FloatValue(int hcon, int n);

        [DllImport(EZTwainLibrary, EntryPoint = "CONTAINER_CurrentValueInt", CharSet = CharSet.Ansi)]
        public static extern int CONTAINER_CurrentValueInt(int hcon);

        /// <summary>
        /// Bounds and step come back as double so that fractional values such as resolutions
        /// survive.
        /// </summary>
        [DllImport(EZTwainLibrary, EntryPoint = "CONTAINER_MinValue", CharSet = CharSet.Ansi)]
        public static extern double CONTAINER_MinValue(int hcon);

        [DllImport(EZTwainLibrary, EntryPoint = "CONTAINER_MaxValue", CharSet = CharSet.Ansi)]
        public static extern double CONTAINER_MaxValue(int hcon);

        [DllImport(EZTwainLibrary, EntryPoint = "CONTAINER_StepSize", CharSet = CharSet.Ansi)]
        public static extern double CONTAINER_StepSize(int hcon);
    }
}
