/*
 * Checks three small helpers: the object-of-interest mappings to display labels and Redis names,
 * where DetectionFrame draws a caption relative to its rectangle, and how ConfigurationFileReader
 * reports a bad name, a missing file or an unknown key.
 */
using System;
using System.Drawing;
using System.IO;
using Rallano.IDS.AlarmManagement;
using Rallano.IDS.Common;
using Rallano.IDS.SettingsManagement;
using Xunit;
using ObjectOfInterest = Rallano.IDS.SettingsManagement.CameraSettingsBase.ObjectOfInterest;

namespace Rallano.IDS.Tests
{
    public class RuleTests
    {
        /// <summary>
        /// Each type must round-trip through its label, and its Redis name differs from the label.
        /// For example, PersonAndVehicle is "all".
        /// </summary>
        [Theory]
        [InlineData(ObjectOfInterest.Person, "Person", "person")]
        [InlineData(ObjectOfInterest.Vehicle, "Vehicle", "vehicle")]
        [InlineData(ObjectOfInterest.PersonAndVehicle, "Person and Vehicle", "all")]
        public void ObjectTypesMapToTheirLabelsAndRedisNames(ObjectOfInterest type, string label, string redisName)
        {
            Assert.Equal(label, CameraSettingsBase.ObjectTypeToString(type));
            Assert.Equal(type, CameraSettingsBase.StringToObjectType(label));
            Assert.Equal(redisName, CameraSettingsBase.ObjectTypeToStringForRedis(type));
        }

        [Fact]
        public void AnUnknownObjectTypeIsNotRecognized()
        {
            // StringToObjectType matches labels only, so the Redis name "person", in lower case,
            // is not recognized.
            Assert.Equal(ObjectOfInterest.NotRecognized, CameraSettingsBase.StringToObjectType("person"));
            Assert.Equal("Not Recognized", CameraSettingsBase.ObjectTypeToString(ObjectOfInterest.NotRecognized));
            // NotRecognized has no Redis name and maps to an empty string.
            Assert.Equal(string.Empty, CameraSettingsBase.ObjectTypeToStringForRedis(ObjectOfInterest.NotRecognized));
        }

        [Fact]
        public void ACaptionGoesAboveItsBoxWhenThereIsRoomElseOnIt()
        {
            using (var image = new Bitmap(400, 300))
            {
                using (var graphics = Graphics.FromImage(image)) graphics.Clear(Color.White);
                // Built with full alpha so it compares exactly against the ARGB values GetPixel
                // returns.
                var red = Color.FromArgb(255, Color.Red).ToArgb();

                // The box at y 150 has room above it, so its caption goes above. The 40 rows above
                // the second box are too few, so its caption goes on the box.
                new DetectionFrame(image).AddRectangle(new Rectangle(200, 150, 100, 100)).AddCaption("Person 87%");
                new DetectionFrame(image).AddRectangle(new Rectangle(20, 40, 100, 100)).AddCaption("Car");

                // The point (250,150) lies on the first box's top edge.
                Assert.Equal(red, image.GetPixel(250, 150).ToArgb());
                // The caption background is red at y 82 and white at y 79, so the caption starts
                // between those rows, above the box top at 150.
                Assert.Equal(red, image.GetPixel(201, 82).ToArgb());
                Assert.Equal(Color.White.ToArgb(), image.GetPixel(201, 79).ToArgb());
                // Red at y 100 inside the second box and white at y 38 just above it shows its
                // caption was drawn on the box.
                Assert.Equal(red, image.GetPixel(21, 100).ToArgb());
                Assert.Equal(Color.White.ToArgb(), image.GetPixel(21, 38).ToArgb());
            }
        }

        [Fact]
        public void ConfigurationFileReaderReportsMissingNamesFilesAndKeys()
        {
            var reader = new ConfigurationFileReader();

            // An empty name throws ArgumentNullException, and a name with no file throws
            // FileNotFoundException.
            Assert.Throws<ArgumentNullException>(() => reader.Load(""));
            Assert.Throws<FileNotFoundException>(() => reader.Load("Missing.dll.config"));
            // Load returns the reader itself; an absent key gives null.
            Assert.Null(reader.Load("Rallano.IDS.dll.config").GetValueByKey("NoSuchKey"));
            // After Load, the reader keeps the loaded file, so a later lookup on it reads the same
            // config.
            Assert.NotEmpty(reader.GetValueByKey("BackendAdminUser"));
        }
    }
}
