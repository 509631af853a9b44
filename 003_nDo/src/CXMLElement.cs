namespace nDo
{
    /// <summary>
    /// Base of the objects that are stored as XML elements, such as normal presets.
    /// </summary>
    public abstract class CXMLElement
    {
    }
}
