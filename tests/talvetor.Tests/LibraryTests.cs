/*
 * Tests the config reader and the string helpers directly, with no window or server.
 */
using System.IO;
using Xunit;

namespace talvetor.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void ConfigSkipsCommentsKeepsEqualsAndConvertsWords()
        {
            string sPath = Path.Combine(App.NewDir(), "config.ini");
            // The "#" line and the line without "=" are skipped. Values split at the first "=" and
            // are trimmed, and a later URL line replaces the earlier one, giving "d=e". "null"
            // becomes a null value whose key still exists. Lowercase "true" and "false" become
            // booleans, but "True" stays a string.
            File.WriteAllText(sPath, "# OBJECT_ID = 1\nno equals sign\n URL = a=b=c \nEMPTY = null\nON = true\nOFF = false\nUPPER = True\nURL = d=e\n");
            VLibConfig oConfig = new VLibConfig(sPath);

            Assert.False(oConfig.oError.hasData());
            Assert.False(oConfig.ContainsKey("# OBJECT_ID"));
            Assert.False(oConfig.ContainsKey("no equals sign"));
            Assert.Equal("d=e", oConfig.getValue("URL"));
            Assert.True(oConfig.ContainsKey("EMPTY"));
            Assert.Null(oConfig.getValue("EMPTY"));
            Assert.Equal(true, oConfig.getValue("ON"));
            Assert.Equal(false, oConfig.getValue("OFF"));
            Assert.Equal("True", oConfig.getValue("UPPER"));
            Assert.Null(oConfig.getValue("MISSING"));
        }

        [Fact]
        public void MissingConfigFileIsNotFound()
        {
            VLibConfig oConfig = new VLibConfig(Path.Combine(App.NewDir(), "config.ini"));
            Assert.Equal("not_found", oConfig.oError.sCode);
            Assert.False(oConfig.ContainsKey("OBJECT_ID"));
        }

        [Fact]
        public void Md5IsLowercasePaddedHexOfUtf8()
        {
            Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", VLib.getMD5(""));
            Assert.Equal("5f933566e6a228758725650790720349", VLib.getMD5("password"));
            // A Cyrillic input checks that the hash covers the UTF-8 bytes.
            Assert.Equal("e242f36f4f95f12966da8fa2efd59992", VLib.getMD5("пароль"));
        }

        [Fact]
        public void StudlyCaseJoinsWordsAndKeepsUppercase()
        {
            Assert.Equal("EquipmentServerConnect", VLib.getStudlyCase("equipment_server_connect"));
            // "ABC_def" gives "ABCDef": the first letter of each word is capitalised, and letters
            // already uppercase stay that way.
            Assert.Equal("ABCDef", VLib.getStudlyCase("ABC_def"));
        }
    }
}
