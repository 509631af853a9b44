namespace nDo.AmbientOcclusion
{
    /// <summary>
    /// In the order of the occlusion layers, so the value is the digit after "ao" in a layer name.
    /// </summary>
    public enum EShadowDirection
    {
        Up,
        Down,
        Left,
        Right
    }
}
