/*
 * PureMVC facade registered under the key GameManager. StartGame sends CMD_InitGame, which runs
 * Command_InitGame as registered in InitializeController.
 */
using PureMVC.Patterns;
using PureMVC.Interfaces;

public class GameManager : Facade
{
    public bool IsEnterGame
    {
        get;
        set;
    }

    //singleton-------------------------
    public const string KEY = "GameManager";

    public GameManager()
        : base(KEY)
    {
    }

    public static new GameManager GetSingleton()
    {
        return GetInstance(KEY) as GameManager;
    }

    protected override void InitializeController()
    {
        base.InitializeController();
        // The command must be registered here, before any StartGame call can route to it.
        RegisterCommand("CMD_InitGame", typeof(Command_InitGame));
    }

    public void StartGame()
    {
        SendNotification("CMD_InitGame");
    }

    public bool IsLoadEnd { get; set; }
}
