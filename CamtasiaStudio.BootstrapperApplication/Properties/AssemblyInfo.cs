using CSBA;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

// Burn's managed host creates the bootstrapper application this attribute names
[assembly: BootstrapperApplication(typeof(CamtasiaStudioBootstrapperApplication))]
