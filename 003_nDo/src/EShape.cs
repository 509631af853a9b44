namespace nDo
{
    /// <summary>
    /// Bevel techniques; each value is the charID Photoshop uses for it.
    /// </summary>
    public enum EShape
    {
        Smooth = 1399210572,
        Chiseled = 1349665356,
        ChiseledShallow = 1399614836
    }
}
