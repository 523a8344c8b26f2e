-- Battle rules (plain, for the server stand-in's CDN): the arcana property values the battle's Lua rules hand back.
function GetSurvival() return 10, 20, 30 end
function GetOpeningArousalValue() return 0 end
function GetArousalValue() return 0, 0 end
function GetRecoveryValue() return 1, 2, 3, 4, 5, 6, 7, 8 end
function GetMissValue() return 0, 0 end
function GetCriticalValue() return 0, 0 end
function GetChargeValue() return 0, 0 end
function GetAvoidanceValue() return 0, 0 end
function CheckNormalSuit(p, n, s) return 100 end
function CheckProtectionArcana(p, n, s) return 100 end
function CheckWeek(p, n, w) return 100 end
function CheckMajor(p, n, s) return 100 end
function CheckBarrier(p, n, s) return 100 end
