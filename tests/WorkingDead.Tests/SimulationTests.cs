/*
 * Runs the built WorkingDead program as a dotnet process in a temporary folder, then checks the
 * size and ranges of the CSV and text files it leaves there. Each run gets five arguments and a
 * folder holding map.csv and a one-line lightingRate_Sum.txt.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace WorkingDead.Tests
{
    public class SimulationTests
    {
        static string[][] readCsv(string path)
        {
            // Splits on every comma with no quoting, which suits the plain numeric files checked
            // here.
            return File.ReadLines(path).Select(l => l.Split(',')).ToArray();
        }

        /// <summary>
        /// Runs the simulation with these arguments in a new folder that holds map.csv, and
        /// returns the folder.
        /// </summary>
        static string run(params string[] args)
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            File.Copy(Path.Combine(AppContext.BaseDirectory, "map.csv"), Path.Combine(dir, "map.csv"));
            // One line to start with, so the test can see the run add a second.
            File.WriteAllText(Path.Combine(dir, "lightingRate_Sum.txt"), "0.5" + Environment.NewLine);

            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = dir, RedirectStandardOutput = true };
            start.ArgumentList.Add(typeof(AStarMap).Assembly.Location);
            foreach (var arg in args)
                start.ArgumentList.Add(arg);
            using (var p = Process.Start(start))
            {
                // Output is read to its end before WaitForExit, since a full pipe would stall the
                // child and the wait would never return.
                var output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
                Assert.Contains("Thread 9: ", output);
            }
            return dir;
        }

        [Fact]
        public void FullRunWritesRouteLightingAndRates()
        {
            var dir = run("0.3", "2", "1", "4", "0.9");

            // 600 minutes in steps of 0.4 s, after one header row.
            // 100 occupants are left at an occupancy rate of 0.9, three columns each.
            var routeWidths = File.ReadLines(Path.Combine(dir, "route.csv")).Select(l => l.Split(',').Length).ToList();
            Assert.Equal(90001, routeWidths.Count);
            Assert.All(routeWidths, w => Assert.Equal(301, w));
            Assert.Equal(90001, File.ReadLines(Path.Combine(dir, "lighting.csv")).Count());

            var map = readCsv(Path.Combine(dir, "map.csv"));
            var occupied = readCsv(Path.Combine(dir, "occupiedRate.csv"));
            // The map is 105 by 36: 37 rows with the header, 106 columns with the row label; wall
            // tiles, "0" in map.csv, must have a rate of 0.
            Assert.Equal(37, occupied.Length);
            var floorSum = 0.0;
            for (int y = 1; y <= 36; y++)
            {
                Assert.Equal(106, occupied[y].Length);
                for (int x = 1; x <= 105; x++)
                {
                    var rate = double.Parse(occupied[y][x], CultureInfo.CurrentCulture);
                    if (map[y][x] == "0")
                        Assert.Equal(0, rate);
                    else
                        floorSum += rate;
                }
            }
            Assert.True(floorSum > 0);

            var lighting = readCsv(Path.Combine(dir, "lightingRate.csv"));
            // Every lighting rate must lie between 0.3, the first argument, and 1.
            Assert.Equal(2, lighting.Length);
            Assert.All(lighting.SelectMany(r => r).Select(v => double.Parse(v, CultureInfo.CurrentCulture)),
                v => Assert.InRange(v, 0.3, 1.0));
            Assert.Equal(5, lighting[0].Length);

            Assert.Equal(2, File.ReadAllLines(Path.Combine(dir, "lightingRate_Sum.txt")).Length);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void RunWithFewerThanFiftyOccupants()
        {
            // int(111 × 0.7) = 77 are removed at an occupancy rate of 0.3, which leaves 34.
            var dir = run("0.05", "3", "2", "5", "0.3");
            // 1 date column + 3 × 34 occupants = 103 columns on every row.
            Assert.All(File.ReadLines(Path.Combine(dir, "route.csv")), l => Assert.Equal(103, l.Split(',').Length));
            Directory.Delete(dir, true);
        }
    }
}
