using System.IO;
using Castlevania_OoS;
using Xunit;

namespace Castlevania_OoS.Tests
{
    public class LogTests
    {
        // a message logged to a file is in the file, however short the session
        [Fact]
        public void ALoggedMessageIsInTheFile()
        {
            string path = GraphicsEngine.APP_PATH + "/test.log";
            // The file is deleted first so one left by an earlier run cannot pass the check.
            File.Delete(path);
            new Logger().WriteToFile("level 1 entered", path);
            Assert.Contains("level 1 entered", File.ReadAllText(path));
            File.Delete(path);
        }
    }
}
