-- Battle rules (plain, for the server stand-in's CDN): the damage, arousal and skill-point values of a battle turn.
function GetDamageSwingRange() return 100, 101, 100, 101 end
function GetArousalUp() return 50, 100, 100 end
function GetCondDamagePoint() return 1, 10 end
function GetDamageSkillPoint() return 1, 2, 1, 2, 1, 2 end
function GetDamageSkillPointOfGuard() return 1, 2, 1, 2, 1, 2 end
function GetDamageSkillPointOfGuardBroken() return 1, 2, 1, 2, 1, 2 end
function GetEndSkillPoint() return 1, 2, 1, 2, 1, 2 end
function GetArousalCheck() return 40, 10 end
function GetSkillShingan(id, damage, difficulty) return false, damage, false, false end
function GetSkillDamage(id, damage, def, level) local d = damage - def if d < 1 then d = 1 end return d, 0 end
