namespace Academy.ArcanaBattle
{
    /// <summary>
    /// アルカナの表示状態. ArcanaObject.SetStatus calls the same-named method for each value;
    /// the order is that of its switch.
    /// </summary>
    public enum ArcanaStatus
    {
        None,
        Miss,
        Arousal,
        Poison,
        DeadlyPoison,
        Paralysis,
        Threat,
        Sleep,
        Curse,
        Bewitching,
        Admire,
        PoisonCure,
        ParalysisCure,
        ThreatCure,
        SleepCure,
        CurseCure,
        BewitchingCure,
        AdmireCure,
        PowDown,
        DefDown,
        AgiDown,
        BeautyDown,
        AvoidanceDown,
        CounterDown,
        ChargeDown,
        CriticalDown,
        PowUp,
        DefUp,
        AgiUp,
        BeautyUp,
        AvoidanceUp,
        CounterUp,
        ChargeUP,
        CriticalUp,
        Recovery,
        Resuscitation,
        Guard,
        BarrierAttack,
        BarrierRemoval,
        BarrierRepair,
    }
}
