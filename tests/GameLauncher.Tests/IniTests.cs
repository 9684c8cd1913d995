/*
 * Round-trips INI files through Ini using temporary files. The first test checks that a comment
 * line survives a save, that section and key lookups ignore case, that a value may itself hold
 * '=', and that a missing key returns the given default. The second test checks that, on a file
 * that did not yet exist, a key written without a section is not read back as part of the section
 * written before it.
 */
using System.IO;
using GameLauncher.Common;
using Xunit;

namespace GameLauncher.Tests
{
    public class IniTests
    {
        [Fact]
        public void LoadAndSave_KeepsCommentsAndReadsKeysInAnyCase()
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "; settings\n[Launcher]\nbaseUrl=http://a=b\n");
                var ini = new Ini(file);
                // The expected value keeps its second '=', so only the first '=' on the line may
                // separate key from value.
                Assert.Equal("http://a=b", ini.GetValue("BASEURL", "launcher"));
                Assert.Equal("none", ini.GetValue("missing", "launcher", "none"));

                ini.WriteValue("package", "launcher", "Other");
                ini.Save();

                var reloaded = new Ini(file);
                Assert.Contains("; settings", File.ReadAllText(file));
                Assert.Equal("Other", reloaded.GetValue("Package", "LAUNCHER"));
                Assert.Equal("http://a=b", reloaded.GetValue("baseurl", "launcher"));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void Save_OnANewFileKeepsKeysOutsideSectionsOutOfThem()
        {
            // GetRandomFileName only makes up a name and creates no file, unlike GetTempFileName
            // above, so Ini starts without any file on disk.
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                var ini = new Ini(file);
                ini.WriteValue("package", "launcher", "Other");
                ini.WriteValue("top", "1");
                ini.Save();

                var reloaded = new Ini(file);
                Assert.Equal("1", reloaded.GetValue("top"));
                // Without a default, a key that is missing from the section is expected to read
                // back as an empty string, not null.
                Assert.Equal("", reloaded.GetValue("top", "launcher"));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
