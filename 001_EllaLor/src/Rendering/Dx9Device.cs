namespace EllaLor.Rendering
{
    /// <summary>
    /// The shared DirectX 9 device that D3DGrid presents; renderers add their draw call to
    /// m_CustomRender, which D3DGrid calls once a frame.
    /// </summary>
    public static class Dx9Device
    {
        public static CustomRendering m_CustomRender = null;
    }
}
