-- Character introduction (plain, for the server stand-in's CDN): one line about the character tapped.
local name, id, chara, unlock = ...
return coroutine.create(function(dt)
  local adv = CSharp.AdvLuaController.GetController()
  local tw = adv:GetTextWindow()
  local function wait(f) repeat dt = coroutine.yield() until not f() end
  tw:AddText("This is <Player>, the new student.", false)
  wait(function() return not tw:IsDrawingText() end)
  wait(function() return tw:IsDrawingText() end)
  return 1
end)
