/*
 * Splits the map into a grid of rectangular zones, each watched by a HumanSensor, and keeps a
 * light level per zone. Update is meant to run as the map clock advances. A zone with an occupant
 * is at full level; one left empty stays full for WaitingTime seconds, then fades linearly over
 * FadeoutTime seconds to MinimumLightingRate. GetPower maps the levels onto the range OffsetRate
 * to 1 and weights them by each zone's lamp count.
 */
namespace WorkingDead
{
    public class LightingController
    {
        public enum Grid
        {
            grd16,
            grd32,
            grd64
        }

        AStarMap myMap;
        /// <summary>
        /// All per-zone arrays are indexed [row, column], that is [y, x].
        /// </summary>
        HumanSensor[,] sensors;
        double[,] power;
        bool[,] detected;
        System.DateTime[,] dtUndetected;
        public int XNumber { get; private set; }
        public int YNumber { get; private set; }
        public double OffsetRate { get; private set; }
        double powerScale;
        public double MinimumLightingRate { get; set; } = 0;
        public int FadeoutTime { get; set; } = 180;
        public int WaitingTime { get; set; } = 300;

        public LightingController(AStarMap aMap, Grid grid, double offsetRate)
        {
            myMap = aMap;
            OffsetRate = offsetRate;
            powerScale = 1 - offsetRate;
            int[] xGrid, yGrid;
            if (grid == Grid.grd32)
            {
                xGrid = new[] { 0, 10, 19, 29, 38, 48, 57, 67, 76, 86, 95, 105 };
                yGrid = new[] { 0, 9, 18, 27, 36 };
            }
            else if (grid == Grid.grd64)
            {
                xGrid = new[] { 0, 19, 38, 57, 76, 105 };
                yGrid = new[] { 0, 18, 36 };
            }
            else
            {
                xGrid = new[] { 0, 10, 19, 29, 38, 48, 57, 67, 76, 86, 95, 105 };
                yGrid = new[] { 0, 5, 9, 14, 18, 23, 27, 32, 36 };
            }
            // Zone j spans xGrid[j] up to xGrid[j + 1] - 1, so n boundaries give n - 1 zones: 11
            // by 4 for grd32, 5 by 2 for grd64 and 11 by 8 for the default grd16.
            XNumber = xGrid.Length - 1; YNumber = yGrid.Length - 1;
            sensors = new HumanSensor[YNumber, XNumber];
            power = new double[YNumber, XNumber];
            dtUndetected = new System.DateTime[YNumber, XNumber];
            detected = new bool[YNumber, XNumber];

            for (int i = 0; i < sensors.GetLength(0); i++)
            {
                for (int j = 0; j < sensors.GetLength(1); j++)
                    sensors[i, j] = new HumanSensor(myMap, xGrid[j], yGrid[i], xGrid[j + 1] - xGrid[j], yGrid[i + 1] - yGrid[i]);
            }

            if (grid == Grid.grd32)
            {
                for (int x = 0; x < XNumber; x++)
                {
                    for (int y = 0; y < YNumber; y++)
                        sensors[y, x].LampNumber = 2;
                }
            }
            else if (grid == Grid.grd64)
            {
                // grd64 has only rows 0 and 1, so both are set directly; column 4 then gets 12
                // lamps instead of 8.
                for (int x = 0; x < XNumber; x++)
                {
                    sensors[0, x].LampNumber = 8;
                    sensors[1, x].LampNumber = 8;
                }
                sensors[0, 4].LampNumber = 12;
                sensors[1, 4].LampNumber = 12;
            }
            else
            {
                for (int x = 0; x < XNumber; x++)
                {
                    for (int y = 0; y < YNumber; y++)
                        sensors[y, x].LampNumber = 1;
                }
            }
        }

        public void Update()
        {
            for (int i = 0; i < sensors.GetLength(0); i++)
            {
                for (int j = 0; j < sensors.GetLength(1); j++)
                {
                    var old = detected[i, j];
                    detected[i, j] = sensors[i, j].FindOccupant();
                    if (detected[i, j])
                        power[i, j] = 1;
                    else
                    {
                        // The clock is recorded only on the first update after detection stops, so
                        // the wait counts from that moment. A zone that has never been detected
                        // keeps the default DateTime as its start.
                        if (old)
                            dtUndetected[i, j] = myMap.Now;
                        var sec = (myMap.Now - dtUndetected[i, j]).TotalSeconds;
                        // With WaitingTime 300, FadeoutTime 180 and MinimumLightingRate 0, sec 390
                        // gives (1 - 90 / 180) × 1 + 0 = 0.5.
                        if (sec < WaitingTime)
                            power[i, j] = 1;
                        else if (sec < WaitingTime + FadeoutTime)
                            power[i, j] = (1 - (sec - WaitingTime) / FadeoutTime) * (1 - MinimumLightingRate) + MinimumLightingRate;
                        else
                            power[i, j] = MinimumLightingRate;
                    }
                }
            }
        }

        /// <summary>
        /// x is the zone column and y the row. The level is scaled into OffsetRate..1, so level 0.5
        /// with OffsetRate 0.2 gives 0.5 × 0.8 + 0.2 = 0.6.
        /// </summary>
        public double GetPower(int x, int y)
        {
            return power[y, x] * powerScale + OffsetRate;
        }

        /// <summary>
        /// Sums each zone's scaled level times its lamp count; with every zone at level 0, the
        /// result is OffsetRate times the total lamp count.
        /// </summary>
        public double GetPower()
        {
            double res = 0;
            for (int i = 0; i < XNumber; i++)
            {
                for (int j = 0; j < YNumber; j++)
                    res += GetPower(i, j) * sensors[j, i].LampNumber;
            }
            return res;
        }
    }
}
