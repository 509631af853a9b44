// Plain stand-in for the native renderer module `ndobridge`, so the project's code runs on Linux; it draws nothing.
#include <algorithm>
#include <cctype>
#include <cstdio>
#include <cstdlib>
#include <cstring>
#include <filesystem>
#include <mutex>
#include <set>
#include <string>
#include <system_error>
#include <vector>

#include "ResolvePath.h"

namespace
{
    struct SLight
    {
        float m_Offset[3];
        float m_Color[3];
        float m_Radius;
        float m_Intensity;
    };

    struct CLightContext
    {
        std::vector<SLight> m_Lights;
        int m_TransformMode = 0;
        bool m_Dragging = false;
        bool m_Moved = false;
    };

    struct CCamera
    {
        int m_Mode = 0;
        int m_Type = 1;
        int m_WindowWidth = 0;
        int m_WindowHeight = 0;
    };

    enum EMap
    {
        MAP_DIFFUSE,
        MAP_DIFFUSE_NORMAL,
        MAP_SPECULAR,
        MAP_SPECULAR_NORMAL,
        MAP_GLOSS,
        MAP_AO,
        MAP_HEIGHT,
        MAP_COUNT
    };

    struct SCustomModel
    {
        std::string m_PluginName;
        std::string m_Filename;
    };

    struct CContext
    {
        bool m_Created = false;
        bool m_Loaded = false;
        std::string m_DebugEffectFile;
        std::string m_PluginPath;
        std::string m_FBXPath;
        std::string m_LogPath;
        std::string m_Maps[MAP_COUNT];
        std::string m_EffectFile;
        std::string m_CustomModel;
        std::vector<SCustomModel> m_CustomModels;
        int m_CurrentCustomModel = -1;
        float m_SpecularFactor = 0.0f;
        float m_GlossFactor = 0.0f;
        float m_UVTiling = 1.0f;
        float m_AOIntensity = 0.0f;
        float m_SpecularAOIntensity = 0.0f;
        float m_DiffuseIntensity = 0.0f;
        float m_HeightMapScale = 0.0f;
        bool m_DebugPrimitives = false;
        std::vector<std::string> m_ShaderDefines;
        int m_SurfaceMesh = 0;
        CCamera m_Camera;
        CLightContext m_LightContext;
    };

    struct CInMemoryObserver
    {
        std::string m_Text;
    };

    std::recursive_mutex g_Mutex;
    std::set<CContext*> g_Contexts;
    std::set<CLightContext*> g_LightContexts;
    std::set<CInMemoryObserver*> g_Observers;

    std::string Str(const char* Text)
    {
        return Text ? std::string(Text) : std::string();
    }

    bool FileExists(const std::string& Name)
    {
        std::error_code Error;
        return fs::is_regular_file(ResolvePath(Name), Error);
    }

    char* Duplicate(const std::string& Text)
    {
        char* Result = (char*)std::malloc(Text.size() + 1);
        if (Result)
        {
            std::memcpy(Result, Text.c_str(), Text.size() + 1);
        }
        return Result;
    }

    void AppendToFile(const std::string& Path, const std::string& Line)
    {
        if (FILE* File = std::fopen(ResolvePath(Path).c_str(), "a"))
        {
            std::fputs(Line.c_str(), File);
            std::fclose(File);
        }
    }

    void Log(const char* Level, const std::string& Text)
    {
        std::lock_guard<std::recursive_mutex> Lock(g_Mutex);
        std::string Line = std::string(Level) + ": " + Text + "\n";
        std::set<std::string> Files;
        for (CContext* Context : g_Contexts)
        {
            if (Context->m_Created && !Context->m_LogPath.empty())
            {
                Files.insert(ResolvePath(Context->m_LogPath));
            }
        }
        for (const std::string& File : Files)
        {
            AppendToFile(File, Line);
        }
        for (CInMemoryObserver* Observer : g_Observers)
        {
            Observer->m_Text += Line;
        }
    }

    CContext* GetContext(void* Handle)
    {
        CContext* Context = (CContext*)Handle;
        return g_Contexts.count(Context) ? Context : nullptr;
    }

    CLightContext* GetLightContext(void* Handle)
    {
        CLightContext* Context = (CLightContext*)Handle;
        return g_LightContexts.count(Context) ? Context : nullptr;
    }

    CInMemoryObserver* GetObserver(void* Handle)
    {
        CInMemoryObserver* Observer = (CInMemoryObserver*)Handle;
        return g_Observers.count(Observer) ? Observer : nullptr;
    }

    void UnloadContext(CContext* Context)
    {
        for (std::string& Map : Context->m_Maps)
        {
            Map.clear();
        }
        Context->m_EffectFile.clear();
        Context->m_CustomModel.clear();
        Context->m_CustomModels.clear();
        Context->m_CurrentCustomModel = -1;
        Context->m_Loaded = false;
    }

    void DestroyContext(CContext* Context)
    {
        UnloadContext(Context);
        Context->m_Created = false;
        Context->m_LogPath.clear();
    }

    void SetMaterialValue(void* Handle, float CContext::*Member, float Value)
    {
        std::lock_guard<std::recursive_mutex> Lock(g_Mutex);
        if (CContext* Context = GetContext(Handle))
        {
            Context->*Member = Value;
        }
    }

    float GetMaterialValue(void* Handle, float CContext::*Member)
    {
        std::lock_guard<std::recursive_mutex> Lock(g_Mutex);
        CContext* Context = GetContext(Handle);
        return Context ? Context->*Member : 0.0f;
    }
}

#define LOCKED std::lock_guard<std::recursive_mutex> Lock(g_Mutex)

extern "C"
{

void* CSharp_new_CnDoContext()
{
    LOCKED;
    CContext* Context = new CContext();
    g_Contexts.insert(Context);
    g_LightContexts.insert(&Context->m_LightContext);
    return Context;
}

void CSharp_delete_CnDoContext(void* Handle)
{
    LOCKED;
    if (CContext* Context = GetContext(Handle))
    {
        g_LightContexts.erase(&Context->m_LightContext);
        g_Contexts.erase(Context);
        delete Context;
    }
}

unsigned int CSharp_CnDoContext_Create(void* Handle, const char* DebugEffectFile, float CameraLookAtX, float CameraLookAtY, float CameraLookAtZ, float CameraPositionX, float CameraPositionY, float CameraPositionZ, float CameraInitialRotationX, float CameraInitialRotationY, float CameraInitialRotationZ, float TargetInitialRotationX, float TargetInitialRotationY, float TargetInitialRotationZ, const char* PluginPath, const char* FBXPath, const char* LogPath, int WindowWidth, int WindowHeight, float InitialZoom)
{
    LOCKED;
    CContext* Context = GetContext(Handle);
    if (!Context)
    {
        return 0;
    }
    Context->m_DebugEffectFile = Str(DebugEffectFile);
    Context->m_PluginPath = Str(PluginPath);
    Context->m_FBXPath = Str(FBXPath);
    Context->m_LogPath = Str(LogPath);
    Context->m_Camera.m_WindowWidth = WindowWidth;
    Context->m_Camera.m_WindowHeight = WindowHeight;
    Context->m_Created = true;
    if (!Context->m_LogPath.empty())
    {
        AppendToFile(Context->m_LogPath, "");
    }
    return 1;
}

unsigned int CSharp_CnDoContext_Load(void* Handle, const char* Diffuse, const char* DiffuseNormal, const char* Specular, const char* SpecularNormal, const char* Gloss, const char* AO, const char* Height, const char* EffectFile, const char* CustomModel)
{
    LOCKED;
    CContext* Context = GetContext(Handle);
    if (!Context)
    {
        return 0;
    }
    const char* Maps[MAP_COUNT] = {Diffuse, DiffuseNormal, Specular, SpecularNormal, Gloss, AO, Height};
    for (const char* Map : Maps)
    {
        if (!Str(Map).empty() && !FileExists(Map))
        {
            UnloadContext(Context);
            Log("Error", "Unable to load texture map '" + Str(Map) + "': file not found.");
            return 0;
        }
    }
    UnloadContext(Context);
    for (int i = 0; i < MAP_COUNT; i++)
    {
        Context->m_Maps[i] = Str(Maps[i]);
    }
    Context->m_EffectFile = Str(EffectFile);
    Context->m_CustomModel = Str(CustomModel);
    if (!Context->m_CustomModel.empty())
    {
        Context->m_CustomModels.push_back({std::string(), Context->m_CustomModel});
        Context->m_CurrentCustomModel = 0;
    }
    Context->m_Loaded = true;
    return 1;
}

void CSharp_CnDoContext_Unload(void* Handle)
{
    LOCKED;
    if (CContext* Context = GetContext(Handle))
    {
        UnloadContext(Context);
    }
}

void CSharp_CnDoContext_Destroy(void* Handle)
{
    LOCKED;
    if (CContext* Context = GetContext(Handle))
    {
        DestroyContext(Context);
    }
}

void CSharp_CnDoContext_SetMaterialParameters(void* Handle, float SpecularFactor, float GlossFactor, float UVTiling, float AOIntensity, float SpecularAOSensitivity, float DiffuseIntensity, float HeightMapScale)
{
    LOCKED;
    if (CContext* Context = GetContext(Handle))
    {
        Context->m_SpecularFactor = SpecularFactor;
        Context->m_GlossFactor = GlossFactor;
        Context->m_UVTiling = UVTiling;
        Context->m_AOIntensity = AOIntensity;
        Context->m_SpecularAOIntensity = SpecularAOSensitivity;
        Context->m_DiffuseIntensity = DiffuseIntensity;
        Context->m_HeightMapScale = HeightMapScale;
    }
}

void CSharp_CnDoContext_ReloadDiffuseNormalMap(void*) {}
void CSharp_CnDoContext_ReloadAmbientOcclusionMap(void*) {}
void CSharp_CnDoContext_ReloadDiffuseMap(void*) {}
void CSharp_CnDoContext_ReloadHeightMap(void*) {}
void CSharp_CnDoContext_ReloadSpecularMap(void*) {}
void CSharp_CnDoContext_ReloadGlossMap(void*) {}
void CSharp_CnDoContext_ReloadShaders(void*) {}
void CSharp_CnDoContext_Reload(void*) {}
void CSharp_CnDoContext_Render(void*) {}

void CSharp_CnDoContext_SetCameraTransformMode(void* Handle, int Mode)
{
    LOCKED;
    if (CContext* Context = GetContext(Handle))
    {
        Context->m_Camera.m_Mode = Mode;
    }
}

int CSharp_CnDoContext_GetCameraTransformMode(void* Handle)
{
    LOCKED;
    CContext* Context = GetContext(Handle);
    return Context ? Context->m_Camera.m_Mode : 0;
}

void CSharp_CnDoContext_SetCameraTransformType(void* Handle, int Type)
{
    LOCKED;
    if (CContext* Context = GetContext(Handle))
    {
        Context->m_Camera.m_Type = Type;
    }
}

int CSharp_CnDoContext_GetCameraTransformType(void* Handle)
{
    LOCKED;
    CContext* Context = GetContext(Handle);
    return Context ? Context->m_Camera.m_Type : 0;
}

void CSharp_CnDoContext_EvaluateInitialViewMatrix(void*) {}
void CSharp_CnDoContext_UpdateCameraWindow(void* Handle, int Width, int Height)
{
    LOCKED;
    if (CContext* Context = GetContext(Handle))
    {
        Context->m_Camera.m_WindowWidth = Width;
        Context->m_Camera.m_WindowHeight = Height;
    }
}

void CSharp_CnDoContext_UpdateCameraTranslation(void*, float, float, float) {}
void CSharp_CnDoContext_UpdateCameraRotation(void*, float, float, float) {}
void CSharp_CnDoContext_UpdateCameraBegin(void*, float, float) {}
void CSharp_CnDoContext_UpdateCameraZoom(void*, float) {}
void CSharp_CnDoContext_UpdateCameraEnd(void*) {}

void CSharp_CnDoContext_UnloadCustomModels(void* Handle)
{
    LOCKED;
    if (CContext* Context = GetContext(Handle))
    {
        Context->m_CustomModels.clear();
        Context->m_CurrentCustomModel = -1;
    }
}

unsigned int CSharp_CnDoContext_LoadCustomModel(void* Handle, const char* PluginName, const char* Filename)
{
    LOCKED;
    CContext* Context = GetContext(Handle);
    if (!Context)
    {
        return 0;
    }
    std::string Name = Str(Filename);
    if (Name.empty())
    {
        return 1;
    }
    if (!FileExists(Name))
    {
        Log("Error", "Unable to load model '" + Name + "': file not found.");
        return 0;
    }
    Context->m_CustomModels.push_back({Str(PluginName), Name});
    Context->m_CurrentCustomModel = (int)Context->m_CustomModels.size() - 1;
    Context->m_CustomModel = Name;
    return 1;
}

void CSharp_CnDoContext_SetNextCustomSurfaceModel(void* Handle)
{
    LOCKED;
    CContext* Context = GetContext(Handle);
    if (Context && !Context->m_CustomModels.empty())
    {
        Context->m_CurrentCustomModel = (Context->m_CurrentCustomModel + 1) % (int)Context->m_CustomModels.size();
        Context->m_CustomModel = Context->m_CustomModels[Context->m_CurrentCustomModel].m_Filename;
    }
}

void CSharp_CnDoContext_AddShaderDefine(void* Handle, const char* Define)
{
    LOCKED;
    CContext* Context = GetContext(Handle);
    std::string Name = Str(Define);
    if (Context && !Name.empty() && std::find(Context->m_ShaderDefines.begin(), Context->m_ShaderDefines.end(), Name) == Context->m_ShaderDefines.end())
    {
        Context->m_ShaderDefines.push_back(Name);
    }
}

void CSharp_CnDoContext_RemoveShaderDefine(void* Handle, const char* Define)
{
    LOCKED;
    if (CContext* Context = GetContext(Handle))
    {
        std::vector<std::string>& Defines = Context->m_ShaderDefines;
        Defines.erase(std::remove(Defines.begin(), Defines.end(), Str(Define)), Defines.end());
    }
}

void CSharp_CnDoContext_RemoveAllShaderDefines(void* Handle)
{
    LOCKED;
    if (CContext* Context = GetContext(Handle))
    {
        Context->m_ShaderDefines.clear();
    }
}

float CSharp_CnDoContext_GetHeightMapScale(void* Handle) { return GetMaterialValue(Handle, &CContext::m_HeightMapScale); }
void CSharp_CnDoContext_SetHeightMapScale(void* Handle, float Scale) { SetMaterialValue(Handle, &CContext::m_HeightMapScale, Scale); }
void CSharp_CnDoContext_SetSpecularFactor(void* Handle, float Factor) { SetMaterialValue(Handle, &CContext::m_SpecularFactor, Factor); }
float CSharp_CnDoContext_GetSpecularFactor(void* Handle) { return GetMaterialValue(Handle, &CContext::m_SpecularFactor); }
void CSharp_CnDoContext_SetGlossFactor(void* Handle, float Factor) { SetMaterialValue(Handle, &CContext::m_GlossFactor, Factor); }
float CSharp_CnDoContext_GetGlossFactor(void* Handle) { return GetMaterialValue(Handle, &CContext::m_GlossFactor); }
void CSharp_CnDoContext_SetUVTiling(void* Handle, float Factor) { SetMaterialValue(Handle, &CContext::m_UVTiling, Factor); }
float CSharp_CnDoContext_GetUVTiling(void* Handle) { return GetMaterialValue(Handle, &CContext::m_UVTiling); }
void CSharp_CnDoContext_SetDiffuseIntensity(void* Handle, float Intensity) { SetMaterialValue(Handle, &CContext::m_DiffuseIntensity, Intensity); }
float CSharp_CnDoContext_GetDiffuseIntensity(void* Handle) { return GetMaterialValue(Handle, &CContext::m_DiffuseIntensity); }
void CSharp_CnDoContext_SetAOIntensity(void* Handle, float Intensity) { SetMaterialValue(Handle, &CContext::m_AOIntensity, Intensity); }
float CSharp_CnDoContext_GetAOIntensity(void* Handle) { return GetMaterialValue(Handle, &CContext::m_AOIntensity); }
void CSharp_CnDoContext_SetSpecularAOIntensity(void* Handle, float Intensity) { SetMaterialValue(Handle, &CContext::m_SpecularAOIntensity, Intensity); }
float CSharp_CnDoContext_GetSpecularAOIntensity(void* Handle) { return GetMaterialValue(Handle, &CContext::m_SpecularAOIntensity); }

unsigned int CSharp_CnDoContext_GetDebugPrimitives(void* Handle)
{
    LOCKED;
    CContext* Context = GetContext(Handle);
    return (Context && Context->m_DebugPrimitives) ? 1 : 0;
}

void CSharp_CnDoContext_SetDebugPrimitives(void* Handle, unsigned int DrawDebugPrimitives)
{
    LOCKED;
    if (CContext* Context = GetContext(Handle))
    {
        Context->m_DebugPrimitives = DrawDebugPrimitives != 0;
    }
}

void CSharp_CnDoContext_SetSurfaceMesh(void* Handle, int MeshType)
{
    LOCKED;
    if (CContext* Context = GetContext(Handle))
    {
        Context->m_SurfaceMesh = MeshType;
    }
}

int CSharp_CnDoContext_GetSurfaceMesh(void* Handle)
{
    LOCKED;
    CContext* Context = GetContext(Handle);
    return Context ? Context->m_SurfaceMesh : 0;
}

void CSharp_CnDoContext_UpdateLightsBegin(void* Handle, float X, float Y)
{
    LOCKED;
    CContext* Context = GetContext(Handle);
    if (Context && Context->m_LightContext.m_TransformMode != 0)
    {
        Context->m_LightContext.m_Dragging = true;
    }
}

void CSharp_CnDoContext_UpdateLightsTransform(void* Handle, float, float)
{
    LOCKED;
    CContext* Context = GetContext(Handle);
    if (Context && Context->m_LightContext.m_Dragging && Context->m_LightContext.m_TransformMode != 0)
    {
        Context->m_LightContext.m_Moved = true;
    }
}

void CSharp_CnDoContext_SetLightTransformMode(void* Handle, int Mode)
{
    LOCKED;
    if (CContext* Context = GetContext(Handle))
    {
        Context->m_LightContext.m_TransformMode = Mode;
    }
}

int CSharp_CnDoContext_GetLightTransformMode(void* Handle)
{
    LOCKED;
    CContext* Context = GetContext(Handle);
    return Context ? Context->m_LightContext.m_TransformMode : 0;
}

void CSharp_CnDoContext_UpdateLightsWindow(void*, int, int) {}

void CSharp_CnDoContext_UpdateLightsZoom(void* Handle, float)
{
    LOCKED;
    if (CContext* Context = GetContext(Handle))
    {
        Context->m_LightContext.m_Moved = true;
    }
}

void CSharp_CnDoContext_UpdateLightsEnd(void* Handle, unsigned int FreezeTransform)
{
    LOCKED;
    if (CContext* Context = GetContext(Handle))
    {
        bool WasDragging = Context->m_LightContext.m_Dragging;
        Context->m_LightContext.m_Dragging = false;
        if (WasDragging && FreezeTransform)
        {
            Context->m_LightContext.m_Moved = false;
        }
    }
}

void* CSharp_CnDoContext_GetLightContext(void* Handle)
{
    LOCKED;
    CContext* Context = GetContext(Handle);
    return Context ? &Context->m_LightContext : nullptr;
}

void* CSharp_new_CnDoLightContext()
{
    LOCKED;
    CLightContext* Lights = new CLightContext();
    g_LightContexts.insert(Lights);
    return Lights;
}

void CSharp_delete_CnDoLightContext(void* Handle)
{
    LOCKED;
    CLightContext* Lights = GetLightContext(Handle);
    if (!Lights)
    {
        return;
    }
    for (CContext* Context : g_Contexts)
    {
        if (&Context->m_LightContext == Lights)
        {
            return;
        }
    }
    g_LightContexts.erase(Lights);
    delete Lights;
}

void CSharp_CnDoLightContext_AddLight(void* Handle, float OffsetX, float OffsetY, float OffsetZ, float ColorR, float ColorG, float ColorB, float Radius, float Intensity)
{
    LOCKED;
    if (CLightContext* Lights = GetLightContext(Handle))
    {
        Lights->m_Lights.push_back({{OffsetX, OffsetY, OffsetZ}, {ColorR, ColorG, ColorB}, Radius, Intensity});
    }
}

void CSharp_CnDoLightContext_ForceUpdate(void*) {}

void CSharp_CnDoLightContext_SetTransformMode(void* Handle, int Mode)
{
    LOCKED;
    if (CLightContext* Lights = GetLightContext(Handle))
    {
        Lights->m_TransformMode = Mode;
    }
}

void CSharp_CnDoLightContext_StoreLightTransform(void* Handle)
{
    LOCKED;
    if (CLightContext* Lights = GetLightContext(Handle))
    {
        Lights->m_Moved = false;
    }
}

unsigned int CSharp_CnDoLightContext_ResetLightTransform(void* Handle)
{
    LOCKED;
    CLightContext* Lights = GetLightContext(Handle);
    if (!Lights)
    {
        return 0;
    }
    bool Changed = Lights->m_Moved;
    Lights->m_Moved = false;
    Lights->m_Dragging = false;
    return Changed ? 1 : 0;
}

void CSharp_CnDoLightContext_Clear(void* Handle)
{
    LOCKED;
    if (CLightContext* Lights = GetLightContext(Handle))
    {
        Lights->m_Lights.clear();
    }
}

void* CSharp_new_CEHInMemoryObserver()
{
    LOCKED;
    CInMemoryObserver* Observer = new CInMemoryObserver();
    g_Observers.insert(Observer);
    return Observer;
}

void CSharp_delete_CEHInMemoryObserver(void* Handle)
{
    LOCKED;
    if (CInMemoryObserver* Observer = GetObserver(Handle))
    {
        g_Observers.erase(Observer);
        delete Observer;
    }
}

char* CSharp_CEHInMemoryObserver_GetText(void* Handle)
{
    LOCKED;
    CInMemoryObserver* Observer = GetObserver(Handle);
    return Duplicate(Observer ? Observer->m_Text : std::string());
}

void CSharp_CEHInMemoryObserver_ClearLog(void* Handle)
{
    LOCKED;
    if (CInMemoryObserver* Observer = GetObserver(Handle))
    {
        Observer->m_Text.clear();
    }
}

void CSharp_EHError(const char* Text)
{
    Log("Error", Str(Text));
}

void CSharp_EHWarning(const char* Text)
{
    Log("Warning", Str(Text));
}

void CSharp_EHInfo(const char* Text)
{
    Log("Info", Str(Text));
}

}
