
/*
 * Declares ERootType, an enum whose numbers come from member order alone.
 */
namespace EllaLor
{
    public enum ERootType
    {
        /// <summary>
        /// Only Selection has an explicit value, and each later member is one more than the one
        /// before it. So PathOpen is 1, PathClosed 2 and Brush 5. Inserting or reordering members
        /// shifts the number of every member after that point, which changes the meaning of any
        /// value already stored as an int.
        /// </summary>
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
        EdgeSelection,

        eDIFFUSE_MAP_LAYER,
        eSPECULAR_MAP_LAYER,
        eHIGH_LAYER_SET,
        eMID_LAYER_SET,
        eLOW_LAYER_SET,
        eHIGH_DETAIL_LAYER_SET,
        eMID_DETAIL_LAYER_SET,
        eLOW_DETAIL_LAYER_SET,
        eHIGH_MAIN_NORMAL_LAYER,
        eMATTE_LAYER_SET,
        eCLAY_LAYER_SET,
        eROUGH_LAYER_SET,
        eMETAL_LAYER_SET,
        ePIGMENT_COLOR_SWATCH_LAYER_SET,

        normal,
        renderNormalDirectX,
        renderNormalOpenGL,

        CLOSED_BYPASS,
        CLOSED_INHERIT,
        CLOSED_SOLID_BYPASS,
        CLOSED_SOLID_INHERIT,
        OPEN_BYPASS,
        OPEN_INHERIT,
        COLOR_SET_BYPASS,
        SELECT_SET_BYPASS
    };
}
