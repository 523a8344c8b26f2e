-- Chapter 1, part 3 (plain, for the server stand-in's CDN): the chapter's last part.
local chapter, part = ...
return coroutine.create(function(dt)
  local adv = CSharp.AdvLuaController.GetController()
  local tw = adv:GetTextWindow()
  local function wait(f) repeat dt = coroutine.yield() until not f() end
  adv:FadeIn({r = 0, g = 0, b = 0, a = 1}, 0.5)
  wait(function() return adv:IsFade() end)
  tw:AddText("The Fool has set out.", false)
  wait(function() return not tw:IsDrawingText() end)
  wait(function() return tw:IsDrawingText() end)
  return 1
end)
