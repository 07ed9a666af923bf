/*
 * Maps an AdjustEnvironment value to its lowercase name, returning "unknown" for any value other
 * than Sandbox or Production.
 */
using UnityEngine;

namespace com.adjust.sdk {
    public static class AdjustEnvironmentExtension {
        public static string lowercaseToString(this AdjustEnvironment adjustEnvironment) {
            switch (adjustEnvironment) {
            case AdjustEnvironment.Sandbox:
                return "sandbox";
            case AdjustEnvironment.Production:
                return "production";
            }
            return "unknown";
        }
    }
}
