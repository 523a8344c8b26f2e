-- Battle rules (plain, for the server stand-in's CDN): the skill manager's guard, turn, poison and buff values.
function GetWGuard(id) return false end
function IsResaveDouble(id) return false end
function GetSkillTurn(t) return 2, 2 end
function GetPoisonDamage() return 1, 2, 3, 4 end
function GetBuffValue(t, c) return 20 * c end
