/*
 * Reports whether any agent stands in a rectangle of map tiles, which LightingController uses as
 * one lighting zone.
 */
namespace WorkingDead
{
    public class HumanSensor
    {
        AStarMap myMap;
        public int X { get; private set; }
        public int Y { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public int LampNumber { get; set; }
        public HumanSensor(AStarMap aMap, int x, int y, int width, int height)
        {
            myMap = aMap;
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Scans columns X to X + Width - 1 and rows Y to Y + Height - 1 and stops at the first
        /// occupied tile; the rectangle must lie inside the map.
        /// </summary>
        public bool FindOccupant()
        {
            for(int i=0; i< Width;i++)
            {
                for (int j = 0; j < Height; j++)
                    if (myMap.GetTile(X + i, Y + j).Agent != null)
                        return true;
            }
            return false;
        }
    }
}
