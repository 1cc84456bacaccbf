using System.Xml.Linq;
using Xunit;

namespace Tests
{
    public class ProgramTests
    {
        [Fact]
        public void StartupUriNamesTheMainWindowPageWhereItIsCompiled()
        {
            var project = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "002_UCT"));
            var startup = (string)XElement.Load(Path.Combine(project, "src", "App.xaml")).Attribute("StartupUri");

            // A relative StartupUri resolves against the root of the program's pages, which is the project folder.
            Assert.True(File.Exists(Path.Combine(project, startup)), startup);
            Assert.EndsWith("MainWindow.xaml", startup);
        }
    }
}
