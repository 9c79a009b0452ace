namespace WelraBex.Common;

public partial class GaltezaBaseViewModel
{
    /// <summary>
    /// The name the view models give HideBusy's flag: after an error every stacked busy message is
    /// cleared, so the overlay does not stay up.
    /// </summary>
    public void HideBusy(bool isError, bool unused = false) => base.HideBusy(isError);
}
