namespace MivaTo.ScanSnap
{
    /// <summary>The values of the sheet-fed scanner driver's settings file, by the names the settings use.</summary>
    internal static class ScanSnapConstants
    {
        internal enum SS_ColorMode { COLOR, GRAY, BW }

        internal enum SS_ScanMode { NORMAL, BETTER, BEST, EXCELLENT }

        internal enum SS_Compresion { Level1 = 1, Level2, Level3, Level4, Level5 }

        internal enum SS_ScanningSide { SIMPLEX, DUPLEX }

        internal enum SS_PaperSize { Automatic, A4, A5, A6, B5, B6, Letter, Legal }

        internal enum SS_FileFormat { NONE, JPEG, PDF }

        internal enum SS_ContinueScan { DISABLED, ENABLED }
    }
}

namespace ScanSnapAutomation
{
    /// <summary>The paper sizes the ScanSnapBridge tab offers; each name is a paper size of the driver.</summary>
    internal enum TwSS { Automatic, A4, A5, A6, B5, B6, Letter, Legal }
}
