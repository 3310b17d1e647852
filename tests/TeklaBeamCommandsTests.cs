/*
 * Runs each Tekla export command against the sample drawing with scripted prompt answers, then
 * reads back the parts written to a temporary model file. The constructor gives each test a fresh
 * file path, points TEKLA_MODEL at it and opens the drawing. Run swaps the console so the command
 * reads the answers and its printed text is captured, and Parts reads one tab-separated part per
 * line. The expected lines fix the kind, profile, material and point order of each part.
 */
using System;
using System.IO;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace renrovia.Tests
{
    /// <summary>
    /// Runs each command as AutoCAD does, on example/sample.dxf as the active document, with the
    /// prompts answered on standard input and TEKLA_MODEL naming the model file that the parts reach.
    /// The tests share the console and the environment, so they stay in this one class, which xunit
    /// runs in sequence.
    /// </summary>
    public class TeklaBeamCommandsTests : IDisposable
    {
        // The commands that ask for a selection only when Tekla Structures is running.
        private static readonly Action[] PromptingCommands = { TeklaBeamCommands.tkl1, TeklaBeamCommands.tkl, TeklaBeamCommands.tklWCS, TeklaBeamCommands.tkl2, TeklaBeamCommands.tkl3, TeklaBeamCommands.tklarc };

        /// <summary>
        /// A new GUID for each test instance means each test starts with no model file, so parts
        /// left by another test cannot appear.
        /// </summary>
        private readonly string model = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");

        public TeklaBeamCommandsTests()
        {
            Environment.SetEnvironmentVariable("TEKLA_MODEL", model);
            Application.DocumentManager.Open("sample.dxf");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("TEKLA_MODEL", null);
            // File.Delete does not throw when the file was never created, which happens in the
            // tests that expect no parts.
            File.Delete(model);
        }

        // Runs the command with the answers on standard input, and returns what it printed.
        private static string Run(Action command, string answers)
        {
            StringWriter output = new StringWriter();
            // Console input and output stay redirected after the command returns; the next Run
            // replaces them.
            Console.SetIn(new StringReader(answers));
            Console.SetOut(output);
            command();
            return output.ToString();
        }

        private string[] Parts()
        {
            // A missing file means no part was written, so the tests that expect nothing compare
            // against an empty array.
            return File.Exists(model) ? File.ReadAllLines(model) : new string[0];
        }

        [Fact]
        public void AddLine_CommitsTheLineToModelSpace()
        {
            Run(TeklaBeamCommands.AddLine, "");
            // The part's endpoints come from the line AddLine just added, which the answer 6 picks
            // here, so this shows the line was committed and can be selected.
            Run(TeklaBeamCommands.tkl1, "6\nPL10\n");
            Assert.Equal(new[] { "Beam\tPL10\tQ345qD\t\t\t\t\t(5,5,0)\t(12,3,0)" }, Parts());
        }

        [Fact]
        public void Tkl1_MakesABeamOfEachSelectedLineWithTheTypedProfile()
        {
            Run(TeklaBeamCommands.tkl1, "all\nHN200*100\n");
            Assert.Equal(new[] { "Beam\tHN200*100\tQ345qD\t\t\t\t\t(1000,500,0)\t(1000,6500,0)" }, Parts());
        }

        [Fact]
        public void Tkl1_EnterGivesTheDefaultProfile()
        {
            Run(TeklaBeamCommands.tkl1, "1\n\n");
            Assert.Equal(new[] { "Beam\tPL20*250\tQ345qD\t\t\t\t\t(1000,500,0)\t(1000,6500,0)" }, Parts());
        }

        [Fact]
        public void Tkl_MapsLinePolylineAndArcIntoTheUcs()
        {
            // In the UCS the world line (1000,500,0)-(1000,6500,0) becomes (0,0,0)-(6000,0,0) and
            // keeps its 6000 length; TklWCS below writes the world points unchanged.
            Run(TeklaBeamCommands.tkl, "1 2 4\n");
            Assert.Equal(new[]
            {
                "Beam\tH400*200*8*13\tQ355B\t3\tB\tGL\t\t(0,0,0)\t(6000,0,0)",
                "ContourPlate\tPL20*300\tQ235B\t2\tP\tPLATE\t\t(0,0,100)\t(3000,0,100)\t(3000,1000,100)\t(0,1000,100)",
                "PolyBeam\tHW300*300\tQ355B\t5\t\t\t\t(0,-1000,0)\tarc(707.107,-707.107,0)\t(1000,0,0)"
            }, Parts());
        }

        [Fact]
        public void TklWCS_KeepsWorldCoordinates()
        {
            Run(TeklaBeamCommands.tklWCS, "1 2 4\n");
            Assert.Equal(new[]
            {
                "Beam\tH400*200*8*13\tQ355B\t3\tB\tGL\t\t(1000,500,0)\t(1000,6500,0)",
                "ContourPlate\tPL20*300\tQ235B\t2\tP\tPLATE\t\t(1000,500,100)\t(1000,3500,100)\t(0,3500,100)\t(0,500,100)",
                "PolyBeam\tHW300*300\tQ355B\t5\t\t\t\t(2000,500,0)\tarc(1707.107,1207.107,0)\t(1000,1500,0)"
            }, Parts());
        }

        [Fact]
        public void Tkl_LayerWithFewerFieldsTakesTheDefaults()
        {
            Run(TeklaBeamCommands.tkl, "5\n");
            // Only the start of the line is checked, so the remaining points are not pinned by
            // this test.
            Assert.StartsWith("ContourPlate\tHN300*150*6.5*9\tQ355B\t999\tA\t未命名\t\t(-500,1000,200)\t", Assert.Single(Parts()));
        }

        [Fact]
        public void Tkl2_HangsAPlateOfTheGivenHeightUnderEachLine()
        {
            // The answers are the selection, a height of 500 and a thickness of 12: the lower edge
            // repeats the line's ends with z lowered from 0 to -500, and the thickness becomes the
            // PL12 profile.
            Run(TeklaBeamCommands.tkl2, "1\n500\n12\n");
            Assert.Equal(new[] { "ContourPlate\tPL12\tQ345qD\t\t\t\t\t(1000,500,0)\t(1000,6500,0)\t(1000,6500,-500)\t(1000,500,-500)" }, Parts());
        }

        [Fact]
        public void Tkl3_MakesAPlateOfEachPolyline()
        {
            Run(TeklaBeamCommands.tkl3, "1 2\n16\n");
            Assert.Equal(new[] { "ContourPlate\tPL16\tQ345qD\t\t\t\t\t(1000,500,100)\t(1000,3500,100)\t(0,3500,100)\t(0,500,100)" }, Parts());
        }

        [Fact]
        public void Tklarc_CurvesThroughTheOddVertices()
        {
            // The points alternate: the second and fourth are written as arc points between plain
            // ones.
            Run(TeklaBeamCommands.tklarc, "5\n");
            Assert.Equal(new[] { "PolyBeam\tHN300*150*6.5*9\tQ345B\t999\t\t\t\t(0,0,200)\tarc(1000,1000,200)\t(2000,0,200)\tarc(3000,-1000,200)\t(4000,0,200)" }, Parts());
        }

        [Fact]
        public void TwoVertexPolylineIsSkipped()
        {
            // Answer 3 selects a polyline with two vertices, and none of the four polyline
            // commands writes a part for it.
            Run(TeklaBeamCommands.tkl, "3\n");
            Run(TeklaBeamCommands.tklWCS, "3\n");
            Run(TeklaBeamCommands.tkl3, "3\n16\n");
            Run(TeklaBeamCommands.tklarc, "3\n");
            Assert.Empty(Parts());
        }

        [Fact]
        public void EmptySelectionInsertsNothing()
        {
            foreach (Action command in PromptingCommands)
            {
                // A blank line answers the selection prompt with nothing selected.
                Run(command, "\n");
            }
            Assert.Empty(Parts());
        }

        [Fact]
        public void CancelledPromptInsertsNothing()
        {
            // The end of input cancels a prompt, as Escape does.
            Run(TeklaBeamCommands.tkl1, "1\n");
            // Each run stops one answer short, so its last prompt meets the end of input.
            Run(TeklaBeamCommands.tkl2, "1\n500\n");
            Run(TeklaBeamCommands.tkl3, "2\n");
            Assert.Empty(Parts());
        }

        [Fact]
        public void WithoutTeklaNothingIsAskedOrWritten()
        {
            // With TEKLA_MODEL cleared, the commands behave as if Tekla Structures is not running.
            Environment.SetEnvironmentVariable("TEKLA_MODEL", null);
            foreach (Action command in PromptingCommands)
            {
                // These answers would satisfy every prompt, so empty output shows that no prompt
                // was printed at all.
                Assert.Equal("", Run(command, "all\n1\n1\n"));
            }
            Assert.Empty(Parts());
        }
    }
}
