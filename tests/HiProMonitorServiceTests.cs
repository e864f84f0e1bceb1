/*
 * Tests the service's start path, the settings file, binary serialization of the settings, and the
 * installer. Every test starts and ends with the shared settings file deleted, so OnStart finds no
 * file unless the test saved one. StartService calls the protected OnStart by reflection and
 * collects its trace output through a temporary listener.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.ServiceProcess;
using HiProMonitor.SharedUtilities;
using Xunit;

namespace HiProMonitor.HiProMonitorService.Tests
{
    // All tests share the one settings file, so they stay in one class, which xunit runs serially.
    public class HiProMonitorServiceTests : IDisposable
    {
        private static readonly string SettingsFile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Hi-Pro", "hiprosettings.xml");

        public HiProMonitorServiceTests()
        {
            File.Delete(SettingsFile);
        }

        public void Dispose()
        {
            File.Delete(SettingsFile);
        }

        private static string StartService()
        {
            // Gets the text of every trace line written during this one start.
            StringWriter output = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(output);
            Trace.Listeners.Add(listener);
            try
            {
                typeof(HiProMonitorService).GetMethod("OnStart", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(new HiProMonitorService(), new object[] { new string[0] });
            }
            finally
            {
                // The listener is removed in finally, so a start that throws does not leave it
                // attached to the process-wide Trace.Listeners.
                Trace.Listeners.Remove(listener);
            }
            return output.ToString();
        }

        [Fact]
        public void StartWritesDefaultsOrTracesSavedSettings()
        {
            string output = StartService();
            Assert.Contains("default settings were saved", output);
            // The defaults carry LogLevel Warning, which is below Info, so the start message is
            // not traced on this first start.
            Assert.DoesNotContain("started", output);
            HiProServiceSettings defaults = HiProServiceSettings.LoadSettings();
            Assert.Equal(DeviceVersions.Indeterminant, defaults.PreferredHiProVersion);
            Assert.Equal(JalvetroTraceLevel.Warning, defaults.LogLevel);

            // Saving level Info (3) makes the next start trace its start line. The enum value
            // appears by name, so HiPro2 prints as "HiPro2".
            HiProServiceSettings.SaveSettings(new HiProServiceSettings
            {
                PreferredHiProVersion = DeviceVersions.HiPro2,
                LogLevel = JalvetroTraceLevel.Info
            });
            Assert.Contains("started; preferred Hi-Pro version: HiPro2", StartService());
        }

        [Fact]
        public void SettingsRoundTripThroughFileAndRefuseDtd()
        {
            HiProServiceSettings.SaveSettings(new HiProServiceSettings
            {
                PreferredHiProVersion = DeviceVersions.HiProUsb,
                LogLevel = JalvetroTraceLevel.Error
            });
            HiProServiceSettings loaded = HiProServiceSettings.LoadSettings();
            Assert.Equal(DeviceVersions.HiProUsb, loaded.PreferredHiProVersion);
            Assert.Equal(JalvetroTraceLevel.Error, loaded.LogLevel);

            // This file declares a DTD with an internal entity used in an element value.
            File.WriteAllText(SettingsFile, "<?xml version=\"1.0\"?><!DOCTYPE HiProServiceSettings [<!ENTITY v \"HiPro\">]>"
                + "<HiProServiceSettings><PreferredHiProVersion>&v;</PreferredHiProVersion></HiProServiceSettings>");
            // ThrowsAny accepts InvalidOperationException or any derived type.
            Assert.ThrowsAny<InvalidOperationException>(() => HiProServiceSettings.LoadSettings());
        }

        [Fact]
        public void SettingsRoundTripThroughBinaryFormatter()
        {
            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            formatter.Serialize(stream, new HiProServiceSettings
            {
                PreferredHiProVersion = DeviceVersions.HiProUsb,
                LogLevel = JalvetroTraceLevel.Verbose
            });
            // Rewinds the stream so Deserialize reads from the first byte written, not from the
            // end.
            stream.Position = 0;
            HiProServiceSettings copy = (HiProServiceSettings)formatter.Deserialize(stream);
            Assert.Equal(DeviceVersions.HiProUsb, copy.PreferredHiProVersion);
            Assert.Equal(JalvetroTraceLevel.Verbose, copy.LogLevel);
        }

        [Fact]
        public void InstallerRegistersAutomaticLocalSystemService()
        {
            ProjectInstaller installer = new ProjectInstaller();
            // Single() fails the test if there is no ServiceInstaller or more than one, and
            // likewise for the ServiceProcessInstaller below.
            ServiceInstaller serviceInstaller = installer.Installers.OfType<ServiceInstaller>().Single();
            // The name the installer registers must equal the name the service sets for itself.
            Assert.Equal(new HiProMonitorService().ServiceName, serviceInstaller.ServiceName);
            Assert.Equal(ServiceStartMode.Automatic, serviceInstaller.StartType);
            Assert.Equal(ServiceAccount.LocalSystem, installer.Installers.OfType<ServiceProcessInstaller>().Single().Account);
        }
    }
}
