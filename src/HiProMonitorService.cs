/*
 * On start, the service loads saved settings or, when the load returns null, saves a new default
 * settings object. It then sets its trace level from the stored log level and traces the warning
 * and start messages. On stop it traces a stop message. The trace switch is the only state that
 * start and stop share.
 */
using System.Diagnostics;
using System.ServiceProcess;

namespace HiProMonitor.HiProMonitorService
{
    public class HiProMonitorService : ServiceBase
    {
        private TraceSwitch traceSwitch = new TraceSwitch("HiProMonitorService", "HiProMonitorService trace level");

        public HiProMonitorService()
        {
            // Must match the name ProjectInstaller registers.
            this.ServiceName = "HiProMonitorService";
        }

        protected override void OnStart(string[] args)
        {
            HiProServiceSettings settings = HiProServiceSettings.LoadSettings();
            bool defaultsWritten = settings == null;
            if (defaultsWritten)
            {
                // No settings file yet: write the defaults, so there is a file to edit.
                settings = new HiProServiceSettings();
                HiProServiceSettings.SaveSettings(settings);
            }

            // The level is set before either trace. With the default Warning (2), the defaults
            // message prints but the started message does not, because TraceInfo needs Info (3) or
            // higher.
            traceSwitch.Level = (TraceLevel)settings.LogLevel;
            Trace.WriteLineIf(defaultsWritten && traceSwitch.TraceWarning,
                "HiProMonitorService: no settings file was found; the default settings were saved.");
            Trace.WriteLineIf(traceSwitch.TraceInfo,
                "HiProMonitorService started; preferred Hi-Pro version: " + settings.PreferredHiProVersion);
        }

        protected override void OnStop()
        {
            Trace.WriteLineIf(traceSwitch.TraceInfo, "HiProMonitorService stopped.");
        }
    }
}
