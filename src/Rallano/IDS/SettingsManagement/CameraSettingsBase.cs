/*
 * Shared base for per-camera settings. It holds the camera, its active flag and the
 * object-of-interest type, and converts that type to and from display strings and the lower-case
 * strings used for Redis. Subclasses load and persist the values, then call the protected On
 * methods to raise SettingsChanged and IsActiveChanged.
 */
using Rallano.IDS.Controls.Shared;
using Rallano.IDS.Models;
using System;

namespace Rallano.IDS.SettingsManagement
{
    public abstract class CameraSettingsBase
    {
        /// <summary>
        /// Protected so subclasses can load the stored value without going through IsActive; it
        /// defaults to active.
        /// </summary>
        protected bool _isActive = true;

        public CameraItem Camera { get; set; }
        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                // Setting the flag raises no event; a caller must call InvokeIsActiveChanged to
                // persist and announce it.
                _isActive = value;
            }
        }

        public enum ObjectOfInterest
        {
            NotRecognized = 0,
            Person = 1,
            Vehicle = 2,
            PersonAndVehicle = 3
        }

        public event EventHandler SettingsChanged;

        public event EventHandler IsActiveChanged;

        /// <summary>
        /// Inverse of ObjectTypeToString for the three known strings. Matching is exact and
        /// case-sensitive, so any other text, including Not Recognized, gives NotRecognized.
        /// </summary>
        public static ObjectOfInterest StringToObjectType(string objectType)
        {
            switch (objectType)
            {
                case "Person":
                    return ObjectOfInterest.Person;
                case "Vehicle":
                    return ObjectOfInterest.Vehicle;
                case "Person and Vehicle":
                    return ObjectOfInterest.PersonAndVehicle;
                default:
                    return ObjectOfInterest.NotRecognized;
            }
        }

        public static string ObjectTypeToString(ObjectOfInterest objectType)
        {
            switch (objectType)
            {
                case ObjectOfInterest.Person:
                    return "Person";
                case ObjectOfInterest.Vehicle:
                    return "Vehicle";
                case ObjectOfInterest.PersonAndVehicle:
                    return "Person and Vehicle";
                default:
                    return "Not Recognized";
            }
        }

        /// <summary>
        /// PersonAndVehicle maps to all, and NotRecognized maps to an empty string.
        /// </summary>
        public static string ObjectTypeToStringForRedis(ObjectOfInterest objectType)
        {
            switch (objectType)
            {
                case ObjectOfInterest.Person:
                    return "person";
                case ObjectOfInterest.Vehicle:
                    return "vehicle";
                case ObjectOfInterest.PersonAndVehicle:
                    return "all";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// create DB record for given camera
        /// </summary>
        public abstract void InvokeIsActiveChanged();

        protected virtual void OnIsActiveChanged(EventArgs e)
        {
            IsActiveChanged?.Invoke(this, e);
        }

        protected virtual void OnSettingsChanged(EventArgs e)
        {
            SettingsChanged?.Invoke(this, e);
        }
    }
}
