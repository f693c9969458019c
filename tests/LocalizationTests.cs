/*
 * Checks that LocalizationText.GetText reads the LANG environment variable on each call and
 * returns an unknown key unchanged. xUnit makes a new instance per test, so the field initializer
 * saves LANG before each test and Dispose puts it back.
 */
using System;
using Xunit;

namespace Tests
{
    public class LocalizationTests : IDisposable
    {
        readonly string m_lang = Environment.GetEnvironmentVariable("LANG");

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("LANG", m_lang);
        }

        [Fact]
        public void TextsFollowTheDevicesLanguage()
        {
            Environment.SetEnvironmentVariable("LANG", "es_MX.UTF-8");
            Assert.Equal("JUGAR", LocalizationText.GetText("BTN_PLAY"));

            Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
            Assert.Equal("PLAY", LocalizationText.GetText("BTN_PLAY"));
        }

        [Fact]
        public void AnUnknownKeyIsShownAsItIs()
        {
            Environment.SetEnvironmentVariable("LANG", "es_MX.UTF-8");
            Assert.Equal("NO_SUCH_KEY", LocalizationText.GetText("NO_SUCH_KEY"));
        }
    }
}
