/*
 * Simulates an office worker as a small state machine driven by repeated Update calls.
 * MakeSchedule draws random due times for meetings and outings. When a meeting falls due, the
 * occupant walks to a ring of tiles around a randomly picked colleague and locks that colleague.
 * When an outing falls due, it walks to a door, leaves the map for a while and returns through the
 * same door; otherwise it heads back to its seat. Each Update replans the route through the
 * inherited FindRoute, priced by GetCost and SetPenalty, while the stepping itself happens when
 * the map moves its agents.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WorkingDead
{
    class OfficeOccupant : AStarAgent
    {
        public enum State
        {
            None,
            StartOutgoing,
            Outgoing,
            StartMeeting,
            Meeting,
        }

        /// <summary>
        /// Schedules cover this many hours from the clock time at which MakeSchedule runs.
        /// </summary>
        const int CALCULATION_HOURS = 10;
        const int OUTGOING_NUMBER = 10;
        const int MEETING_MINUTES = 5;
        const int OUTGOING_MINUTES = 5;

        public State Status { get; private set; }
        public AStarMap.ImmutableTile SeatTile { get; private set; }
        public AStarMap.Direction SeatDirection { get; private set; }
        public bool IsLocked
        {
            get
            {
                return null != LockingAgent;
            }
        }
        public List<DateTime> MeetingList = new List<DateTime>();
        public List<DateTime> OutgoingList = new List<DateTime>();
        public List<AStarMap.ImmutableTile> Doors = new List<AStarMap.ImmutableTile>();
        /// <summary>
        /// Colleague picked for the current meeting; Update reads it as an OfficeOccupant.
        /// </summary>
        private ImmutableAStarAgent meetingTarget = null;
        private DateTime startTime;
        private Random rnd;
        private AStarMap.ImmutableTile myDoor;

        public int MeetingNumber { get; set; } = 5;
        /// <summary>
        /// Set by another occupant that has started a meeting with this one; while set, Update only
        /// turns this occupant to face it.
        /// </summary>
        public ImmutableAStarAgent LockingAgent { get; set; } = null;
        /// <summary>
        /// Ring size passed to GetSurroundingTiles: 0 to 2, giving a ring 1 to 3 steps from the
        /// colleague.
        /// </summary>
        int meetingDepth = 0;

        public OfficeOccupant(AStarMap map, AStarMap.ImmutableTile seat, AStarMap.Direction seatDirection, int randomSeed) : base(map)
        {
            SeatTile = seat;
            SeatDirection = seatDirection;
            rnd = new Random(randomSeed);
        }

        /// <summary>
        /// Type 0 and any unknown type cost 0, which FindRoute treats as impassable; types 1 and 3
        /// cost 1.5 per step, and types 2 and 4 cost 1.0.
        /// </summary>
        public override double GetCost(int tileType)
        {
            switch (tileType)
            {
                case 0: return 0;
                case 1: return 1.5;
                case 2: return 1.0;
                case 3: return 1.5;
                case 4: return 1.0;
                default: return 0;
            }
        }

        /// <summary>
        /// Adds crowding cost around every agent on the map, this one included, relative to the way
        /// each agent faces. The tile ahead and the right-up and left-down neighbours get 1 and the
        /// other three neighbours 0.8. Tiles farther ahead get 0.6 and 0.4, with smaller amounts
        /// beside them. Amounts from several agents or branches add up on the same tile.
        /// </summary>
        protected override void SetPenalty()
        {
            for (int i = 0; i < tiles.Length; i++)
                for (int j = 0; j < tiles[i].Length; j++)
                    tiles[i][j].penalty = 0;

            foreach (var a in myMap.Agents)
            {
                AStarMap.Direction up, down, rUp, rDown, lUp, lDown;
                AStarMap.GetRelativeDirection(a.CurrentDirection, out up, out down, out rUp, out rDown, out lUp, out lDown);

                AStarMap.ImmutableTile tmp, tmp2;

                if (null != (tmp = a.CurrentTile.GetTile(up)))
                {
                    tiles[tmp.X][tmp.Y].penalty += 1;
                    if (null != (tmp2 = tmp.GetTile(lDown)))
                        tiles[tmp2.X][tmp2.Y].penalty += 0.4;
                    if (null != (tmp2 = tmp.GetTile(rUp)))
                        tiles[tmp2.X][tmp2.Y].penalty += 0.4;
                    if (null != (tmp2 = tmp.GetTile(up)))
                    {
                        tiles[tmp2.X][tmp2.Y].penalty += 0.6;
                        AStarMap.ImmutableTile tmp3;
                        if (null != (tmp3 = tmp2.GetTile(lDown)))
                            tiles[tmp3.X][tmp3.Y].penalty += 0.2;
                        if (null != (tmp3 = tmp2.GetTile(rUp)))
                            tiles[tmp3.X][tmp3.Y].penalty += 0.2;
                        if (null != (tmp3 = tmp2.GetTile(up)))
                            tiles[tmp3.X][tmp3.Y].penalty += 0.4;
                    }
                }
                if (null != (tmp = a.CurrentTile.GetTile(rUp)))
                {
                    tiles[tmp.X][tmp.Y].penalty += 1;
                    if (null != (tmp2 = tmp.GetTile(rUp)))
                        tiles[tmp2.X][tmp2.Y].penalty += 0.2;
                }
                if (null != (tmp = a.CurrentTile.GetTile(lDown)))
                {
                    tiles[tmp.X][tmp.Y].penalty += 1;
                    if (null != (tmp2 = tmp.GetTile(lDown)))
                        tiles[tmp2.X][tmp2.Y].penalty += 0.2;
                }
                if (null != (tmp = a.CurrentTile.GetTile(rDown)))
                    tiles[tmp.X][tmp.Y].penalty += 0.8;
                if (null != (tmp = a.CurrentTile.GetTile(lUp)))
                    tiles[tmp.X][tmp.Y].penalty += 0.8;
                if (null != (tmp = a.CurrentTile.GetTile(down)))
                    tiles[tmp.X][tmp.Y].penalty += 0.8;

            }
        }

        /// <summary>
        /// Adds MeetingNumber meeting times and 10 outing times, each a random whole second within
        /// 36000 s of Now. Sorting keeps index 0 as the next one due.
        /// </summary>
        public void MakeSchedule()
        {
            var len = CALCULATION_HOURS * 3600;
            for (int i = 0; i < MeetingNumber; i++)
                MeetingList.Add(myMap.Now.AddSeconds(rnd.Next(len)));
            MeetingList.Sort();
            for (int i = 0; i < OUTGOING_NUMBER; i++)
                OutgoingList.Add(myMap.Now.AddSeconds(rnd.Next(len)));
            OutgoingList.Sort();
        }

        /// <summary>
        /// A state chosen in the None branch is acted on in the same call, because the checks after
        /// it form a separate if chain.
        /// </summary>
        public void Update()
        {
            if (IsLocked)
                CurrentDirection = AStarMap.GetReverseDirection(LockingAgent.CurrentDirection);
            else
            { 
                // 状況が無ければ、会議出席・外出確認、席移動
                if (Status == State.None)
                {
                    // A meeting takes priority over an outing when both are due, and each due time
                    // is used once.
                    if (0 != MeetingList.Count && MeetingList[0] < myMap.Now)
                    {
                        MeetingList.Remove(MeetingList[0]);
                        Status = State.StartMeeting;
                        var agents = myMap.Agents;
                        // A new colleague is picked only when more than two agents are on the map;
                        // otherwise meetingTarget keeps its earlier value. If the pick is this
                        // occupant itself, the StartMeeting branch ends the attempt, because its
                        // own status is StartMeeting.
                        if (2 < agents.Length)
                        {
                            if (this != (meetingTarget = agents[rnd.Next(agents.Length)]))
                                meetingDepth = rnd.Next(3);
                        }
                    }
                    else if (0 != OutgoingList.Count && OutgoingList[0] < myMap.Now)
                    {
                        OutgoingList.Remove(OutgoingList[0]);
                        Status = State.StartOutgoing;
                    }
                    else
                    {
                        // On the seat already, FindRoute returns true with an empty route, so
                        // Reached holds and the occupant turns to SeatDirection. While on the way,
                        // the route is replanned and Reached is false.
                        if (FindRoute(SeatTile) && Reached)
                            CurrentDirection = SeatDirection;
                    }
                }
                if (Status == State.StartMeeting)
                {
                    var m = (OfficeOccupant)meetingTarget;
                    // Gives up when the colleague is not on the map, is already meeting, or is
                    // itself heading to a meeting.
                    if (!(myMap.Agents.Contains(m) && m.Status != State.Meeting) || m.Status == State.StartMeeting)
                        Status = State.None;
                    else if (FindRoute(meetingTarget.CurrentTile.GetSurroundingTiles(meetingDepth)) && Reached)
                    {
                        // Arrival means the route to the ring around the colleague's current tile
                        // has run out, and that ring is recomputed on each call, so a moving
                        // colleague is followed. The lock is taken only if the colleague is
                        // unlocked and idle at that moment.
                        if (!m.IsLocked && m.Status == State.None)
                        {
                            m.LockingAgent = this;
                            Status = State.Meeting;
                            startTime = myMap.Now;
                        }
                        else
                            Status = State.None;
                    }
                }
                else if (Status == State.Meeting)
                {
                    // Once MEETING_MINUTES have passed on the map clock, the colleague is
                    // released.
                    if (startTime.AddMinutes(MEETING_MINUTES) < myMap.Now)
                    {
                        ((OfficeOccupant)meetingTarget).LockingAgent = null;
                        Status = State.None;
                    }
                }
                else if (Status == State.StartOutgoing)
                {
                    // Heads for whichever door the search reaches first; with an empty Doors list,
                    // FindRoute returns false and the occupant stays in StartOutgoing.
                    if (FindRoute(Doors) && Reached)
                    {
                        myDoor = CurrentTile;
                        // Off the map, this occupant is absent from Agents, so no one can pick it
                        // for a meeting, SetPenalty ignores it and MoveAgents no longer moves it.
                        myMap.RemoveAgent(this);
                        Status = State.Outgoing;
                        startTime = myMap.Now;
                    }
                }
                else if (Status == State.Outgoing)
                {
                    if (startTime.AddMinutes(OUTGOING_MINUTES) < myMap.Now)
                    {
                        // Comes back on the door tile it left from and is listed in Agents again.
                        myMap.AddAgent(this, myDoor.X, myDoor.Y);
                        Status = State.None;
                    }
                }
            }
        }
    }
}
