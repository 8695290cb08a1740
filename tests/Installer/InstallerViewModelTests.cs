/*
 * Tests the installer's view models against FakeBootstrapper, which logs each engine call as
 * "Name(args)" in Calls and answers from Returns or the return type's default. So each test puts
 * the engine's answers into Returns, acts on a view model, and then compares Calls or the view
 * model's state. Since a missing Returns entry gives false, CheckCamtasiaRunning reports "not
 * running" unless a test sets it. The file also checks the assembly attribute Burn uses to find
 * the application, the major/minor upgrade rule in UpgradeUtil, and how
 * BootstrapperApplicationDataLoader reads the bundle's data XML.
 */
using System;
using System.IO;
using System.Linq;
using CSBA.DataTypes;
using CSBA.DataTypes.Constants;
using CSBA.Helpers;
using CSBA.ViewModel;
using Xunit;

namespace ObsaDex.Tests.Installer
{
    public class InstallerViewModelTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so Calls and Returns start empty in
        /// every test.
        /// </summary>
        private readonly FakeBootstrapper _fake = new FakeBootstrapper();

        [Fact]
        public void BurnFindsTheApplicationThroughTheAssemblyAttribute()
        {
            // what Burn's managed host does: the BootstrapperApplication attribute names the type it creates
            var attribute = typeof(MainWindowViewModel).Assembly.GetCustomAttributes(false).Single(x => x.GetType().Name == "BootstrapperApplicationAttribute");
            // The attribute is matched by type name and read through reflection, so the test does
            // not compile against the attribute's type.
            var type = (Type)attribute.GetType().GetProperty("BootstrapperApplicationType").GetValue(attribute);
            Assert.Equal("CSBA.CamtasiaStudioBootstrapperApplication", type.FullName);
            // The base type's name shows the created type is a Burn managed bootstrapper
            // application.
            Assert.Equal("BootstrapperApplication", type.BaseType.Name);
        }

        [Fact]
        public void ProgressNeverGoesBackUnlessUseActualValueAndStaysWithin0To100()
        {
            // This is set before the view model is built, so the name is in place whenever the
            // view model asks the engine for it.
            _fake.Returns["GetDotNetDisplayName"] = "Microsoft .NET Framework 4.6";
            var vm = new MainWindowViewModel(_fake.App).ProgressVM;
            vm.ExecuteProgressChanged(40);
            vm.ExecuteProgressChanged(30);
            // A backward report (30 after 40) does not lower progress. The value stays above 40
            // and moves forward by only a small step, inside 40.0005 to 40.01.
            Assert.InRange(vm.CurrentProgress, 40.0005, 40.01);
            vm.ExecuteProgressChanged(150);
            // A report above 100 is clamped to 100.
            Assert.Equal(100, vm.CurrentProgress);
            // With UseActualValue on, the never-go-back rule no longer applies: 20 is taken as it
            // is, and -5 is still clamped to 0.
            vm.UseActualValue = true;
            vm.ExecuteProgressChanged(20);
            Assert.Equal(20, vm.CurrentProgress);
            vm.ExecuteProgressChanged(-5);
            Assert.Equal(0, vm.CurrentProgress);

            // the state's text comes from the embedded resources, with the .NET package's name
            vm.ProgressState = ProgressState.DownloadDotNet;
            Assert.Equal("Downloading Microsoft .NET Framework 4.6...", vm.ProgressStateDisplayName);
        }

        [Fact]
        public void InstallNeedsTheLicenseAndStopsWhileCamtasiaRuns()
        {
            var main = new MainWindowViewModel(_fake.App);
            // Until the license is accepted, the command cannot execute.
            Assert.False(main.InstallVM.InstallCommand.CanExecute(null));
            main.InstallVM.LicenseAccepted = true;
            _fake.Returns["CheckCamtasiaRunning"] = true;
            main.InstallVM.InstallCommand.Execute(null);
            // While the engine reports the app as running, Execute does not reach Install(). A
            // call with no arguments is logged with empty parentheses.
            Assert.DoesNotContain("Install()", _fake.Calls);
            _fake.Returns["CheckCamtasiaRunning"] = false;
            main.InstallVM.InstallCommand.Execute(null);
            Assert.Contains("Install()", _fake.Calls);

            main.InstallVM.AdvancedCommand.Execute(null);
            // The Advanced command only switches the main view model to the Options panel.
            Assert.Equal(InstallState.Options, main.CurrentInstallState);
        }

        [Fact]
        public void OptionsReadTheEngineAfterDetectionAndWriteEachChange()
        {
            _fake.Returns["GetInstallDir"] = @"C:\Program Files\Camtasia";
            // An engine answer of true maps to AssetLibraryState.Keep.
            _fake.Returns["GetKeepLibrary"] = true;
            var main = new MainWindowViewModel(_fake.App);
            // Before Initialize, no log path has been read, so the open-log command is disabled.
            Assert.False(main.ErrorMessageVM.OpenLogCommand.CanExecute(null));
            _fake.Returns["GetString"] = @"C:\Temp\Camtasia.log";
            main.Initialize();
            Assert.Equal(@"C:\Program Files\Camtasia", main.OptionsVM.InstallLocation);
            Assert.Equal(AssetLibraryState.Keep, main.UninstallVM.KeepAssetLibrary);
            // Initialize asks for the log path by the WixBundleLog variable name, and that path is
            // what enables the open-log command.
            Assert.Contains("GetString(WixBundleLog)", _fake.Calls);
            Assert.True(main.ErrorMessageVM.OpenLogCommand.CanExecute(null));
            // Calls is cleared so the next assertion sees only the writes caused by the setters
            // below.
            _fake.Calls.Clear();

            main.OptionsVM.InstallLocation = @"D:\Apps";
            main.OptionsVM.StartCamtasia = true;
            main.OptionsVM.CreateDesktopShortcut = true;
            main.OptionsVM.InstallLibrary = true;
            main.FeaturesVM.PowerPointAddInEnabled = true;
            // Each setter writes through to the engine at once, in the order the properties were
            // set, and bools are logged as "True".
            Assert.Equal(new[] { @"SetInstallDir(D:\Apps)", "SetStartCamtasia(True)", "SetCreateDesktopShortcut(True)", "SetInstallLibrary(True)", "SetPowerPointFeatureEnabled(True)" }, _fake.Calls);
        }

        [Fact]
        public void ChangePanelLeadsToModifyRepairAndUninstallWithTheLibraryChoice()
        {
            var main = new MainWindowViewModel(_fake.App);
            _fake.Calls.Clear();
            // Choosing Modify on the change panel only changes the panel and makes no engine call,
            // so the first logged call comes from ModifyVM.
            main.ChangeVM.ModifyCommand.Execute(null);
            Assert.Equal(InstallState.Modify, main.CurrentInstallState);
            main.ModifyVM.ModifyCommand.Execute(null);
            main.ChangeVM.RepairCommand.Execute(null);
            main.ChangeVM.RemoveCommand.Execute(null);
            Assert.Equal(InstallState.Uninstall, main.CurrentInstallState);
            main.UninstallVM.KeepAssetLibrary = AssetLibraryState.Delete;
            main.UninstallVM.RemoveCommand.Execute(null);
            // Modify and Repair each check the running state, set the internal state, and then
            // act. Remove sets the Uninstall state as soon as the panel opens. Choosing Delete
            // writes SetKeepLibrary(False), and only the final Remove checks the running state
            // before Uninstall().
            Assert.Equal(new[] { "CheckCamtasiaRunning()", "SetBootstrapperInternalState(Modify)", "Modify()", "CheckCamtasiaRunning()", "SetBootstrapperInternalState(Repair)", "Repair()",
                "SetBootstrapperInternalState(Uninstall)", "SetKeepLibrary(False)", "CheckCamtasiaRunning()", "Uninstall()" }, _fake.Calls);
            main.UninstallVM.NavigateBackCommand.Execute(null);
            // Going back from the uninstall panel returns to the change panel, not to the start.
            Assert.Equal(InstallState.Change, main.CurrentInstallState);
        }

        [Fact]
        public void OnlyAnOlderMinorOfTheSameMajorMustBeUninstalledFirst()
        {
            var bundle = new Version(9, 1, 0, 100);
            // Only this case returns true: 9.0.5 has the same major version (9) as the bundle and
            // an older minor (0 < 1).
            Assert.True(UpgradeUtil.IsSilentReleaseUpgrade(new Version(9, 0, 5), bundle));
            // The same major and minor with an older build is not a silent release upgrade, nor is
            // a different major or a newer minor.
            Assert.False(UpgradeUtil.IsSilentReleaseUpgrade(new Version(9, 1, 0, 50), bundle));
            Assert.False(UpgradeUtil.IsSilentReleaseUpgrade(new Version(8, 5, 2), bundle));
            Assert.False(UpgradeUtil.IsSilentReleaseUpgrade(new Version(9, 2), bundle));
            // The revision parts are dropped: 9.0.5 gives "9.0".
            Assert.Equal("9.0", UpgradeUtil.GetMajorMinorVersionString(new Version(9, 0, 5)));
        }

        [Fact]
        public void LoaderReadsTheDataBurnWrites()
        {
            // The XML follows Burn's BootstrapperApplicationData format in its WiX namespace.
            string file = Path.GetTempFileName();
            File.WriteAllText(file, @"<BootstrapperApplicationData xmlns='http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData'>
  <WixBalCondition Condition='VersionNT &gt;= v6.1' Message='[WixBundleName] needs Windows 7 or later.' />
  <WixBalCondition Condition='VersionNT64' Message='64-bit Windows is needed.' />
  <WixBundleProperties DisplayName='Camtasia' LogPathVariable='WixBundleLog' Id='{B}' />
  <WixPackageProperties Package='NetFx46Redist' DisplayName='Microsoft .NET Framework 4.6' InstalledSize='3000' PackageType='Exe' />
  <WixPackageProperties Package='CamtasiaStudioInstallerx64' DisplayName='Camtasia' ProductCode='{6D9E}' InstalledSize='123456789' PackageType='Msi' />
  <WixMbaPrereqInformation PackageId='NetFx46Redist' LicenseUrl='http://example.invalid/eula' />
</BootstrapperApplicationData>");
            var data = BootstrapperApplicationDataLoader.Load(file);
            // The file is deleted right after Load, so Load has to read everything it needs before
            // it returns.
            File.Delete(file);

            Assert.Equal("{6D9E}", data.GetMSIProductCode());
            Assert.Equal("Microsoft .NET Framework 4.6", data.GetDotNetPackageDisplayName());
            // The size is the Msi package's InstalledSize alone; the .NET package's 3000 is not
            // added to it.
            Assert.Equal(123456789L, data.GetInstallationSize());
            // Conditions keep document order, and the XML-escaped &gt; comes back as >.
            Assert.Equal(new[] { "VersionNT >= v6.1", "VersionNT64" }, data.LaunchConditions.Select(x => x.Condition));
            // The message keeps its [WixBundleName] placeholder unresolved.
            Assert.Equal("[WixBundleName] needs Windows 7 or later.", data.LaunchConditions[0].Message);
        }
    }
}
