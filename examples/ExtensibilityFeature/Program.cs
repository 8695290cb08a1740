using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using ObsaDex.ExtensibilityFramework;
using ObsaDex.ExtensibilityFramework.Camtasia;

namespace ExtensibilityFeature
{
    // A feature author's plug-in: deriving from CamtasiaFeature is all it takes to be exported as IFeature.
    public class HelloFeature : CamtasiaFeature
    {
    }

    public static class Program
    {
        // The editor's part: compose the plug-in assembly and list each IFeature with its FeatureMetadata version.
        public static void Main()
        {
            using (var container = new CompositionContainer(new AssemblyCatalog(typeof(Program).Assembly)))
            {
                foreach (var feature in container.GetExports<IFeature, IDictionary<string, object>>())
                {
                    Console.WriteLine("{0} {1}", feature.Value.GetType().FullName, feature.Metadata["Version"]);
                }
            }
        }
    }
}
