/*
 * Forwards error, warning and info text unchanged to the matching ndobridge handlers, so callers
 * in this namespace log through one class.
 */
using System;

namespace nDo.Data
{
    public class CNdoLogger
    {
        public static void Error(String Error)
        {
            ndobridge.ndobridge.EHError(Error);
        }

        public static void Warning(String Warning)
        {
            ndobridge.ndobridge.EHWarning(Warning);
        }

        public static void Info(String Info)
        {
            ndobridge.ndobridge.EHInfo(Info);
        }
    }
}
