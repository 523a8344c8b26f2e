-- Special event 1's story (plain, for the server stand-in's CDN): written against the C# story API only.
local chapter, part = ...
return coroutine.create(function(dt)
  local function wait(f) repeat dt = coroutine.yield() until not f() end
  local adv = CSharp.AdvLuaController.GetController()
  local tw = adv:GetTextWindow()
  adv:FadeIn({r = 0, g = 0, b = 0, a = 1}, 0.5)
  wait(function() return adv:IsFade() end)
  tw:AddText("The festival of the arcana begins today.", false)
  wait(function() return tw:IsDrawingText() end)
  return 1
end)
