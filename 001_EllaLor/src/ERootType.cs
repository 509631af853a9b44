using EHModuleBridge_CS;

namespace EllaLor
{
    /// <summary>
    /// Only Selection is fixed at 0; every later member takes the next number in order, so
    /// inserting a member shifts all values after it.
    /// </summary>
    public enum ERootType
    {
        Selection = 0,

        PathOpen,
        PathClosed,
        Text,
        Shape,
        Brush,

        Solid,
        Photograph,

        Heightmap,
        HeightmapMainGroup,

        NormalMainGroup,
        NormalContainer,
        Normal,
        NormalOptimized,
        NormalChannelMixer,

        AmbientOcclusion,
        AmibentOcclusionMainGroup,
        AmbientOcclusionContainer,

        DiffuseMainGroup,
        SpecularMainGroup,
        Group,
        EmptyGroup,
        Uncontained,

        Unsupported,
        ArtLayer,

        New,

        EdgeBrush,
        EdgeSelection
    };
}
