/*
 * Checks on the UCT program: that App.xaml's StartupUri names a MainWindow page that exists in the
 * project folder, that clearing a node also clears its linked input and output and the link
 * between them, and that editing a mapped output's zero keeps its full scale.
 */
using System.Xml.Linq;
using DX80;
using UCT;
using Xunit;

namespace Tests
{
    public class ProgramTests
    {
        [Fact]
        public void StartupUriNamesTheMainWindowPageWhereItIsCompiled()
        {
            // The project folder is reached by going four levels up from the test binaries to the
            // 002_UCT folder, so the check depends on that build layout.
            var project = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "002_UCT"));
            var startup = (string)XElement.Load(Path.Combine(project, "src", "App.xaml")).Attribute("StartupUri");

            // A relative StartupUri resolves against the root of the program's pages, which is the project folder.
            Assert.True(File.Exists(Path.Combine(project, startup)), startup);
            Assert.EndsWith("MainWindow.xaml", startup);
        }

        [Fact]
        public void ClearingARadioClearsItsLinkedPointsAndTheirLink()
        {
            var node = new Node(5);
            var input = new LinkedInput(1, 5, null, null, null);
            var output = new LinkedOutput(9, 5, null, null);
            node.InputPoints[0] = input;
            node.OutputPoints[0] = output;
            input.Units = InputUnits.V10;
            input.LinkedTo.DestinationDevice = LinkedRadio.Gateway;
            input.LinkedTo.DestinationIOPoint = 9;
            output.LinkedTo = input;
            output.MappedOutput = true;
            output.FullScale = 10;

            // Clear reaches the node's linked points: the input loses its destination and is
            // switched off, and the output drops its link and mapped analog.
            node.Clear();

            Assert.Equal(LinkedRadio.None, input.LinkedTo.DestinationDevice);
            Assert.Equal(InputUnits.Off, input.Units);
            Assert.Null(output.LinkedTo);
            Assert.False(output.MappedAnalogAvailable);

            // Linking again leaves MappedOutput false, which shows Clear reset it as well.
            output.LinkedTo = input;
            Assert.False(output.MappedOutput);
        }

        [Fact]
        public void MappedOutputZeroEditKeepsTheFullScale()
        {
            var input = new LinkedInput(1, 5, null, null, null) { Units = InputUnits.V10 };
            var output = new LinkedOutput(9, 5, null, null) { LinkedTo = input, MappedOutput = true };
            output.ZeroScale = 2;
            output.FullScale = 10;

            // Moving the zero from 2 to 3 must keep full scale at 10, and the span then equals the
            // input's EEPROM value for 10 − 3 = 7 in V10 units.
            output.ZeroScale = 3;

            Assert.Equal(3, output.ZeroScale);
            Assert.Equal(10, output.FullScale);
            Assert.Equal(Input.UnitsToEEPRPOM(7, InputUnits.V10, false), output.Span);
        }
    }
}
