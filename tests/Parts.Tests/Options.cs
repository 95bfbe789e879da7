using System.IO;
using System.Linq;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class OptionsTests
    {
        /// <summary>
        /// Every built part's effects describe themselves as --options prints them: each plug-in
        /// info answers (the assembly attributes it reads are there) and each config UI builds.
        /// </summary>
        [Fact]
        public void EveryPartPrintsItsPluginInfoAndProperties()
        {
            string root = Start.ProjectRoot();
            string[] parts = Directory.GetDirectories(root, "???_*")
                .Where(d => File.Exists(Path.Combine(d, Path.GetFileName(d) + ".csproj")))
                .Select(Path.GetFileName).OrderBy(n => n).ToArray();
            Assert.NotEmpty(parts);
            foreach (string part in parts)
            {
                StringWriter output = new StringWriter();
                Start.RunOnStaThread(() => Start.Run(new[] { part, "--options" }, output));
            }
        }
    }
}
