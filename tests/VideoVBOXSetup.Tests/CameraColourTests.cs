/*
 * Checks the camera test colour's settings-file round trip and that a range-limited value raises
 * PropertyChanged exactly once when set to NaN.
 */
using Xunit;

namespace VideoVBOXSetup.Tests
{
    public class CameraColourTests
    {
        [Fact]
        public void TestColourReadsBackFromTheTextCameraCfgHolds()
        {
            // As VBoxHDCameraSettings writes and reads the test colour's rgb attribute.
            RedGreenBlue saved = new RedGreenBlue(0.3f, 0.5f, 1f);

            RedGreenBlue read;
            // FromSettingsFileString reports success through its return value and gives the colour
            // through the out parameter, so the parse is asserted before any component is read.
            Assert.True(RedGreenBlue.FromSettingsFileString(saved.ToSettingsFileString(), out read));
            // Red is compared to two decimal places because 0.3f may not come back bit for bit
            // from the text, while 0.5f and 1f are expected exactly.
            Assert.Equal(0.3f, read.Red.Value, 2);
            Assert.Equal(0.5f, read.Green.Value);
            Assert.Equal(1f, read.Blue.Value);
        }

        [Fact]
        public void AComponentSetToNaNIsAnnouncedOnce()
        {
            SingleWithRange component = new SingleWithRange(1, 0, 3, 1);
            int notifications = 0;
            component.PropertyChanged += (sender, e) => notifications++;

            // A NaN never equals itself, so a plain equality check could not tell a change from no
            // change; the single notification shows the setter announces it once.
            component.Value = float.NaN;

            Assert.Equal(1, notifications);
        }
    }
}
