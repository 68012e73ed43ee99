/*
 * Checks that the window named by the string table is compiled as a BAML entry in the program's
 * App.g.resources.
 */
using System.Collections;
using System.Linq;
using System.Resources;
using Xunit;

namespace App.Interop.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartupUriNamesTheWindowCompiledIntoTheProgram()
        {
            var program = typeof(global::Strings.StringTable).Assembly;
            using (var reader = new ResourceReader(program.GetManifestResourceStream("App.g.resources")))
            {
                // Resource keys are lower-case with a .baml extension, so the name is converted to
                // match them.
                var baml = global::Strings.StringTable.GetString1().ToLowerInvariant().Replace(".xaml", ".baml");
                Assert.Contains(baml, reader.Cast<DictionaryEntry>().Select(entry => (string)entry.Key));
            }
        }
    }
}
