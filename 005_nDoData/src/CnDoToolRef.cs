/*
 * Declares shared enums for context lifecycle states, previewer view modes and texture map kinds,
 * and parameterless callback delegate types.
 */
using System;
using ndobridge;

namespace nDo.Data
{
  /// <summary>
  /// Members here and in the two enums below are numbered from zero in declaration order, so
  /// inserting or reordering members changes any stored or compared numbers.
  /// </summary>
  public enum EContextState
  {
    CONTEXT_CREATED,
    CONTEXT_LOADED,
    CONTEXT_UNLOADED,
    CONTEXT_DESTROYED,
  }
  public enum EPreviewerViewTypes
  {
    VIEW_NONE,
    VIEW_NORMAL,
    VIEW_CREATENORMAL,
    VIEW_AMBIENTOCLUSSION,
    VIEW_LAYERSET,
    VIEW_HEIGHT,
    VIEW_DIFFUSE,
    VIEW_COLOR,
    VIEW_SPECULAR,
    VIEW_GLOSS,
    VIEW_UNDEFINED
  }
  public enum ETextureMapType
  {
    UNKNOWN,
    DIFFUSE_NORMAL,
    AMBIENTOCCLUSION,
    HEIGHT,
    COLOR,
    DIFFUSE,
    SPECULAR,
    GLOSS
  }

  #region Callbacks

  public delegate void OnRecruitOk();
  public delegate void OnAlreadyRecruited();
  public delegate void OnNoTableEntry();
  public delegate void OnFailedConnection();
  public delegate void OnFailedSecurity();
  public delegate void OnFailedFileWrite();

  #endregion
}
