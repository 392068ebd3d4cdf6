namespace Zenvatix.Libs.SWF.Tags
{
    /// <summary>
    /// Event that is called when any tag is added to DataStream.
    /// </summary>
    public delegate void TagAddedEvent(BaseTag tagAdded);
}
