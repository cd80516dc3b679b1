/*
 * Turns a camera's motion-detection grid into a black-and-white PNG mask. Mask reads the grid
 * through ExcludedRegion, has GenerateImageMask draw it onto a 1280x720 bitmap, and encodes that
 * bitmap as PNG bytes. ExtractGridMask_v1 reads the same grid on its own by walking the
 * configuration tree from the camera group folders down, showing message boxes along the way. Each
 * lookup opens its own configuration client and shares no state.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows;
using VideoOS.ConfigurationAPI;

namespace AlarmPreview.AlarmManagement
{
    public class MotionDetectionConfigs
    {
        public MotionDetectionConfigs()
        {
        }

        /// <summary>
        /// Returns PNG bytes. The bitmap is disposed once the stream is copied out, so the returned
        /// array is the only thing the caller owns.
        /// </summary>
        public byte[] Mask(string cameraObjectId, string imgePath)
        {
            byte[] mask;

            int[] excludedRegionGrid = ExcludedRegion(cameraObjectId);

            using (Bitmap maskImage = GenerateImageMask(excludedRegionGrid, imgePath))
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    maskImage.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
                    mask = memoryStream.ToArray();
                }
            }

            return mask;
        }

        /// <summary>
        /// Reads the camera's motion-detection folder and returns one int per character of the grid
        /// string. If the flag is not "True", it returns a single 0, which later draws as an
        /// all-white image.
        /// </summary>
        private int[] ExcludedRegion(string cameraObjectId)
        {
            try
            {
                int[] motionMask = new int[1];

                IConfigurationService configurationService = ConfigurationApiClient.CreateClient();

                string path = $"Camera[{cameraObjectId}]/MotionDetectionFolder";
                ConfigurationItem[] cameraConfigurationsResults = configurationService.GetChildItems(path);

                var motionDetection = cameraConfigurationsResults[0].Properties[8];

                // This is an exact, case-sensitive string match, so values such as "true" count as
                // off.
                if (motionDetection.Value == "True")
                {
                    string item = cameraConfigurationsResults[0].Properties[10].Value;
                    motionMask = new int[item.Length];

                    for (int i = 0; i < item.Length; i++)
                    {
                        // Only '1' becomes 1. Any other character, including '0', becomes 0.
                        motionMask[i] = (item[i] == '1') ? 1 : 0;
                    }
                }

                return motionMask;
            }
            catch (Exception e)
            {
                // Any failure, including an empty result or a missing property index, is rethrown
                // with only the original message kept.
                throw new Exception("Configuration service error: " + e.Message);
            }
        }

        /// <summary>
        /// The grid is treated as square, so its side is the truncated square root of its length.
        /// Characters beyond the largest square are ignored.
        /// </summary>
        private Bitmap GenerateImageMask(int[] gridMask, string imgePath)
        {
            int gridSize = (int)Math.Sqrt(gridMask.Length);

            int imageWidth = 1280;
            int imageHeight = 720;

            // For a 64-character grid, gridSize is 8, so each cell is 160 wide and 90 high.
            // Integer division can leave a few unpainted pixels at the right or bottom edge.
            int cellHeight = imageHeight / gridSize;
            int cellWidth = imageWidth / gridSize;

            Bitmap maskImage = new Bitmap(imageWidth, imageHeight);

            using (Graphics g = Graphics.FromImage(maskImage))
            {
                for (int row = 0; row < gridSize; row++)
                {
                    for (int col = 0; col < gridSize; col++)
                    {
                        // The string is read row by row across the image. The loop variable row is
                        // the x cell and col is the y cell. With size 8, character 10 fills the
                        // cell at (320, 90).
                        if (gridMask[col * gridSize + row] == 1)
                        {
                            g.FillRectangle(Brushes.Black, row * cellWidth, col * cellHeight, cellWidth, cellHeight);
                        }
                        else
                        {
                            g.FillRectangle(Brushes.White, row * cellWidth, col * cellHeight, cellWidth, cellHeight);
                        }
                    }
                }
            }

            using (Bitmap resized = new Bitmap(maskImage))
            {
            }
            return maskImage;
        }

        /// <summary>
        /// Walks camera groups, then camera folders, then cameras, and uses the first
        /// motion-detection folder it finds. It returns an empty array if no camera matches or if
        /// any call throws.
        /// </summary>
        public int[] ExtractGridMask_v1(string cameraObjectId)
        {
            int[] grid = new int[0];
            try
            {
                IConfigurationService configurationService = ConfigurationApiClient.CreateClient();

                string path = $"/CameraGroupFolder";
                ConfigurationItem[] cameraGroupsConfigurationsResults = configurationService.GetChildItems(path);

                foreach (var cameraGroup in cameraGroupsConfigurationsResults)
                {
                    ConfigurationItem[] cameraGroupItemsResults = configurationService.GetChildItems(cameraGroup.Path);
                    foreach (var cameraItem in cameraGroupItemsResults)
                    {
                        if (cameraItem.ItemType == "CameraFolder")
                        {

                            ConfigurationItem[] camerasConfigurationsResults = configurationService.GetChildItems(cameraItem.Path);
                             
                            foreach (var camera in camerasConfigurationsResults)
                            {
                                if (camera.ItemType == "Camera")
                                {   
                                    // This is a substring test on the path, so the first camera
                                    // whose path contains the id wins.
                                    if (camera.Path.Contains(cameraObjectId))
                                    {
                                        MessageBox.Show("camera: " + camera.DisplayName + " \n path: " + camera.Path + " \ncontained object id: "+cameraObjectId);
                                        ConfigurationItem[] motionDetectionGetChildItemsResults = configurationService.GetChildItems(camera.Path);
                                        foreach (var motionDetectionGetChildItems in motionDetectionGetChildItemsResults)
                                        {
                                            if (motionDetectionGetChildItems.ItemType == "MotionDetectionFolder")
                                            {
                                                ConfigurationItem[] motionDetectionConfigResults = configurationService.GetChildItems(motionDetectionGetChildItems.Path);
                                                MessageBox.Show(motionDetectionConfigResults[0].Properties[9].DisplayName + " \n" + motionDetectionConfigResults[0].Properties[9].Value + " \n" + motionDetectionConfigResults[0].Properties[10].DisplayName + "\n" + motionDetectionConfigResults[0].Properties[10].Value);
                                                string item = motionDetectionConfigResults[0].Properties[10].Value;
                                                grid = new int[item.Length];

                                                for (int i = 0; i < item.Length; i++)
                                                {
                                                    grid[i] = (item[i] == '1') ? 1 : 0;
                                                }

                                                // Returning here skips the "end of configs" message,
                                                // which appears only when the whole tree is walked
                                                // without a match.
                                                return grid;

                                            }


                                        }
                                    }

                                }

                            }

                        }
                    }
                }

                MessageBox.Show("end of configs");
            }
            catch (Exception ex)
            {
                // The error is shown rather than rethrown, so the caller gets the empty grid.
                MessageBox.Show(ex.Message);
            }
           
            return grid;
        }

    }
}
