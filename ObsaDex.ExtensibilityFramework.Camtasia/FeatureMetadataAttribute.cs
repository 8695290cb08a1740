/*
 * MEF metadata: one per class, its Version string goes into the export's metadata, readable by
 * importers without creating the part.
 */
using System;
using System.ComponentModel.Composition;

namespace ObsaDex.ExtensibilityFramework
{
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class FeatureMetadataAttribute : Attribute
    {
        public FeatureMetadataAttribute(String version)
        {
            Version = version;
        }

        public String Version { get; private set; }
    }
}
