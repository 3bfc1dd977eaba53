/*
 * Runs ITER_NUM independent office simulations in parallel and sums their results into CSV files.
 * Each simulation moves occupants over a tile map and updates a zoned lighting controller. Main
 * takes its settings from the command line or from defaults, loads map.csv into a grid, and draws
 * one seed per run from a fixed-seed Random. runAStar builds the map, the lighting controller and
 * the occupants from makeOccupants, then steps them until MINUTES of simulated time pass. It
 * returns its per-tile occupancy counts and per-zone lighting power through out parameters, and
 * only run 0 writes the per-step route and lighting logs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace WorkingDead
{
    class Program
    {
        const int RND_SEED = 2;
        const int ITER_NUM = 10;
        const int MINUTES = 600;
        const double DELTA_T = 0.4;
        const int MILLSEC = 400;

        static void Main(string[] args)
        {
            int[,] mapData;
            double occRate;
            int meetNum;
            int waitTime;
            int fadeTime;
            double minLightingRate;

            // With exactly five arguments they set, in order, the minimum lighting rate, the fade
            // time and the wait time (given in minutes and multiplied by 60), the meeting number
            // and the occupancy rate. Any other argument count falls back to the defaults below.
            if(args.Length==5)
            {
                minLightingRate = double.Parse(args[0]);
                fadeTime = int.Parse(args[1]) * 60;
                waitTime = int.Parse(args[2]) * 60;
                meetNum = int.Parse(args[3]);
                occRate = double.Parse(args[4]);
            }
            else
            {
                minLightingRate = 0.05;

                // These defaults, 180 and 150, are in the same unit as the argument values after
                // they are multiplied by 60.
                fadeTime = 60 * 3;
                waitTime = 150;
                meetNum = 5;

                occRate = 1.0;
            }

            // The fixed seed makes the per-run seeds, and so every run, repeat identically between
            // program executions.
            var r = new Random(RND_SEED);

            using (var sr = new StreamReader("map.csv"))
            {
                // The first line of map.csv is a header and is discarded.
                sr.ReadLine();

                var lines = new List<string[]>();
                string text;

                while ((text = sr.ReadLine()) != null)
                {
                    lines.Add(text.Split(','));
                }

                // The first column of each row is skipped, so x runs over the remaining columns
                // and y over the data rows. For example, rows "0,1,4" and "1,0,0" give a 2×2 grid
                // with mapData[0,0]=1 and mapData[1,0]=4. The width comes from the first row only,
                // so a shorter later row makes the indexing throw.
                mapData = new int[lines[0].Length - 1, lines.Count];

                for (int i = 0; i < lines.Count; i++)
                {
                    for (int j = 0; j < lines[0].Length - 1; j++)
                        mapData[j, i] = int.Parse(lines[i][j + 1]);
                }
            }

            int[][,] ocNum = new int[ITER_NUM][,];
            double[][,] ltRate = new double[ITER_NUM][,];
            double[] ltRateSum = new double[ITER_NUM];
            var rndSeeds = new int[ITER_NUM];
            // Seeds are drawn one after another before the parallel loop, so each run's seed
            // depends only on RND_SEED and not on thread scheduling.
            for (var i = 0; i < ITER_NUM; i++) rndSeeds[i] = r.Next();
            // Each run writes only slot i of the result arrays, so runs share no output storage.
            // Only run 0 gets output=true, because the log file names are fixed and every run
            // would otherwise open the same files.
            Parallel.For(0, ITER_NUM, i =>
            {
                if (i == 0)
                    runAStar(i, rndSeeds[i], mapData, occRate, meetNum, waitTime, fadeTime, minLightingRate, true, out ocNum[i], out ltRate[i], out ltRateSum[i]);
                else
                    runAStar(i, rndSeeds[i], mapData, occRate, meetNum, waitTime, fadeTime, minLightingRate, false, out ocNum[i], out ltRate[i], out ltRateSum[i]);
            });

            //結果の集積
            for (var i = 0; i < ocNum[0].GetLength(0); i++)
            {
                // The totals of all runs are summed in place into run 0's arrays, which are the
                // ones written below.
                for (int j = 0; j < ocNum[0].GetLength(1); j++)
                    for (int iter = 1; iter < ocNum.Length; iter++)
                        ocNum[0][i, j] += ocNum[iter][i, j];
            }
            for (var i = 0; i < ltRate[0].GetLength(0); i++)
            {
                for (int j = 0; j < ltRate[0].GetLength(1); j++)
                    for (int iter = 1; iter < ltRate.Length; iter++)
                        ltRate[0][i, j] += ltRate[iter][i, j];
            }

            using (var sw = new StreamWriter("occupiedRate.csv"))
            {
                for (int i = 0; i < ocNum[0].GetLength(0); i++) sw.Write("," + (i + 1));
                sw.WriteLine();
                // The file has one row per y, labelled y+1, and one column per x, so it is laid
                // out transposed relative to ocNum's [x,y] indexing.
                for (int j = 0; j < ocNum[0].GetLength(1); j++)
                {
                    sw.Write(j + 1);
                    double rate = 1.0 / 900000;
                    for (int i = 0; i < ocNum[0].GetLength(0); i++) sw.Write("," + ocNum[0][i, j] * rate);
                    sw.WriteLine();
                }
            }
            using (var sw = new StreamWriter("lightingRate.csv"))
            {
                double rate = 1.0 / 900000;
                // Unlike occupiedRate.csv, this file has no header row or labels. Rows follow the
                // zone y index and columns the zone x index, at four decimals.
                for (int j = 0; j < ltRate[0].GetLength(1); j++)
                {
                    for (int i = 0; i < ltRate[0].GetLength(0); i++)
                    {
                        if (i == 0)
                            sw.Write((ltRate[0][i, j] * rate).ToString("F4"));
                        else
                            sw.Write("," + (ltRate[0][i, j] * rate).ToString("F4"));
                    }
                    sw.WriteLine();
                }
            }
            // The file is opened in append mode, so each program execution adds one line holding
            // the scaled sum of every run's total lighting power.
            using (var sw = new StreamWriter("lightingRate_Sum.txt", true))
            {
                double sum = 0;
                for (int i = 0; i < ltRateSum.Length; i++) sum += ltRateSum[i];
                sum *= 1.0 / 79200000;
                sw.WriteLine(sum);
            }
        }

        /// <summary>
        /// Simulates one run. ocNum returns, per tile, the number of steps an occupant stood there
        /// while off its seat and not Outgoing. ltRate returns each zone's power summed over all
        /// steps, and ltRateSum returns the summed total power.
        /// </summary>
        static void runAStar(int threadNumber, int rndSeed, int[,] mapData, double occupancyRate, int meetingNumber, int waitingTime,
            int fadeoutTime, double minLightingRate, bool output,
            out int[,] ocNum, out double[,] ltRate, out double ltRateSum)
        {
            var map = new AStarMap((uint)mapData.GetLength(0), (uint)mapData.GetLength(1));
            map.SetTileType(mapData);

            map.Now = new DateTime(1999, 1, 1, 0, 0, 0);

            var lighting = new LightingController(map, LightingController.Grid.grd64, 0);
            lighting.WaitingTime = waitingTime;
            lighting.FadeoutTime = fadeoutTime;
            lighting.MinimumLightingRate = minLightingRate;
            ltRate = new double[lighting.XNumber, lighting.YNumber];
            ltRateSum = 0;

            var occupants = makeOccupants(map, rndSeed, occupancyRate, meetingNumber);
            for (int i = 0; i < occupants.Length; i++)
            {
                // Every occupant is at its seat when MakeSchedule runs; the loops below then move
                // occupants to line-up positions on rows y=5 and y=7.
                occupants[i].SetPosition(occupants[i].SeatTile.X, occupants[i].SeatTile.Y);
                occupants[i].MakeSchedule();
            }
            // Overrides the starting positions of up to the first 50 occupants. Index 50 is
            // skipped and keeps its seat position.
            for (int i = 0; i < 50 && i < occupants.Length; i++) occupants[i].SetPosition(i + 20, 5);
            // Occupants from index 51 on are lined up from x=20 along y=7, so index 51 goes to
            // (20,7) and index 52 to (21,7).
            for (int i = 51; i < occupants.Length; i++) occupants[i].SetPosition(i - 51 + 20, 7);
            // Every tile of type 4 is added to the Doors list of every occupant, so all occupants
            // receive the same tiles in the same column-by-column order.
            for (var i = 0; i < mapData.GetLength(0); i++)
            {
                for (var j = 0; j < mapData.GetLength(1); j++)
                    if (mapData[i, j] == 4)
                        for (var agn = 0; agn < occupants.Length; agn++)
                            occupants[agn].Doors.Add(map.GetTile(i, j));
            }


            ocNum = new int[map.XTiles, map.YTiles];
            StreamWriter sw_rt = null;
            StreamWriter sw_li = null;
            // When output is false both writers stay null, and every later use of them is guarded
            // by the same flag.
            if (output) //結果出力
            {
                sw_rt = new StreamWriter("route.csv");
                sw_li = new StreamWriter("lighting.csv");
            }

            var endTime = map.Now.AddMinutes(MINUTES);
            if (output) //結果出力
            {
                sw_rt.Write("DateTime");
                for (int agn = 0; agn < occupants.Length; agn++) sw_rt.Write(", Occupant-" + (agn + 1) + " Status, Occupant-" + (agn + 1) + " X, Occupant-" + (agn + 1) + " Y");
                sw_rt.WriteLine();

                sw_li.Write("DateTime");
                for (var y = 0; y < lighting.YNumber; y++)
                {
                    for (var x = 0; x < lighting.XNumber; x++)
                        sw_li.Write(", LightingZone-" + (x + 1) + "-" + (y + 1));
                }
                sw_li.WriteLine();
            }

            // The loop ends only when map.Now reaches endTime, so it relies on the calls inside it
            // advancing map.Now.
            while (map.Now < endTime)
            {
                // Progress is printed every ten simulated minutes, with ITER_NUM reused as the
                // interval, and only when a step lands exactly on a whole minute with zero seconds
                // and milliseconds.
                if (map.Now.Minute % ITER_NUM == 0 && map.Now.Second == 0 && map.Now.Millisecond == 0)
                    Console.WriteLine("Thread " + threadNumber + ": " + map.Now.ToShortTimeString());

                if (output) //結果出力
                {
                    // The timestamp is written before the agents move and the lighting updates, so
                    // each log row pairs this time with the state this step produces.
                    sw_rt.Write(map.Now);
                    sw_li.Write(map.Now);
                }

                map.MoveAgents(DELTA_T);

                lighting.Update();

                for (int j = 0; j < lighting.XNumber; j++)
                {
                    for (int k = 0; k < lighting.YNumber; k++)
                        ltRate[j, k] += lighting.GetPower(j, k);
                }
                ltRateSum += lighting.GetPower();

                for (int j = 0; j < occupants.Length; j++)
                {
                    occupants[j].Update();

                    // Time spent sitting at the seat or while Outgoing is not counted, so the
                    // counts reflect movement and presence away from the seats.
                    if (occupants[j].Status != OfficeOccupant.State.Outgoing && !occupants[j].CurrentTile.Equals(occupants[j].SeatTile))
                        ocNum[occupants[j].CurrentTile.X, occupants[j].CurrentTile.Y]++;
                }

                if (output) //結果出力
                {
                    for (int j = 0; j < occupants.Length; j++)
                    {
                        var status = 0;
                        // Checks run in order, so a locked occupant is reported as 1 whatever its
                        // state. States not listed here are written as 0.
                        if (occupants[j].Status == OfficeOccupant.State.Meeting || occupants[j].IsLocked) status = 1;
                        else if (occupants[j].Status == OfficeOccupant.State.None) status = 2;
                        else if (occupants[j].Status == OfficeOccupant.State.StartOutgoing) status = 3;
                        else if (occupants[j].Status == OfficeOccupant.State.StartMeeting) status = 4;

                        sw_rt.Write(", " + status + ", " + occupants[j].CurrentTile.X + ", " + occupants[j].CurrentTile.Y);
                    }
                    sw_rt.WriteLine();

                    for (var y = 0; y < lighting.YNumber; y++)
                    {
                        for (var x = 0; x < lighting.XNumber; x++)
                            sw_li.Write(", " + lighting.GetPower(x, y).ToString("F2"));
                    }
                    sw_li.WriteLine();
                }

            }

            // The writers are closed only after the last step, so both logs cover the whole
            // simulated period.
            if (output) //結果出力
            {
                sw_rt.Close();
                sw_li.Close();
            }
        }
        /// <summary>
        /// Builds 111 candidate occupants. There are 10 columns, each with five seats at ltX facing
        /// LeftUp and five at rdX facing RightDown, plus 11 seats on rows y=28–29. Each occupant
        /// takes its own seed from one Random seeded by randSeed, so the set for a run is
        /// reproducible.
        /// </summary>
        static OfficeOccupant[] makeOccupants(AStarMap map, int randSeed, double occupancyRate, int meetingNumber)
        {
            var r = new Random(randSeed);
            var occupants = new List<OfficeOccupant>();

            // The array sizes are tied to ITER_NUM, so changing ITER_NUM requires a matching
            // number of values here or the initializers do not compile.
            var ltX = new int[ITER_NUM] { 8, 17, 26, 35, 45, 54, 64, 73, 82, 92 };
            var rdX = new int[ITER_NUM] { 12, 21, 30, 40, 49, 59, 68, 77, 87, 96 };

            for (int i = 0; i < ITER_NUM; i++)
            {
                //西部屋（上向き座席）
                occupants.Add(new OfficeOccupant(map, map.GetTile(ltX[i], 10), AStarMap.Direction.LeftUp, r.Next()));
                occupants.Add(new OfficeOccupant(map, map.GetTile(ltX[i], 13), AStarMap.Direction.LeftUp, r.Next()));
                occupants.Add(new OfficeOccupant(map, map.GetTile(ltX[i], 20), AStarMap.Direction.LeftUp, r.Next()));
                occupants.Add(new OfficeOccupant(map, map.GetTile(ltX[i], 23), AStarMap.Direction.LeftUp, r.Next()));
                occupants.Add(new OfficeOccupant(map, map.GetTile(ltX[i], 26), AStarMap.Direction.LeftUp, r.Next()));

                //東部屋（下向き座席）
                occupants.Add(new OfficeOccupant(map, map.GetTile(rdX[i], 9), AStarMap.Direction.RightDown, r.Next()));
                occupants.Add(new OfficeOccupant(map, map.GetTile(rdX[i], 12), AStarMap.Direction.RightDown, r.Next()));
                occupants.Add(new OfficeOccupant(map, map.GetTile(rdX[i], 19), AStarMap.Direction.RightDown, r.Next()));
                occupants.Add(new OfficeOccupant(map, map.GetTile(rdX[i], 22), AStarMap.Direction.RightDown, r.Next()));
                occupants.Add(new OfficeOccupant(map, map.GetTile(rdX[i], 25), AStarMap.Direction.RightDown, r.Next()));
            }

            //中央部屋（下向き座席）
            occupants.Add(new OfficeOccupant(map, map.GetTile(8, 29), AStarMap.Direction.LeftUp, r.Next()));
            occupants.Add(new OfficeOccupant(map, map.GetTile(14, 29), AStarMap.Direction.Down, r.Next()));
            occupants.Add(new OfficeOccupant(map, map.GetTile(23, 29), AStarMap.Direction.Down, r.Next()));
            occupants.Add(new OfficeOccupant(map, map.GetTile(32, 29), AStarMap.Direction.Down, r.Next()));
            occupants.Add(new OfficeOccupant(map, map.GetTile(42, 29), AStarMap.Direction.Down, r.Next()));
            occupants.Add(new OfficeOccupant(map, map.GetTile(51, 29), AStarMap.Direction.Down, r.Next()));
            occupants.Add(new OfficeOccupant(map, map.GetTile(61, 29), AStarMap.Direction.Down, r.Next()));
            occupants.Add(new OfficeOccupant(map, map.GetTile(70, 29), AStarMap.Direction.Down, r.Next()));
            occupants.Add(new OfficeOccupant(map, map.GetTile(79, 29), AStarMap.Direction.Down, r.Next()));
            occupants.Add(new OfficeOccupant(map, map.GetTile(89, 29), AStarMap.Direction.Down, r.Next()));
            occupants.Add(new OfficeOccupant(map, map.GetTile(96, 28), AStarMap.Direction.RightDown, r.Next()));

            // The number removed is truncated toward zero. For example, 111 occupants at a rate of
            // 0.9 give (int)11.1 = 11 removed at random, and a rate of 1.0 removes none. Each
            // removed occupant is also passed to map.RemoveAgent, and the later indices in
            // runAStar refer to the occupants that remain.
            var n = (int)(occupants.Count * (1.0 - occupancyRate));
            for (int i = 0; i < n; i++)
            {
                var occ = occupants[r.Next(occupants.Count)];
                occupants.Remove(occ);
                map.RemoveAgent(occ);
            }
            // Every remaining occupant is given the same meeting number.
            for (int i = 0; i < occupants.Count; i++)
                occupants[i].MeetingNumber = meetingNumber;

            return occupants.ToArray();
        }
    }
}
