public class MvcConstants
{
    //programe command
    public const string CMD_InitGame = "CMD_InitGame";
}
