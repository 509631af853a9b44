/*
 * Declares the native functions of the ndobridge library that the managed wrappers call, plus a
 * per-thread slot for an exception raised from unmanaged code. Each declaration maps its managed
 * name to the exported symbol, which adds a "CSharp_" prefix. Most take the native object as a
 * HandleRef first argument, which keeps the managed wrapper from being collected while the call
 * runs. Objects made by a new_ function are released through the matching delete_ function, as
 * CEHInMemoryObserver does through its ownership flag.
 */
namespace ndobridge {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// The library name carries no extension, so on Windows the loader adds .dll when it searches for
/// it. With no CharSet given, strings are marshalled as ANSI, and bool parameters and results
/// travel as a four-byte Win32 BOOL.
/// </summary>
internal class ndobridgePINVOKE {

  /// <summary>
  /// Holds at most one exception per thread between Set and Retrieve.
  /// </summary>
  public class SWIGPendingException {
    /// <summary>
    /// ThreadStatic gives each thread its own slot; the initializer runs only for the first thread,
    /// but null is the default on every other thread anyway.
    /// </summary>
    [ThreadStatic]
    private static Exception pendingException = null;

    public static bool Pending {
      get {
        return pendingException != null;
      }
    }

    /// <summary>
    /// A second Set before Retrieve throws an ApplicationException that wraps the new exception, so
    /// a missed check surfaces at once instead of one error silently taking the other's place.
    /// </summary>
    public static void Set(Exception e) {
      if (pendingException != null)
        throw new ApplicationException("FATAL: An earlier pending exception from unmanaged code is missing a corresponding check for SWIGPendingException.Pending and Retrieve().", e);
      pendingException = e;
    }

    /// <summary>
    /// Returns the pending exception, or null if there is none, and clears the slot so the next Set
    /// succeeds; Pending only looks at the slot without clearing it.
    /// </summary>
    public static Exception Retrieve() {
      Exception e = pendingException;
      pendingException = null;
      return e;
    }
  }

  /// <summary>
  /// Returns a raw pointer to a new native context; nothing on this side frees it, and it is
  /// released by passing it to delete_CnDoContext.
  /// </summary>
  [DllImport("ndobridge", EntryPoint="CSharp_new_CnDoContext")]
  public static extern IntPtr new_CnDoContext();

  [DllImport("ndobridge", EntryPoint="CSharp_delete_CnDoContext")]
  public static extern void delete_CnDoContext(HandleRef jarg1);

  /// <summary>
  /// Takes the handle followed by a string, twelve floats, three strings, two ints and a float.
  /// Neither the compiler nor the binding checks this order against the native export, so it must
  /// match exactly.
  /// </summary>
  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_Create")]
  public static extern bool CnDoContext_Create(HandleRef jarg1, string jarg2, float jarg3, float jarg4, float jarg5, float jarg6, float jarg7, float jarg8, float jarg9, float jarg10, float jarg11, float jarg12, float jarg13, float jarg14, string jarg15, string jarg16, string jarg17, int jarg18, int jarg19, float jarg20);

  /// <summary>
  /// Takes nine strings after the handle, each copied to a native ANSI string for the duration of
  /// the call.
  /// </summary>
  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_Load")]
  public static extern bool CnDoContext_Load(HandleRef jarg1, string jarg2, string jarg3, string jarg4, string jarg5, string jarg6, string jarg7, string jarg8, string jarg9, string jarg10);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_Unload")]
  public static extern void CnDoContext_Unload(HandleRef jarg1);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_Destroy")]
  public static extern void CnDoContext_Destroy(HandleRef jarg1);

  /// <summary>
  /// Takes seven floats after the handle; a C# float is 32 bits, like the native float.
  /// </summary>
  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_SetMaterialParameters")]
  public static extern void CnDoContext_SetMaterialParameters(HandleRef jarg1, float jarg2, float jarg3, float jarg4, float jarg5, float jarg6, float jarg7, float jarg8);

  /// <summary>
  /// The Reload functions take only the handle and return nothing, so a failure inside them cannot
  /// be seen through these declarations.
  /// </summary>
  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_ReloadDiffuseNormalMap")]
  public static extern void CnDoContext_ReloadDiffuseNormalMap(HandleRef jarg1);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_ReloadAmbientOcclusionMap")]
  public static extern void CnDoContext_ReloadAmbientOcclusionMap(HandleRef jarg1);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_ReloadDiffuseMap")]
  public static extern void CnDoContext_ReloadDiffuseMap(HandleRef jarg1);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_ReloadHeightMap")]
  public static extern void CnDoContext_ReloadHeightMap(HandleRef jarg1);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_ReloadSpecularMap")]
  public static extern void CnDoContext_ReloadSpecularMap(HandleRef jarg1);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_ReloadGlossMap")]
  public static extern void CnDoContext_ReloadGlossMap(HandleRef jarg1);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_ReloadShaders")]
  public static extern void CnDoContext_ReloadShaders(HandleRef jarg1);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_Reload")]
  public static extern void CnDoContext_Reload(HandleRef jarg1);

  /// <summary>
  /// Modes and types cross as plain int in both directions, so a managed enum has to be cast, and
  /// no range check happens on this side.
  /// </summary>
  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_SetCameraTransformMode")]
  public static extern void CnDoContext_SetCameraTransformMode(HandleRef jarg1, int jarg2);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_GetCameraTransformMode")]
  public static extern int CnDoContext_GetCameraTransformMode(HandleRef jarg1);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_SetCameraTransformType")]
  public static extern void CnDoContext_SetCameraTransformType(HandleRef jarg1, int jarg2);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_GetCameraTransformType")]
  public static extern int CnDoContext_GetCameraTransformType(HandleRef jarg1);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_EvaluateInitialViewMatrix")]
  public static extern void CnDoContext_EvaluateInitialViewMatrix(HandleRef jarg1);

  /// <summary>
  /// The window size passes as two ints.
  /// </summary>
  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_UpdateCameraWindow")]
  public static extern void CnDoContext_UpdateCameraWindow(HandleRef jarg1, int jarg2, int jarg3);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_UpdateCameraTranslation")]
  public static extern void CnDoContext_UpdateCameraTranslation(HandleRef jarg1, float jarg2, float jarg3, float jarg4);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_UpdateCameraRotation")]
  public static extern void CnDoContext_UpdateCameraRotation(HandleRef jarg1, float jarg2, float jarg3, float jarg4);

  /// <summary>
  /// Nothing here enforces calling Begin before the translation, rotation and zoom updates or End
  /// after them; the declarations fix only the argument types.
  /// </summary>
  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_UpdateCameraBegin")]
  public static extern void CnDoContext_UpdateCameraBegin(HandleRef jarg1, float jarg2, float jarg3);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_UpdateCameraZoom")]
  public static extern void CnDoContext_UpdateCameraZoom(HandleRef jarg1, float jarg2);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_UnloadCustomModels")]
  public static extern void CnDoContext_UnloadCustomModels(HandleRef jarg1);

  /// <summary>
  /// Takes two ANSI strings and reports the native result as a BOOL.
  /// </summary>
  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_LoadCustomModel")]
  public static extern bool CnDoContext_LoadCustomModel(HandleRef jarg1, string jarg2, string jarg3);

  /// <summary>
  /// Defines are added or removed one string at a time, while RemoveAllShaderDefines needs only the
  /// handle.
  /// </summary>
  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_AddShaderDefine")]
  public static extern void CnDoContext_AddShaderDefine(HandleRef jarg1, string jarg2);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_RemoveShaderDefine")]
  public static extern void CnDoContext_RemoveShaderDefine(HandleRef jarg1, string jarg2);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_RemoveAllShaderDefines")]
  public static extern void CnDoContext_RemoveAllShaderDefines(HandleRef jarg1);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_UpdateCameraEnd")]
  public static extern void CnDoContext_UpdateCameraEnd(HandleRef jarg1);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_Render")]
  public static extern void CnDoContext_Render(HandleRef jarg1);

  /// <summary>
  /// Scales, factors, tiling and intensities come as getter and setter pairs, each carrying one
  /// float.
  /// </summary>
  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_GetHeightMapScale")]
  public static extern float CnDoContext_GetHeightMapScale(HandleRef jarg1);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_SetHeightMapScale")]
  public static extern void CnDoContext_SetHeightMapScale(HandleRef jarg1, float jarg2);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_SetSpecularFactor")]
  public static extern void CnDoContext_SetSpecularFactor(HandleRef jarg1, float jarg2);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_GetSpecularFactor")]
  public static extern float CnDoContext_GetSpecularFactor(HandleRef jarg1);

  /// <summary>
  /// The debug primitives flag is passed and returned as a BOOL.
  /// </summary>
  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_GetDebugPrimitives")]
  public static extern bool CnDoContext_GetDebugPrimitives(HandleRef jarg1);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_SetDebugPrimitives")]
  public static extern void CnDoContext_SetDebugPrimitives(HandleRef jarg1, bool jarg2);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_SetGlossFactor")]
  public static extern void CnDoContext_SetGlossFactor(HandleRef jarg1, float jarg2);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_GetGlossFactor")]
  public static extern float CnDoContext_GetGlossFactor(HandleRef jarg1);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_SetUVTiling")]
  public static extern void CnDoContext_SetUVTiling(HandleRef jarg1, float jarg2);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_GetUVTiling")]
  public static extern float CnDoContext_GetUVTiling(HandleRef jarg1);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_SetDiffuseIntensity")]
  public static extern void CnDoContext_SetDiffuseIntensity(HandleRef jarg1, float jarg2);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_GetDiffuseIntensity")]
  public static extern float CnDoContext_GetDiffuseIntensity(HandleRef jarg1);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_SetAOIntensity")]
  public static extern void CnDoContext_SetAOIntensity(HandleRef jarg1, float jarg2);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_GetAOIntensity")]
  public static extern float CnDoContext_GetAOIntensity(HandleRef jarg1);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_SetSpecularAOIntensity")]
  public static extern void CnDoContext_SetSpecularAOIntensity(HandleRef jarg1, float jarg2);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_GetSpecularAOIntensity")]
  public static extern float CnDoContext_GetSpecularAOIntensity(HandleRef jarg1);

  /// <summary>
  /// The surface mesh is chosen by an int, and GetSurfaceMesh returns the same kind of int.
  /// </summary>
  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_SetSurfaceMesh")]
  public static extern void CnDoContext_SetSurfaceMesh(HandleRef jarg1, int jarg2);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_SetNextCustomSurfaceModel")]
  public static extern void CnDoContext_SetNextCustomSurfaceModel(HandleRef jarg1);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_GetSurfaceMesh")]
  public static extern int CnDoContext_GetSurfaceMesh(HandleRef jarg1);

  /// <summary>
  /// Each light update step takes two floats, and UpdateLightsEnd alone takes a flag.
  /// </summary>
  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_UpdateLightsBegin")]
  public static extern void CnDoContext_UpdateLightsBegin(HandleRef jarg1, float jarg2, float jarg3);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_UpdateLightsTransform")]
  public static extern void CnDoContext_UpdateLightsTransform(HandleRef jarg1, float jarg2, float jarg3);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_SetLightTransformMode")]
  public static extern void CnDoContext_SetLightTransformMode(HandleRef jarg1, int jarg2);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_GetLightTransformMode")]
  public static extern int CnDoContext_GetLightTransformMode(HandleRef jarg1);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_UpdateLightsWindow")]
  public static extern void CnDoContext_UpdateLightsWindow(HandleRef jarg1, int jarg2, int jarg3);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_UpdateLightsZoom")]
  public static extern void CnDoContext_UpdateLightsZoom(HandleRef jarg1, float jarg2);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_UpdateLightsEnd")]
  public static extern void CnDoContext_UpdateLightsEnd(HandleRef jarg1, bool jarg2);

  /// <summary>
  /// Returns a raw pointer to the context's light context, which the CnDoLightContext functions
  /// below take as their HandleRef.
  /// </summary>
  [DllImport("ndobridge", EntryPoint="CSharp_CnDoContext_GetLightContext")]
  public static extern IntPtr CnDoContext_GetLightContext(HandleRef jarg1);

  /// <summary>
  /// Takes eight floats after the light context handle.
  /// </summary>
  [DllImport("ndobridge", EntryPoint="CSharp_CnDoLightContext_AddLight")]
  public static extern void CnDoLightContext_AddLight(HandleRef jarg1, float jarg2, float jarg3, float jarg4, float jarg5, float jarg6, float jarg7, float jarg8, float jarg9);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoLightContext_ForceUpdate")]
  public static extern void CnDoLightContext_ForceUpdate(HandleRef jarg1);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoLightContext_SetTransformMode")]
  public static extern void CnDoLightContext_SetTransformMode(HandleRef jarg1, int jarg2);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoLightContext_StoreLightTransform")]
  public static extern void CnDoLightContext_StoreLightTransform(HandleRef jarg1);

  /// <summary>
  /// Reports its outcome as a BOOL.
  /// </summary>
  [DllImport("ndobridge", EntryPoint="CSharp_CnDoLightContext_ResetLightTransform")]
  public static extern bool CnDoLightContext_ResetLightTransform(HandleRef jarg1);

  [DllImport("ndobridge", EntryPoint="CSharp_CnDoLightContext_Clear")]
  public static extern void CnDoLightContext_Clear(HandleRef jarg1);

  /// <summary>
  /// A light context can also be created and deleted on its own through this pair.
  /// </summary>
  [DllImport("ndobridge", EntryPoint="CSharp_new_CnDoLightContext")]
  public static extern IntPtr new_CnDoLightContext();

  [DllImport("ndobridge", EntryPoint="CSharp_delete_CnDoLightContext")]
  public static extern void delete_CnDoLightContext(HandleRef jarg1);

  /// <summary>
  /// Creation, deletion and the two calls that back CEHInMemoryObserver.
  /// </summary>
  [DllImport("ndobridge", EntryPoint="CSharp_new_CEHInMemoryObserver")]
  public static extern IntPtr new_CEHInMemoryObserver();

  [DllImport("ndobridge", EntryPoint="CSharp_delete_CEHInMemoryObserver")]
  public static extern void delete_CEHInMemoryObserver(HandleRef jarg1);

  /// <summary>
  /// The marshaller copies the returned native string into a new managed string.
  /// </summary>
  [DllImport("ndobridge", EntryPoint="CSharp_CEHInMemoryObserver_GetText")]
  public static extern string CEHInMemoryObserver_GetText(HandleRef jarg1);

  [DllImport("ndobridge", EntryPoint="CSharp_CEHInMemoryObserver_ClearLog")]
  public static extern void CEHInMemoryObserver_ClearLog(HandleRef jarg1);

  /// <summary>
  /// The three logging calls behind the static ndobridge methods, each taking one ANSI message
  /// string.
  /// </summary>
  [DllImport("ndobridge", EntryPoint="CSharp_EHError")]
  public static extern void EHError(string jarg1);

  [DllImport("ndobridge", EntryPoint="CSharp_EHWarning")]
  public static extern void EHWarning(string jarg1);

  [DllImport("ndobridge", EntryPoint="CSharp_EHInfo")]
  public static extern void EHInfo(string jarg1);

}

}
