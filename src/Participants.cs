/*
 * Holds the player list, which the constructor leaves empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class Participants
{
    public List<Player> Players = new List<Player>() ;

    public Participants(int NumberOfParticipants)
    {


    }

}
