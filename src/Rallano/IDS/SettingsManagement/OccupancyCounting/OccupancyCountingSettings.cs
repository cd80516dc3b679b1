/*
 * Per-camera occupancy counting settings persisted through DbClient and keyed by the camera's
 * ObjectId string, with a counting line, a mask polygon and an object type. The setters of
 * MaskLine, MaskBox and ObjectType only stage values, and the getters return committed values.
 * InvokeSettingsChanged saves the three staged values, commits them and raises SettingsChanged.
 * InvokeIsActiveChanged saves the committed values with the current IsActive and raises
 * IsActiveChanged.
 */
using Newtonsoft.Json;
using Rallano.IDS.IdsDbService;
using Rallano.IDS.Models;
using Rallano.IDS.Models.DbEntities;
using System;
using System.Collections.Generic;
using VideoOS.Platform;

namespace Rallano.IDS.SettingsManagement.OccupancyCounting
{
    public class OccupancyCountingSettings : CameraSettingsBase
    {
        /// <summary>
        /// Each committed list has a Temp twin; the property setter writes the twin, and
        /// InvokeSettingsChanged alone copies it over.
        /// </summary>
        private List<PerimeterPoint> _maskLine = new List<PerimeterPoint>();
        private List<PerimeterPoint> _maskLineTemp = new List<PerimeterPoint>();
        private List<PerimeterPoint> _maskBox = new List<PerimeterPoint>();
        private List<PerimeterPoint> _maskBoxTemp = new List<PerimeterPoint>();
        private ObjectOfInterest _objectType = ObjectOfInterest.Person;
        private ObjectOfInterest _objectTypeTemp;

        public List<PerimeterPoint> MaskLine
        {
            get
            {
                return _maskLine;
            }
            set
            {
                _maskLineTemp = value;
            }
        }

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

        public OccupancyCountingSettings(CameraItem camera)
        {
            Camera = camera;
            InitProperties();
        }

        /// <summary>
        /// Called from the constructor, so building settings reads the database and may write a
        /// default record.
        /// </summary>
        private void InitProperties()
        {
            using (DbClient dbClient = new DbClient())
            {
                OcsCameraConfig ocsCameraConfig = dbClient.GetOcsConfigById(Camera.Id.ObjectId.ToString());

                if(ocsCameraConfig != null)
                {
                    _isActive = ocsCameraConfig.IsActive;
                    _objectType = StringToObjectType(ocsCameraConfig.ObjOfInterest);
                    // The line and the mask are stored as JSON arrays of PerimeterPoint in
                    // separate columns.
                    _maskLine = JsonConvert.DeserializeObject<List<PerimeterPoint>>(ocsCameraConfig.LinePoints);
                    _maskBox = JsonConvert.DeserializeObject<List<PerimeterPoint>>(ocsCameraConfig.MaskPoints);
                    // The stored backend and binding ids are written onto the CameraItem that was
                    // passed in.
                    Camera.BackendCameraId = ocsCameraConfig.BackendCameraId;
                    Camera.BindingId = ocsCameraConfig.BindingId;
                }
                else
                {
                    // No record exists, so save the defaults: active, Person, and two empty lists
                    // serialized as [].
                    InvokeIsActiveChanged();
                }
            }
        }

        public override void InvokeIsActiveChanged()
        {
            // save camera record to DB
            using (DbClient dbClient = new DbClient())
            {
                OcsCameraConfig ocsCameraConfig = new OcsCameraConfig()
                {
                    IsActive = IsActive,
                    CameraId = Camera.Id.ObjectId.ToString(),
                    ObjOfInterest = ObjectTypeToString(ObjectType),
                    LinePoints = JsonConvert.SerializeObject(MaskLine),
                    MaskPoints = JsonConvert.SerializeObject(MaskBox)
                };
                dbClient.SaveOcsCameraIsActiveConfig(ocsCameraConfig);
            }

            OnIsActiveChanged(EventArgs.Empty);
        }

        public void InvokeSettingsChanged()
        {
            // save camera record to DB
            using (DbClient dbClient = new DbClient())
            {
                // All three staged values are saved; any not set since construction are the empty
                // lists or NotRecognized.
                OcsCameraConfig ocsCameraConfig = new OcsCameraConfig()
                {
                    IsActive = IsActive,
                    CameraId = Camera.Id.ObjectId.ToString(),
                    ObjOfInterest = ObjectTypeToString(_objectTypeTemp),
                    LinePoints = JsonConvert.SerializeObject(_maskLineTemp),
                    MaskPoints = JsonConvert.SerializeObject(_maskBoxTemp)
                };
                dbClient.SaveOcsConfig(ocsCameraConfig);
            }

            // The staged lists are assigned by reference, so later changes to a list passed to a
            // setter show up in the committed value.
            _objectType = _objectTypeTemp;
            _maskLine = _maskLineTemp;
            _maskBox = _maskBoxTemp;

            OnSettingsChanged(EventArgs.Empty);
        }

        public int BuildingId()
        {
            using (DbClient dbClient = new DbClient())
            {
                OcsCameraConfig ocsCameraConfig = dbClient.GetOcsConfigById(Camera.Id.ObjectId.ToString());

                if (ocsCameraConfig != null)
                {
                    return ocsCameraConfig.Id;
                }
                // Returns 1 when no record exists, otherwise the record's Id.
                return 1;
            }
        }
    }
}
