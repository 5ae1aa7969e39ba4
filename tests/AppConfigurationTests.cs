/*
 * One xUnit test runs AppConfiguration against a throwaway file in the temp folder, covering a
 * missing file, adding, replacing, removing and unset keys.
 */
using System.IO;
using Xunit;

namespace RenreLia.Tests
{
    public class AppConfigurationTests
    {
        [Fact]
        public void SetGetReplaceAndRemoveInTheSettingsFile()
        {
            // The random name means no file exists yet, so the first read shows that a missing
            // file gives null.
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".config");
            try
            {
                Assert.Null(AppConfiguration.GetAppConfig("pos_sno", path));

                AppConfiguration.SetAppConfig("pos_sno", "1001", path);
                AppConfiguration.SetAppConfig("user_id", "01012345678", path);
                Assert.Equal("1001", AppConfiguration.GetAppConfig("pos_sno", path));

                AppConfiguration.SetAppConfig("pos_sno", "1002", path);
                Assert.Equal("1002", AppConfiguration.GetAppConfig("pos_sno", path));

                // Removing pos_sno must leave user_id untouched; token was never set and reads
                // null.
                AppConfiguration.RemoveAppConfig("pos_sno", path);
                Assert.Null(AppConfiguration.GetAppConfig("pos_sno", path));
                Assert.Equal("01012345678", AppConfiguration.GetAppConfig("user_id", path));
                Assert.Null(AppConfiguration.GetAppConfig("token", path));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
