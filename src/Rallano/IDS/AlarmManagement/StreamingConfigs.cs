/*
 * Gathers camera configuration items through the Configuration API client by walking the camera
 * group folders. It also holds a pair of ONVIF credentials supplied at construction.
 */
using System.Collections.Generic;
using AlarmPreview.AlarmManagement;
using VideoOS.ConfigurationAPI;

namespace Rallano.IDS.AlarmManagement
{
    class StreamingConfigs
    {
        /// <summary>
        /// Public fields holding the credentials exactly as passed in.
        /// </summary>
        public string _onvifUser;
        public string _onvifUserPass;

        public StreamingConfigs(string onvifUser, string onvifUserPass)
		{
            _onvifUser = onvifUser;
            _onvifUserPass = onvifUserPass;
		}

        public List<ConfigurationItem> CollectCameras()
        {
            var list = new List<ConfigurationItem>();
            var config = AlarmPreview.AlarmManagement.ConfigurationApiClient.CreateClient();

            var folderType1 = "/CameraGroupFolder";
            var folders = config.GetChildItems(folderType1);
            // The depth is fixed: top group, then a child whose ItemType is "CameraFolder", then
            // its children whose ItemType is "Camera". The string checks are exact and
            // case-sensitive. Cameras at any other depth are not collected.
            foreach (var folder in folders)
            {
                var subFolders = config.GetChildItems(folder.Path);
                foreach (var subFolder in subFolders)
                {
                    if (subFolder.ItemType == "CameraFolder")
                    {
                        var cameras = config.GetChildItems(subFolder.Path);
                       
                        foreach (var camera in cameras)
                        {
                            if (camera.ItemType == "Camera")
                            {
                                list.Add(camera);
                            }
                            
                        }
                    }
                    

                }
            }

            return list;
        }
    }
}
