/*
 * Lists the places the fight lineup screen can be opened from.
 */
namespace Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters
{
    /// <summary>
    /// 从哪里进入出战阵容界面
    /// </summary>
    public enum PlayerEquipTeamEnterType
    {
        Team,
        RankList,
        MainMenu,
        ViewPlayerPokemons,
    }
}
