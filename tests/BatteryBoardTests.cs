using UnityEngine;
using Xunit;

public class BatteryBoardTests
{
    static Game_Data Data { get { return MonoSingleton<Game_Data_Manager>.Instance.current_game_data_; } }
    static MainBoard Board { get { return MonoSingleton<Board_Manager>.Instance.main_board_; } }

    [Fact]
    public void Debug_Board()
    {
        using (GameRun run = new GameRun().ToBoard())
        {
            run.Do("tap NormalPopup/Ok");
            Board.UpdateTP(100);
            Board.Current_Have_Gold = 20000;
            run.Do("wait 1");
            System.Console.WriteLine("STATE " + Board.IsPhoneState(Phone_State.Phone_Upgradable_State) + " " + Board.IsActiveUpgradeBtn() + " up=" + GameObject.Find("BoardUpgradeButton") + " dis=" + GameObject.Find("BoardUpgradeDisabled") + " brk=" + Board.IsBreakdown() + " rep=" + Board.IsRepair());
            System.Console.WriteLine(run.Do("tap BoardUpgradeButton", "show"));
        }
    }
}
