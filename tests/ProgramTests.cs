namespace Forum.Data.Tests
{
    using System.Diagnostics;
    using Xunit;

    public class ProgramTests
    {
        [Fact]
        public void FirstRunPrintsTwelveSpyderRecordsAndASecondRunTwentyFour()
        {
            // Both runs share this folder, so the second run sees the first run's records and the
            // count doubles.
            string folder = Directory.CreateTempSubdirectory().FullName;

            string[] lines = Run(folder);

            Assert.Equal(12, lines.Length);
            Assert.All(lines, line => Assert.EndsWith(" created by Admin, modified by Admin", line));
            for (int i = 0; i < 10; i++)
            {
                Assert.Contains("Title" + i + " created by Admin, modified by Admin", lines);
            }

            Assert.Equal(24, Run(folder).Length);
        }

        private static string[] Run(string folder)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "ConsoleApplication1.dll"));
            start.WorkingDirectory = folder;
            start.RedirectStandardOutput = true;
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                // Empty entries are dropped so that a trailing newline is not counted as a line.
                return output.Split('\n', StringSplitOptions.RemoveEmptyEntries);
            }
        }
    }
}
