/*
 * Holds camera rotation, target rotation and zoom, all zero by default; context creation passes
 * the six rotation fields to the native context.
 */
namespace nDo.Data
{
    /// <summary>
    /// Stores information about the current camera
    /// </summary>
    public class CameraData
    {
        public float m_RotationX = 0.0f;
        public float m_RotationY = 0.0f;
        public float m_RotationZ = 0.0f;
        public float m_TargetRotationX = 0.0f;
        public float m_TargetRotationY = 0.0f;
        public float m_TargetRotationZ = 0.0f;
        public float m_Zoom = 0.0f;
    }
}
