/*
 * Data shapes for board and battery definitions parsed with JsonUtility; field names must match
 * the JSON keys exactly.
 */
using System;
using UnityEngine;

[Serializable]
public class Board_Info
{
    public int key_;
    public string name_;
    public int generation_;
    public string image_;
    public int battery_charge_ = 1;
    public long change_cost_gold_;
    public int change_cost_tp_;
    public int change_board_key_;
    public byte slot_count_;
    public float signal_cost_;
    public float signal_interval_;
}

/// <summary>
/// Boards and Batterys exist because JsonUtility needs an object root around an array.
/// </summary>
[Serializable]
class Boards
{
    public Board_Info[] board_infos_;
}

[Serializable]
public class Battery_Info
{
    public int key_;
    public string name_;
    public string image_;
    public int generation_;
    public byte grade_;
    public int battery_capacity_;
    public long change_cost_;
    public int change_battery_key_;
}

[Serializable]
class Batterys
{
    public Battery_Info[] battery_infos_;
}
