/*
 * Names the stages the client application can be in, from None through Exit and Halt.
 */
namespace Dalnolio.Pokemon.ClientLibrary.Core.Definations
{
    /// <summary>
    /// 客户端状态
    /// </summary>
    public enum ApplicationState
    {
        None,
        Initialize,
        LoadPlayer,
        MainMenu,
        Update,
        Login,
        CreatePlayer,
        Staff,
        Battle,
        Exit,
        Halt,
    }
}
