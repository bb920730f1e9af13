namespace Colors
{
    /// <summary>The colour kind of a picture: black and white, grey or colour.</summary>
    internal enum ColorMode
    {
        BlackWhite,
        Grayscale,
        Color
    }
}
