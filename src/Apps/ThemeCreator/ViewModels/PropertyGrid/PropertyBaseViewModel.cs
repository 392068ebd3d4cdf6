namespace Zenvatix.Apps.ThemeCreator.ViewModels.PropertyGrid
{
    /// <summary>
    /// Base of the view models the property grid shows.
    /// </summary>
    public abstract class PropertyBaseViewModel : ViewModelBase
    {
    }
}
