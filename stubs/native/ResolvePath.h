// Shared by the stand-ins for the two native modules: the modules run where file names ignore case
// and take backslashes, so names given to the stand-ins are matched against the disk the same way.
#pragma once
#include <algorithm>
#include <cctype>
#include <filesystem>
#include <string>
#include <system_error>

namespace fs = std::filesystem;

inline bool EqualNoCase(const std::string& A, const std::string& B)
{
    return A.size() == B.size() && std::equal(A.begin(), A.end(), B.begin(), [](char X, char Y)
    {
        return std::tolower((unsigned char)X) == std::tolower((unsigned char)Y);
    });
}

// Windows-style names arrive with backslashes and in any case; match them against the disk.
inline std::string ResolvePath(const std::string& Name)
{
    std::string Normalized = Name;
    std::replace(Normalized.begin(), Normalized.end(), '\\', '/');
    std::error_code Error;
    if (Normalized.empty() || fs::exists(Normalized, Error))
    {
        return Normalized;
    }
    fs::path Input(Normalized);
    fs::path Result = Input.root_path();
    bool Matching = true;
    for (const fs::path& Part : Input.relative_path())
    {
        fs::path Next = Result / Part;
        if (Matching && !fs::exists(Next, Error))
        {
            Matching = false;
            fs::path Folder = Result.empty() ? fs::path(".") : Result;
            for (fs::directory_iterator It(Folder, Error), End; !Error && It != End; It.increment(Error))
            {
                if (EqualNoCase(It->path().filename().string(), Part.string()))
                {
                    Next = Result / It->path().filename();
                    Matching = true;
                    break;
                }
            }
        }
        Result = Next;
    }
    return Result.string();
}
