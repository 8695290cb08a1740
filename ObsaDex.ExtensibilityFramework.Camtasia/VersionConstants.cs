/*
 * CurrVersion is a const so CamtasiaFeature can pass it to its FeatureMetadata attribute.
 */
using System;

namespace ObsaDex.ExtensibilityFramework.Camtasia
{
    static class VersionConstants
    {
        public const String CurrYear = "2017";

        public const String CurrVersion = "3.1.0.0";
    }
}
