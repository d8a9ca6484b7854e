/*
 * Tests of AppParameterParser.Parse: a "launch:" argument splits at its first space into the
 * application name and its parameters, the prefix matches in any case, the last of several such
 * arguments wins, and an argument without the prefix throws "Invalid parameter.".
 */
using System;
using Alphard.Client;
using Xunit;

namespace AlphardClient.Tests
{
    public class AppParameterParserTests
    {
        [Fact]
        public void LaunchArgumentIsSplitIntoNameAndParameters()
        {
            AppParameter appParameter = AppParameterParser.Parse(new[] { "launch:AlphardBrowser a b" });

            Assert.Equal("AlphardBrowser", appParameter.appUrlToLaunch);
            Assert.Equal("a b", appParameter.appParameter);
        }

        [Fact]
        public void LastOfSeveralLaunchArgumentsWins()
        {
            AppParameter appParameter = AppParameterParser.Parse(new[] { "launch:DOM x", "LAUNCH:SyncAgent" });

            Assert.Equal("SyncAgent", appParameter.appUrlToLaunch);
            Assert.Equal(string.Empty, appParameter.appParameter);
        }

        [Fact]
        public void ArgumentWithoutPrefixIsRefused()
        {
            Exception ex = Assert.Throws<Exception>(() => AppParameterParser.Parse(new[] { "foo" }));
            Assert.Equal("Invalid parameter.", ex.Message);
        }
    }
}
