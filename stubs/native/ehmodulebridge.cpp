// Plain stand-in for the native module ehmodulebridge (DirectX environment, trial store, licence module, offline activation file) so the project's own code runs on Linux.
#include <cstdlib>
#include <cstring>
#include <fstream>
#include <string>

#include "ResolvePath.h"

#define EHEXPORT extern "C" __attribute__((visibility("default")))

namespace
{
	std::string Str(const char* s)
	{
		return s ? std::string(s) : std::string();
	}

	char* ToCSharp(const std::string& s)
	{
		char* out = static_cast<char*>(std::malloc(s.size() + 1));
		if (out)
		{
			std::memcpy(out, s.c_str(), s.size() + 1);
		}
		return out;
	}

	bool WriteTwoLines(const std::string& path, const std::string& first, const std::string& second)
	{
		std::ofstream file(path, std::ios::out | std::ios::trunc);
		if (!file)
		{
			return false;
		}
		file << first << '\n' << second << '\n';
		file.flush();
		return static_cast<bool>(file);
	}

	class CEHDxWrapper
	{
	public:
		static bool CreateEnvironment(int width, int height)
		{
			s_Width = width;
			s_Height = height;
			return true;
		}
		static bool ResizeWindow(int width, int height)
		{
			s_Width = width;
			s_Height = height;
			return true;
		}
		static void CleanUpEnvironment()
		{
			s_Width = 0;
			s_Height = 0;
		}
		static int s_Width;
		static int s_Height;
	};
	int CEHDxWrapper::s_Width = 0;
	int CEHDxWrapper::s_Height = 0;

	class CEHAscertain
	{
	public:
		bool Open(const std::string& filename)
		{
			m_Open = false;
			m_Dates[0].clear();
			m_Dates[1].clear();
			std::string resolved = ResolvePath(filename);
			std::fstream file(resolved, std::ios::in | std::ios::out);
			if (!file)
			{
				return false;
			}
			for (std::string& date : m_Dates)
			{
				if (!std::getline(file, date))
				{
					date.clear();
					break;
				}
				if (!date.empty() && date.back() == '\r')
				{
					date.pop_back();
				}
			}
			m_Filename = resolved;
			m_Open = true;
			return true;
		}
		bool Merge(const std::string& now)
		{
			m_Dates[0] = now;
			m_Dates[1] = now;
			return Write();
		}
		bool Update(const std::string& now)
		{
			m_Dates[1] = now;
			return Write();
		}
		bool Close()
		{
			m_Open = false;
			return true;
		}
		std::string Get(unsigned int id) const
		{
			return id < 2 ? m_Dates[id] : std::string();
		}
	private:
		bool Write() const
		{
			return m_Open && WriteTwoLines(m_Filename, m_Dates[0], m_Dates[1]);
		}
		std::string m_Filename;
		std::string m_Dates[2];
		bool m_Open = false;
	};

	const int NoLicenceAccepted = 1;

	class CEHDistinguishObject
	{
	};

	class CEHDistinguishFactory
	{
	};
}

EHEXPORT unsigned int CSharp_CEHDxWrapper_CheckDXVersion()
{
	return 1;
}

EHEXPORT unsigned int CSharp_CEHDxWrapper_CreateEnvironment(int jarg1, int jarg2, int)
{
	return CEHDxWrapper::CreateEnvironment(jarg1, jarg2) ? 1 : 0;
}

EHEXPORT int CSharp_CEHDxWrapper_ResetEnvironment()
{
	return 0;
}

EHEXPORT unsigned int CSharp_CEHDxWrapper_ResizeWindow(int jarg1, int jarg2)
{
	return CEHDxWrapper::ResizeWindow(jarg1, jarg2) ? 1 : 0;
}

EHEXPORT void CSharp_CEHDxWrapper_CleanUpEnvironment()
{
	CEHDxWrapper::CleanUpEnvironment();
}

EHEXPORT unsigned int CSharp_CEHDxWrapper_RenderEnvironment()
{
	return 1;
}

EHEXPORT int CSharp_CEHDxWrapper_GetRenderTarget()
{
	return 0;
}

EHEXPORT int CSharp_CEHDxWrapper_GetBackBufferWidth()
{
	return CEHDxWrapper::s_Width;
}

EHEXPORT int CSharp_CEHDxWrapper_GetBackBufferHeight()
{
	return CEHDxWrapper::s_Height;
}

EHEXPORT void* CSharp_new_CEHDxWrapper()
{
	return new CEHDxWrapper();
}

EHEXPORT void CSharp_delete_CEHDxWrapper(void* jarg1)
{
	delete static_cast<CEHDxWrapper*>(jarg1);
}

EHEXPORT unsigned int CSharp_CEHAscertain_Open(void* jarg1, const char* jarg2)
{
	return jarg1 && jarg2 && static_cast<CEHAscertain*>(jarg1)->Open(jarg2) ? 1 : 0;
}

EHEXPORT unsigned int CSharp_CEHAscertain_Merge(void* jarg1, const char* jarg2)
{
	return jarg1 && static_cast<CEHAscertain*>(jarg1)->Merge(Str(jarg2)) ? 1 : 0;
}

EHEXPORT unsigned int CSharp_CEHAscertain_Update(void* jarg1, const char* jarg2)
{
	return jarg1 && static_cast<CEHAscertain*>(jarg1)->Update(Str(jarg2)) ? 1 : 0;
}

EHEXPORT unsigned int CSharp_CEHAscertain_Close(void* jarg1)
{
	return jarg1 && static_cast<CEHAscertain*>(jarg1)->Close() ? 1 : 0;
}

EHEXPORT char* CSharp_CEHAscertain_Get(void* jarg1, unsigned int jarg2)
{
	return ToCSharp(jarg1 ? static_cast<CEHAscertain*>(jarg1)->Get(jarg2) : std::string());
}

EHEXPORT void* CSharp_new_CEHAscertain()
{
	return new CEHAscertain();
}

EHEXPORT void CSharp_delete_CEHAscertain(void* jarg1)
{
	delete static_cast<CEHAscertain*>(jarg1);
}

EHEXPORT unsigned int CSharp_CEHDistinguishFactory_Merge(void*, const char*, const char*, const char*, const char*, unsigned int)
{
	return 0;
}

EHEXPORT unsigned int CSharp_CEHDistinguishFactory_WriteRecruitFile(const char* jarg1, const char* jarg2, const char* jarg3)
{
	return jarg1 && WriteTwoLines(jarg1, Str(jarg2), Str(jarg3)) ? 1 : 0;
}

EHEXPORT void* CSharp_new_CEHDistinguishFactory()
{
	return new CEHDistinguishFactory();
}

EHEXPORT void CSharp_delete_CEHDistinguishFactory(void* jarg1)
{
	delete static_cast<CEHDistinguishFactory*>(jarg1);
}

EHEXPORT unsigned int CSharp_CEHDistinguishObject_Create(void*, const char*)
{
	return 0;
}

EHEXPORT char* CSharp_CEHDistinguishObject_GetUnexclusiveDistinguish(void*)
{
	return ToCSharp(std::string());
}

EHEXPORT char* CSharp_CEHDistinguishObject_GetID(void*)
{
	return ToCSharp(std::string());
}

EHEXPORT char* CSharp_CEHDistinguishObject_GetVID(void*)
{
	return ToCSharp(std::string());
}

EHEXPORT unsigned int CSharp_CEHDistinguishObject_HasValidDisunite(void*, unsigned int)
{
	return 0;
}

EHEXPORT void CSharp_CEHDistinguishObject_Invalidate(void*)
{
}

EHEXPORT int CSharp_CEHDistinguishObject_GetCreateState(void*)
{
	return NoLicenceAccepted;
}

EHEXPORT unsigned int CSharp_CEHDistinguishObject_InsularDistinguishStart()
{
	return 0;
}

EHEXPORT unsigned int CSharp_CEHDistinguishObject_NextInsularDistinguish()
{
	return 0;
}

EHEXPORT unsigned int CSharp_CEHDistinguishObject_IsLastInsular()
{
	return 1;
}

EHEXPORT void* CSharp_new_CEHDistinguishObject()
{
	return new CEHDistinguishObject();
}

EHEXPORT void CSharp_delete_CEHDistinguishObject(void* jarg1)
{
	delete static_cast<CEHDistinguishObject*>(jarg1);
}
