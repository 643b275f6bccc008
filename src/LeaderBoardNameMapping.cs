/*
 * Holds one leaderboard's names for two services, filled per track and ship.
 */
using System;

[Serializable]
public class LeaderBoardNameMapping
{
    public string gameCenterName;
    public string playServicesName;
}
