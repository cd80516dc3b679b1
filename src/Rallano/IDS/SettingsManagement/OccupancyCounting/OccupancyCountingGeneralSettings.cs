/*
 * Occupancy counting general settings backed by the OcsSettings application settings, adding three
 * thresholds to the base server configs. The constructor loads every value from OcsSettings.
 * SaveChanges copies each group back and raises that group's event only when something in it
 * differed. It then saves and raises SettingsChanged.
 */
using System;

namespace Rallano.IDS.SettingsManagement.OccupancyCounting
{
    public class OccupancyCountingGeneralSettings : GeneralSettingsBase
    {
        // Event invoked when threshold is changed
        public event EventHandler ThresholdsChanged;

        /// <summary>
        /// The thresholds are stored as given; no range or order between them is checked here.
        /// </summary>
        public int MaxThreshold { get; set; }
        public int WarningThreshold { get; set; }
        public int StartingPoint { get; set; }

        public OccupancyCountingGeneralSettings() : base()
        {
			RedisHost = OcsSettings.Default.RedisHost;
			RedisPort = OcsSettings.Default.RedisPort;
            SocketHost = OcsSettings.Default.SocketHost;
            SocketPort = OcsSettings.Default.SocketPort;
            WebServiceHost = OcsSettings.Default.WebServiceHost;
            WebServicePort = OcsSettings.Default.WebServicePort;
			MaxThreshold = OcsSettings.Default.MaxThreshold;
			WarningThreshold = OcsSettings.Default.WarningThreshold;
			StartingPoint = OcsSettings.Default.StartingPoint;
		}

		public override void SaveChanges()
        {
            // Handlers see events in this order: Redis, socket and web service events, then
            // ThresholdsChanged, all before OcsSettings.Default.Save. SettingsChanged comes last
            // on every call.
            SetRedisServerConfigs();
            SetSocketServerConfigs();
            SetWebServiceConfig();
			SetThresholds();
			OcsSettings.Default.Save();
            OnSettingsChanged(this, EventArgs.Empty);
        }

        private void SetWebServiceConfig()
        {
            // One flag per group keeps it to a single event, even when both host and port change.
            bool isConfigChanged = false;
            if (OcsSettings.Default.WebServiceHost != WebServiceHost)
            {
                OcsSettings.Default.WebServiceHost = WebServiceHost;
                isConfigChanged = true;
            }

            if (OcsSettings.Default.WebServicePort != WebServicePort)
            {
                OcsSettings.Default.WebServicePort = WebServicePort;
                isConfigChanged = true;
            }

            if (isConfigChanged)
            {
                OnWebServiceConfigChanged(this, EventArgs.Empty);
            }
        }

        private void SetRedisServerConfigs()
        {
            bool isConfigChanged = false;
			// Same copy-and-flag pattern as the web service group.
			if (OcsSettings.Default.RedisHost != RedisHost)
			{
				OcsSettings.Default.RedisHost = RedisHost;
				isConfigChanged = true;
			}

			if (OcsSettings.Default.RedisPort != RedisPort)
			{
				OcsSettings.Default.RedisPort = RedisPort;
				isConfigChanged = true;
			}

			if (isConfigChanged)
			{
				OnRedisConfigChanged(this, EventArgs.Empty);
			}
        }

        private void SetSocketServerConfigs()
        {
            bool isConfigChanged = false;
            if (OcsSettings.Default.SocketHost != SocketHost)
            {
                OcsSettings.Default.SocketHost = SocketHost;
                isConfigChanged = true;
            }

            if (OcsSettings.Default.SocketPort != SocketPort)
            {
                OcsSettings.Default.SocketPort = SocketPort;
                isConfigChanged = true;
            }

            if(isConfigChanged)
            {
                OnSocketConfigChanged(this, EventArgs.Empty);
            }
        }

		private void SetThresholds()
		{
			// Any of the three values differing raises ThresholdsChanged once. For example, if
			// MaxThreshold goes from 50 to 60 and the others are equal, only MaxThreshold is
			// copied and the event fires once.
			bool isConfigChanged = false;

			if (OcsSettings.Default.MaxThreshold != MaxThreshold)
			{
				OcsSettings.Default.MaxThreshold = MaxThreshold;
				isConfigChanged = true;
			}

			if (OcsSettings.Default.WarningThreshold != WarningThreshold)
			{
				OcsSettings.Default.WarningThreshold = WarningThreshold;
				isConfigChanged = true;
			}

			if (OcsSettings.Default.StartingPoint!= StartingPoint)
			{
				OcsSettings.Default.StartingPoint = StartingPoint;
				isConfigChanged = true;
			}

			if (isConfigChanged)
			{
				// Raised directly, with no protected On method, so subclasses cannot override how
				// it fires the way they can for the server events.
				ThresholdsChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}
