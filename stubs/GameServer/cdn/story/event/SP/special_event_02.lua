-- Special event 2's story (plain, for the server stand-in's CDN): written against the C# story API only.
local chapter, part = ...
return coroutine.create(function(dt)
  local adv = CSharp.AdvLuaController.GetController()
  local tw = adv:GetTextWindow()
  local function wait(f) repeat dt = coroutine.yield() until not f() end
  local function draw(text)
    tw:AddText(text, false)
    wait(function() return not tw:IsDrawingText() end)
    wait(function() return tw:IsDrawingText() end)
  end
  adv:FadeIn({r = 0, g = 0, b = 0, a = 1}, 0.5)
  wait(function() return adv:IsFade() end)
  draw("The festival of the arcana begins today.")
  return 1
end)
