/*
 * Data shape for one module slot on a board, with Slots as the object wrapper JsonUtility needs to
 * parse an array of them.
 */
using System;
using UnityEngine;


[Serializable]
public class Board_Slot
{
    public int generation_;
    public string module_slot_name_;
    public int module_key_;
    public bool placed_;
    public float position_x_;
    public float position_y_;
    public float module_scale_x_;
    public float module_scale_y_;
    public float angle_;
}

[Serializable]
class Slots
{
    public Board_Slot[] board_slots_;
}
