namespace Academy.ArcanaBattle
{
    /// <summary>
    /// 狙いの側 (先制攻撃の側にも使う). The values are those of SimulateCommon.GetTargetType:
    /// 0 none, 1 the player's party, 2 the enemy; arcana_battle_container.prior holds them as int.
    /// </summary>
    public enum TargetType : int
    {
        none = 0,
        player = 1,
        enemy = 2,
    }
}
