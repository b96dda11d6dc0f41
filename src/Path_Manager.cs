/*
 * Holds five fixed point paths in a dictionary keyed 1 to 5, built from literal coordinates when
 * this component's Start runs. Other code reaches them through the inherited static Instance and
 * then waypoints_, so call order matters: a lookup before Start has run finds the dictionary that
 * the field initializer created, which is still empty. Every point lies in the z = 0 plane.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Inheriting MonoSingleton lets callers use Path_Manager.Instance; if no Path_Manager exists in
/// the scene, that call creates one, and its Start fills the paths later rather than at once.
/// </summary>
public class Path_Manager : MonoSingleton<Path_Manager> { 

    /// <summary>
    /// Maps a path number to its points. The arrays are stored by reference, so changing an element
    /// through this public field changes that path for every reader.
    /// </summary>
    public Dictionary<int, Vector3[]> waypoints_ = new Dictionary<int, Vector3[]>();
    // Start is called before the first frame update
    void Start()
    {
        // Start, not Awake, fills the table, so another object's Awake cannot see the paths yet.
        ReadPath();   
    }

    /// <summary>
    /// Nothing is loaded from outside; all values are literals, and the five arrays are rebuilt on
    /// each call.
    /// </summary>
    void ReadPath()
    {
        // Path 1 has 20 points. Consecutive points mostly share x or y, which gives horizontal and
        // vertical segments, with a few diagonals such as (300,868) to (128,750). Its last point
        // (282,-324) differs from its first (319,450), so the path does not close.
        Vector3[] waypoints1 = new Vector3[] {
            new Vector3(319,450,0),
            new Vector3(319,558,0),
            new Vector3(460,558,0),
            new Vector3(460,868,0),

            new Vector3(300,868,0),
            new Vector3(128,750,0),
            new Vector3(128,648,0),
            new Vector3(-53,648,0),
            new Vector3(-124,702,0),
            new Vector3(-556,702,0),
            new Vector3(-556,-446,0),
            new Vector3(-45,-446,0),
            new Vector3(-45,-523,0),
            new Vector3(-140,-561,0),
            new Vector3(-140,-861,0),
            new Vector3(554,-861,0),
            new Vector3(554,-673,0),
            new Vector3(401,-515,0),
            new Vector3(282,-515,0),
            new Vector3(282,-324,0)
        };

        // Path 2 has 32 points and runs from (-40,-65) to (-396,-65); the ends share y but not x,
        // so this path stays open.
        Vector3[] waypoints2 = new Vector3[] { 
            new Vector3(-40,-65,0),
            new Vector3(-40,-15,0),
            new Vector3(140,-15,0),
            new Vector3(140,-953,0),
            new Vector3(422,-953,0),
            new Vector3(422,-642,0),
            new Vector3(334,-576,0),
            new Vector3(334,-381,0),
            new Vector3(231,-304,0),
            new Vector3(231,-150,0),
            new Vector3(435,-150,0),
            new Vector3(435,54,0),
            new Vector3(280,54,0),
            new Vector3(198,93,0),
            new Vector3(-195,93,0),
            new Vector3(-195,289,0),
            new Vector3(-60,289,0),
            new Vector3(-8,315,0),
            new Vector3(526,316,0),
            new Vector3(526,442,0),
            new Vector3(475,442,0),
            new Vector3(475,750,0),
            new Vector3(438,780,0),
            new Vector3(438,1087,0),
            new Vector3(204,1087,0),
            new Vector3(204,860,0),
            new Vector3(102,765,0),
            new Vector3(-552,765,0),
            new Vector3(-552,309,0),
            new Vector3(-470,309,0),
            new Vector3(-398,250,0),
            new Vector3(-396,-65,0)
        };

        // Path 3 has 36 points; it ends at (213,-402), 71 units along x from its start at
        // (284,-402).
        Vector3[] waypoints3 = new Vector3[] {
            new Vector3(284,-402,0),
            new Vector3(284,-568,0),
            new Vector3(387,-568,0),
            new Vector3(387,-1011,0),
            new Vector3(538,-1011,0),
            new Vector3(656,-901,0),
            new Vector3(656,-648,0),
            new Vector3(558,-648,0),
            new Vector3(558,192,0),
            new Vector3(643,192,0),
            new Vector3(643,685,0),
            new Vector3(504,685,0),
            new Vector3(504,1028,0),
            new Vector3(34,1030,0),
            new Vector3(34,948,0),
            new Vector3(22,934,0),
            new Vector3(22,760,0),
            new Vector3(-536,760,0),
            new Vector3(-536,304,0),
            new Vector3(-578,304,0),
            new Vector3(-578,-326,0),
            new Vector3(-562,-346,0),
            new Vector3(-562,-820,0),
            new Vector3(-454,-824,0),
            new Vector3(-454,-797,0),
            new Vector3(-266,-797,0),
            new Vector3(-266,-1035,0),
            new Vector3(-381,-1162,0),
            new Vector3(-144,-1162,0),
            new Vector3(-124,-1178,0),
            new Vector3(49,-1178,0),
            new Vector3(49,-1059,0),
            new Vector3(97,-1013,0),
            new Vector3(97,-659,0),
            new Vector3(213,-543,0),
            new Vector3(213,-402,0)
        };

        // Path 4 is the longest at 43 points, spanning y from -1191 to 1154.
        Vector3[] waypoints4 = new Vector3[] {
            new Vector3(491,353,0),
            new Vector3(491,426,0),
            new Vector3(454,464,0),
            new Vector3(454,862,0),
            new Vector3(568,862,0),
            new Vector3(568,1088,0),
            new Vector3(412,1154,0),
            new Vector3(62,1154,0),
            new Vector3(62,1059,0),
            new Vector3(270,1059,0),
            new Vector3(270,839,0),
            new Vector3(20,839,0),
            new Vector3(20,723,0),
            new Vector3(133,723,0),
            new Vector3(133,565,0),
            new Vector3(37,565,0),
            new Vector3(-159,763,0),
            new Vector3(-260,763,0),
            new Vector3(-260,603,0),
            new Vector3(-125,603,0),
            new Vector3(-125,435,0),
            new Vector3(-375,435,0),
            new Vector3(-443,404,0),
            new Vector3(-544,404,0),
            new Vector3(-544,243,0),
            new Vector3(-629,243,0),
            new Vector3(-629,51,0),
            new Vector3(-386,51,0),
            new Vector3(-386,-247,0),
            new Vector3(-601,-247,0),
            new Vector3(-601,-507,0),
            new Vector3(-375,-507,0),
            new Vector3(-375,-845,0),
            new Vector3(-556,-845,0),
            new Vector3(-556,-1074,0),
            new Vector3(-487,-1074,0),
            new Vector3(-458,-1153,0),
            new Vector3(-108,-1153,0),
            new Vector3(-108,-1191,0),
            new Vector3(-36,-1191,0),
            new Vector3(-36,-1037,0),
            new Vector3(485,-1037,0),
            new Vector3(485,-759,0)

        };

        // Path 5 has 39 points; like paths 2 and 3, it returns to its starting y (-863) at a
        // different x (81 versus 140).
        Vector3[] waypoints5 = new Vector3[] {
            new Vector3(140,-863,0),
            new Vector3(140,-1036,0),
            new Vector3(391,-1036,0),
            new Vector3(391,-659,0),
            new Vector3(601,-659,0),
            new Vector3(601,-378,0),
            new Vector3(279,-378,0),
            new Vector3(279,-253,0),
            new Vector3(335,-157,0),
            new Vector3(335,43,0),
            new Vector3(585,43,0),
            new Vector3(585,421,0),
            new Vector3(562,467,0),
            new Vector3(562,701,0),
            new Vector3(546,724,0),
            new Vector3(546,840,0),
            new Vector3(387,840,0),
            new Vector3(387,991,0),
            new Vector3(196,991,0),
            new Vector3(161,1016,0),
            new Vector3(20,1016,0),
            new Vector3(20,898,0),
            new Vector3(179,898,0),
            new Vector3(179,738,0),
            new Vector3(-131,738,0),
            new Vector3(-165,765,0),
            new Vector3(-612,765,0),
            new Vector3(-612,-155,0),
            new Vector3(-634,-196,0),
            new Vector3(-622,-539,0),
            new Vector3(-622,-839,0),
            new Vector3(-599,-862,0),
            new Vector3(-599,-1058,0),
            new Vector3(-494,-1058,0),
            new Vector3(-418,-1134,0),
            new Vector3(-243,-1134,0),
            new Vector3(-181,-1194,0),
            new Vector3(81,-1194,0),
            new Vector3(81,-863,0)
        };

        // Clearing first matters because Dictionary.Add throws ArgumentException on an existing
        // key, so a second ReadPath call would otherwise fail at key 1. It also drops the arrays
        // from an earlier call.
        waypoints_.Clear();
        // Keys begin at 1, not 0. Reading waypoints_[0], or any key above 5, with the indexer
        // throws KeyNotFoundException, so callers unsure of a key should use TryGetValue.
        waypoints_.Add(1, waypoints1);
        waypoints_.Add(2, waypoints2);
        waypoints_.Add(3, waypoints3);
        waypoints_.Add(4, waypoints4);
        waypoints_.Add(5, waypoints5);
    }
}
