/*
 * Tests how CommonUtil reads version strings into integers and checks the static unit version with
 * its predicates. They also test how it builds interface URLs for a host, port and version. The
 * Foundation collection keeps these tests from running in parallel with others in that collection
 * while the shared version is changed.
 */
using Lorvolin.FaceMatching.Utilitys;
using Xunit;

namespace FaceMatching.Tests
{
    /// <summary>
    /// The server's interface version (X-IFVersion), the version predicates, and the interface
    /// URL chosen by version from the shipped parameter table.
    /// </summary>
    [Collection("Foundation")]
    public class VersionAndUrlTests
    {
        /// <summary>
        /// "IF 6.1" is read despite its prefix, while the unknown "9.9" and null both fall back to
        /// 601.
        /// </summary>
        [Theory]
        [InlineData("6.2", 602)]
        [InlineData("IF 6.1", 601)]
        [InlineData("6.0", 600)]
        [InlineData("5.0", 500)]
        [InlineData("4.0", 400)]
        [InlineData("3.0", 300)]
        [InlineData("2.2", 202)]
        [InlineData("9.9", 601)]
        [InlineData(null, 601)]
        public void VersionStringGivesInterfaceVersion(string text, int version)
        {
            Assert.Equal(version, CommonUtil.GetFMVerFromVerString(text));
        }

        /// <summary>The server's version text (2.0 and later use SHA-256 keys and the newer logo).</summary>
        [Theory]
        [InlineData("V2.10", 210)]
        [InlineData("5", 500)]
        [InlineData(null, 0)]
        public void ServerVersionTextGivesMajorTimesHundredPlusMinor(string text, int version)
        {
            // Major times 100 plus minor: "V2.10" gives 2*100+10=210, "5" gives 500, and null
            // gives 0.
            Assert.Equal(version, CommonUtil._versionStringToInt(text));
        }

        [Fact]
        public void PredicatesFollowTheCurrentUnitVersion()
        {
            // FMUnitVersion is static, shared state, so it is saved here and put back in finally
            // for the other tests.
            int saved = CommonUtil.SettingNotifyItem.FMUnitVersion;
            try
            {
                // 601 is at least 600, equal to 601 and below 602, and it counts as supported.
                CommonUtil.SettingNotifyItem.FMUnitVersion = 601;
                Assert.True(CommonUtil.IsOverFMVer6_00());
                Assert.True(CommonUtil.IsFMVer6_01());
                Assert.False(CommonUtil.IsOverFMVer6_02());
                Assert.True(CommonUtil.IsFMVerSupported());

                // 500 passes the 4.00 check but fails the 6.00 one and is not supported.
                CommonUtil.SettingNotifyItem.FMUnitVersion = 500;
                Assert.True(CommonUtil.IsOverFMVer4_00());
                Assert.False(CommonUtil.IsOverFMVer6_00());
                Assert.False(CommonUtil.IsFMVerSupported());
            }
            finally
            {
                CommonUtil.SettingNotifyItem.FMUnitVersion = saved;
            }
        }

        [Theory]
        [InlineData(601, ParameterInfo.KEY2_GET_HISTORY_CROSS_SEARCH, "http://127.0.0.1:8080/ffss/api/get_history_cross_search")]
        [InlineData(202, ParameterInfo.KEY2_GET_HISTORY_CROSS_SEARCH, "http://127.0.0.1:8080/ffss/api/get_history_cross_search_2_2")]
        [InlineData(300, ParameterInfo.KEY2_GET_ALARM_CROSS_SEARCH, "http://127.0.0.1:8080/ffss/api/get_alarm_cross_search_3_0")]
        [InlineData(400, ParameterInfo.KEY2_GET_FACIAL_CROSS_SEARCH, "http://127.0.0.1:8080/ffss/api/get_facial_cross_search_4_0")]
        [InlineData(400, ParameterInfo.KEY2_GET_REGISTERED_IMG2, "http://127.0.0.1:8080/ffss/api/get_registered_img4")]
        public void InterfaceUrlFollowsTheServerVersion(int version, string key, string url)
        {
            // The same key gives a different URL by version: 601 gets the plain name, while older
            // versions get a suffixed one.
            Assert.Equal(url, CommonUtil.GetInterfaceUrl(key, "127.0.0.1", "8080", version));
        }
    }
}
