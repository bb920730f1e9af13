namespace MivaTo
{
    /// <summary>
    /// The kinds of image processing actions.
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// Names the kind of image-editing step a user can apply.
        /// </summary>
        Brightness,
        Contrast,
        ColorType,
        Crop,
        Resize,
        Deskew,
        Threshold,
        Rotation,
        Saturation,
    }
}
