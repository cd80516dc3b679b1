/*
 * Per-camera intrusion detection settings stored in the database through DbClient, keyed by the
 * camera's ObjectId as a string. The MaskBox and ObjectType setters only stage values, and reads
 * return the committed values. InvokeSettingsChanged writes the staged pair to the database,
 * commits it and raises SettingsChanged. InvokeIsActiveChanged writes the committed values with
 * the current IsActive and raises IsActiveChanged.
 */
using Newtonsoft.Json;
using Rallano.IDS.IdsDbService;
using Rallano.IDS.Models;
using Rallano.IDS.Models.DbEntities;
using System;
using System.Collections.Generic;
using VideoOS.Platform;

namespace Rallano.IDS.SettingsManagement.IntrusionDetection
{
    public class IntrusionDetectionSettings : CameraSettingsBase
    {
        /// <summary>
        /// The committed mask polygon returned by MaskBox; the Temp fields hold the values staged
        /// by the setters.
        /// </summary>
        private List<PerimeterPoint> _maskBox = new List<PerimeterPoint>();
        private List<PerimeterPoint> _maskBoxTemp = new List<PerimeterPoint>();
        private ObjectOfInterest _objectType = ObjectOfInterest.Person;
        private ObjectOfInterest _objectTypeTemp;

        public List<PerimeterPoint> MaskBox
        {
            get
            {
                return _maskBox;
            }
            set
            {
                _maskBoxTemp = value;
            }
        }

        public ObjectOfInterest ObjectType
        {
            get
            {
                return _objectType;
            }
            set
            {
                _objectTypeTemp = value;
            }
        }

        public IntrusionDetectionSettings(CameraItem camera)
        {
            Camera = camera;
            InitProperties();
        }

        /// <summary>
        /// Runs from the constructor, so creating settings for a camera reads the database and, if
        /// no record is found, writes one.
        /// </summary>
        private void InitProperties()
        {
            using (DbClient dbClient = new DbClient())
            {
                IdsCameraConfig idsCameraConfig = dbClient.GetIdsConfigById(Camera.Id.ObjectId.ToString());

                if(idsCameraConfig != null)
                {
                    _isActive = idsCameraConfig.IsActive;
                    _objectType = StringToObjectType(idsCameraConfig.ObjOfInterest);
                    _maskBox = JsonConvert.DeserializeObject<List<PerimeterPoint>>(idsCameraConfig.MaskPoints);
                    // Writes the stored ids onto the CameraItem that was passed in, so the
                    // caller's camera object changes too.
                    Camera.BackendCameraId = idsCameraConfig.BackendCameraId;
                    Camera.BindingId = idsCameraConfig.BindingId;
                }
                else
                {
                    // No record exists yet, so save one with the defaults: active, Person, and an
                    // empty mask serialized as [].
                    InvokeIsActiveChanged();
                }
            }
        }

        public override void InvokeIsActiveChanged()
        {
            // save camera record to DB
            using (DbClient dbClient = new DbClient())
            {
                // Uses the committed values, so edits staged through the setters are not written
                // by this call.
                IdsCameraConfig idsCameraConfig = new IdsCameraConfig()
                {
                    IsActive = IsActive,
                    CameraId = Camera.Id.ObjectId.ToString(), 
                    ObjOfInterest = ObjectTypeToString(_objectType),
                    MaskPoints = JsonConvert.SerializeObject(MaskBox)
                };
                dbClient.SaveIdsCameraIsActiveConfig(idsCameraConfig);
            }

            OnIsActiveChanged(EventArgs.Empty);
        }

        public void InvokeSettingsChanged()
        {
            // save camera record to DB
            using (DbClient dbClient = new DbClient())
            {
                // Both staged values are written, so set ObjectType and MaskBox first. If left
                // unset, the staged type is NotRecognized and the staged mask is the empty list
                // from construction.
                IdsCameraConfig idsCameraConfig = new IdsCameraConfig()
                {
                    IsActive = IsActive,
                    CameraId = Camera.Id.ObjectId.ToString(), 
                    ObjOfInterest = ObjectTypeToString(_objectTypeTemp),
                    MaskPoints = JsonConvert.SerializeObject(_maskBoxTemp)
                };
                dbClient.SaveIdsConfig(idsCameraConfig);
            }

            // Committed only after the database save returns, so if the save throws, the getters
            // keep the old values.
            _objectType = _objectTypeTemp;
            _maskBox = _maskBoxTemp;

            OnSettingsChanged(EventArgs.Empty);
        }

        public int BuildingId()
        {
            using (DbClient dbClient = new DbClient())
            {
                IdsCameraConfig idsCameraConfig = dbClient.GetIdsConfigById(Camera.Id.ObjectId.ToString());

                if (idsCameraConfig != null)
                {
                    return idsCameraConfig.Id;
                }
                // Returns the record's Id when one exists and 1 otherwise.
                return 1;
            }
        }
    }
}
