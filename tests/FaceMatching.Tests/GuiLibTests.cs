/*
 * Tests the GuiLib input checks and IconManager's static icon-index helpers. The checks are built
 * as text, minimum length, maximum length, and CheckInputData answers true or false.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Lorvolin.Bus.Asx.Gui.GuiLib;
using Xunit;

namespace FaceMatching.Tests
{
    public class GuiLibTests
    {
        [Fact]
        public void CheckInputString_ChecksBlankThenLengthThenCharacters()
        {
            // "Camera 1#" has 9 characters: it fits a maximum of 10 and fails a maximum of 8.
            Assert.True(new CheckStringName("Camera 1#", 1, 10).CheckInputData());
            // Empty text fails even with a minimum of 0, because blankness is checked before
            // length.
            Assert.False(new CheckStringName("", 0, 10).CheckInputData());
            Assert.False(new CheckStringName("Camera 1#", 1, 8).CheckInputData());
            Assert.False(new CheckStringName("a_b", 1, 10).CheckInputData());

            Assert.True(new CheckUserId("Admin01", 1, 16).CheckInputData());
            Assert.False(new CheckUserId("admin-01", 1, 16).CheckInputData());
            // The common-user check is case-sensitive: "guest" is refused and "Guest" accepted.
            Assert.False(new CheckCommonUserId("guest", 1, 16).CheckInputData());
            Assert.True(new CheckCommonUserId("Guest", 1, 16).CheckInputData());
            Assert.False(new CheckAddress("host_1.local", 1, 64).CheckInputData());
        }

        [Fact]
        public void CheckInputString_PortNumbersAreOneTo65535AndOnlySomeMayBeBlank()
        {
            // Leading zeros are accepted; the value must lie in 1 to 65535.
            Assert.True(new CheckEquipmentHttpPortNo("080", 1, 5).CheckInputData());
            Assert.False(new CheckEquipmentHttpPortNo("0", 1, 5).CheckInputData());
            Assert.False(new CheckEquipmentHttpPortNo("65536", 1, 5).CheckInputData());
            // Blank is refused for the equipment port but accepted for the HTTP port and the proxy
            // address.
            Assert.False(new CheckEquipmentHttpPortNo("", 0, 5).CheckInputData());
            Assert.True(new CheckHttpPortNo("", 0, 5).CheckInputData());
            Assert.True(new CheckProxyAddress("", 0, 64).CheckInputData());
        }

        /// <summary>
        /// IconManager.Instance is a UserControl, which Mono builds only with an X display, so the image
        /// lists are read from the same resources its InitializeComponent reads.
        /// </summary>
        [Fact]
        public void IconManager_GivesEachDeviceAnIconInItsImageListWithAnOkAndNgState()
        {
            int ok = IconManager.SerchEquipmentIconType("ASR500");
            // Each device has an OK index and an NG index that convert both ways and map back to
            // the same device name.
            int ng = IconManager.ChangeIconNG(ok);
            Assert.True(IconManager.CheckIconStatus(ok));
            Assert.False(IconManager.CheckIconStatus(ng));
            Assert.Equal(ok, IconManager.ChangeIconOK(ng));
            Assert.Equal("ASR500", IconManager.SearchEquipmentImageIndex(ng));
            Assert.Equal(-1, IconManager.SerchEquipmentIconType("NoSuchDevice"));
            // Assert.Throws needs the exact type, so a negative index raises plain Exception.
            Assert.Throws<Exception>(() => IconManager.CheckIconStatus(-1));

            // The equipment image list is loaded from the resource to show that the NG index
            // points at a real image.
            ImageList equipmentImages = new ImageList();
            equipmentImages.ImageStream = (ImageListStreamer)new ComponentResourceManager(typeof(IconManager)).GetObject("imageListEquipmentTree.ImageStream");
            Assert.InRange(ng, 0, equipmentImages.Images.Count - 1);
        }
    }
}
