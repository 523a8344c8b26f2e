-- Skill script (plain, for the server stand-in's CDN): served under every skill's name; pops each hit's damage and ends.
local coro = coroutine.create(function()
	for i = 0, hit_reactions_count - 1 do
		BATTLE:DamagePop(hit_reactions[i].id, hit_reactions[i].fix_damage, hit_reactions[i].buff_only_hit)
	end
	BATTLE:Wait(0.3)
	coroutine.yield()
	BATTLE:LuaStat(false)
end)
function Start()
	coroutine.resume(coro)
	return 0
end
function SetLoadBundle()
end
