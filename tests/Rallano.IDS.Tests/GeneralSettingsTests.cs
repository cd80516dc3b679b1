/*
 * Tests round-trip general settings through the settings objects, the persisted settings classes
 * and the settings view models. Each test changes a port or threshold, saves it, and checks which
 * change events fired and that a fresh settings instance reads the saved value. A finally block
 * then puts the original value back. The assembly attribute turns off parallel runs because all
 * these tests share the persisted settings and the SettingsManager instances.
 */
using System.Collections.Generic;
using Rallano.IDS.ConnectionManagement.IntrusionDetection;
using Rallano.IDS.ConnectionManagement.OccupancyCounting;
using Rallano.IDS.SettingsManagement;
using Rallano.IDS.SettingsManagement.IntrusionDetection;
using Rallano.IDS.SettingsManagement.OccupancyCounting;
using Rallano.IDS.ViewModels.Bases;
using Rallano.IDS.ViewModels.IntrusionDetection;
using Rallano.IDS.ViewModels.OccupancyCounting;
using Rallano.IDS.ViewModels.Shared;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rallano.IDS.Tests
{
    public class GeneralSettingsTests
    {
        /// <summary>
        /// SaveChanges must raise only the event for the group that changed, then SettingsChanged,
        /// and persist the new values.
        /// </summary>
        [Fact]
        public void SaveChangesRaisesOnlyWhatChangedAndPersistsIt()
        {
            var settings = new OccupancyCountingGeneralSettings();
            var raised = new List<string>();
            settings.RedisConfigChanged += (s, e) => raised.Add("redis");
            settings.SocketConfigChanged += (s, e) => raised.Add("socket");
            settings.WebServiceConfigChanged += (s, e) => raised.Add("web");
            settings.ThresholdsChanged += (s, e) => raised.Add("thresholds");
            settings.SettingsChanged += (s, e) => raised.Add("settings");
            var port = settings.RedisPort;
            try
            {
                // Moving the Redis port by one makes a real change to detect.
                settings.SetServerConfigs(GeneralSettingsBase.ServerType.Redis, settings.RedisHost, port + 1);
                settings.SaveChanges();

                // Only the Redis group changed, so its event comes first and SettingsChanged
                // follows; the socket, web and thresholds events stay silent.
                Assert.Equal(new[] { "redis", "settings" }, raised);
                // A new OcsSettings reads the persisted store, which proves the save was written
                // and not just kept in memory.
                var saved = new OcsSettings();
                Assert.Equal(port + 1, saved.RedisPort);
                Assert.Equal(settings.WebServiceHost, saved.WebServiceHost);

                raised.Clear();
                // A second save with nothing changed still raises SettingsChanged but no group
                // event.
                settings.SaveChanges();
                Assert.Equal(new[] { "settings" }, raised);
            }
            finally
            {
                // Restores the original port and saves it, so later tests and runs see the old
                // value.
                settings.SetServerConfigs(GeneralSettingsBase.ServerType.Redis, settings.RedisHost, port);
                settings.SaveChanges();
            }
        }

        [Fact]
        public void TheIdsWindowLoadsTheSavedServersAndSavesItsOwn()
        {
            var settings = new IntrusionDetectionGeneralSettings();
            // Both server boxes and the window share one settings object, so a save through the
            // window covers the values typed in the boxes.
            var redis = new RedisServerConnectionViewModel(new IdsRedisConnection(), settings);
            var webService = new WebServiceServerConnectionViewModel(settings);
            var window = new IdsGeneralSettingsViewModel(redis, webService, settings);
            var saved = 0;
            window.SettingsSaved += (s, e) => saved++;
            var port = IdsSettings.Default.WebServicePort;
            // The boxes load the saved ports when constructed.
            Assert.Equal(IdsSettings.Default.RedisPort, redis.ServerPort);
            Assert.Equal(port, webService.ServerPort);
            try
            {
                webService.ServerPort = port + 1;
                // Saving the window raises SettingsSaved once and writes the web service port
                // typed in its box.
                window.SaveSettings();

                Assert.Equal(1, saved);
                Assert.Equal(port + 1, new IdsSettings().WebServicePort);
                // The Redis port was not touched and must keep its saved value.
                Assert.Equal(IdsSettings.Default.RedisPort, new IdsSettings().RedisPort);
            }
            finally
            {
                // Resets the web service port directly on the settings object rather than through
                // the window.
                settings.SetServerConfigs(GeneralSettingsBase.ServerType.WebService, settings.WebServiceHost, port);
                settings.SaveChanges();
            }
        }

        [Fact]
        public void TheOcsWindowLoadsTheSavedThresholdsAndSavesItsOwn()
        {
            // Uses the shared SettingsManager instance, so the threshold listener below sees what
            // the window saves.
            var settings = SettingsManager.OcsGeneralSettings;
            var window = new OcsGeneralSettingsViewModel(new RedisServerConnectionViewModel(new OcsRedisConnection(), settings),
                                                         new WebServiceServerConnectionViewModel(settings), settings);
            var warning = OcsSettings.Default.WarningThreshold;
            Assert.Equal(warning, window.WarningThreshold);
            Assert.Equal(OcsSettings.Default.StartingPoint, window.StartingPoint);
            var thresholdsChanged = 0;
            settings.ThresholdsChanged += (s, e) => thresholdsChanged++;
            try
            {
                // Moving the warning threshold by 5 must raise ThresholdsChanged exactly once on
                // save.
                window.WarningThreshold = warning + 5;
                window.SaveSettings();

                Assert.Equal(1, thresholdsChanged);
                Assert.Equal(warning + 5, new OcsSettings().WarningThreshold);

                // An unsaved 0 is discarded by SetDefaultState, which reloads the saved warning +
                // 5.
                window.WarningThreshold = 0;
                window.SetDefaultState();
                Assert.Equal(warning + 5, window.WarningThreshold);
            }
            finally
            {
                settings.WarningThreshold = warning;
                settings.SaveChanges();
            }
        }

        [Fact]
        public void EachServerBoxTestsTheHostAndPortTyped()
        {
            var settings = SettingsManager.IdsGeneralSettings;
            // Host and port are typed into the boxes and not saved; the connection test must use
            // these typed values.
            var redis = new RedisServerConnectionViewModel(new IdsRedisConnection(), settings) { ServerHost = "127.0.0.1", ServerPort = 6379 };
            var webService = new WebServiceServerConnectionViewModel(settings) { ServerHost = "127.0.0.1", ServerPort = 8080 };
            try
            {
                Assert.Equal("Connected", TestConnection(redis));
                Assert.Equal("Connected", TestConnection(webService));

                // Nothing listens on port 1, so both tests must fail.
                redis.ServerPort = 1;
                webService.ServerPort = 1;
                // The Redis failure message begins with the host and port that were tried.
                Assert.StartsWith("Cannot connect to Redis 127.0.0.1:1", TestConnection(redis));
                Assert.NotEqual("Connected", TestConnection(webService));
            }
            finally
            {
                // Sets the shared settings back to the defaults in memory only; nothing is saved.
                settings.SetServerConfigs(GeneralSettingsBase.ServerType.Redis, IdsSettings.Default.RedisHost, IdsSettings.Default.RedisPort);
                settings.SetServerConfigs(GeneralSettingsBase.ServerType.WebService, IdsSettings.Default.WebServiceHost, IdsSettings.Default.WebServicePort);
            }
        }

        /// <summary>
        /// TestConnection runs asynchronously: this polls for up to 15 seconds until TestResult
        /// leaves "Testing...", failing on timeout, then returns the final text.
        /// </summary>
        private static string TestConnection(ServerConnectionViewModelBase box)
        {
            box.TestConnection();
            Assert.True(Backend.WaitFor(() => box.TestResult != "Testing..."));
            return box.TestResult;
        }
    }
}
