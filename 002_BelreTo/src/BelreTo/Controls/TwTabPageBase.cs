namespace BelreTo.Controls
{
    /// <summary>
    /// A page view used as a tab page; TwBlankForm styles it as it does TwPageView.
    /// </summary>
    public class TwTabPageBase : TwPageView
    {
    }
}
