/*
 * Static entry points that pass one error, warning or info message to the native library's logging
 * functions.
 */
namespace ndobridge {

using System;
using System.Runtime.InteropServices;

public class ndobridge {
  public static void EHError(string Message) {
    ndobridgePINVOKE.EHError(Message);
  }

  public static void EHWarning(string Message) {
    ndobridgePINVOKE.EHWarning(Message);
  }

  public static void EHInfo(string Message) {
    ndobridgePINVOKE.EHInfo(Message);
  }

}

}
