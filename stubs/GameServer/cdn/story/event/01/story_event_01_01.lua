-- Chapter 1, part 1 (plain, for the server stand-in's CDN): written against the C# story API only.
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
  -- The prologue of a player with no account makes the character first; the story starts again once it is made.
  if adv:IsTutorialMode() and adv:IsNotUser() then
    adv:CreateCharaMakeSystem()
    wait(function() return adv:IsBusyCharaMakeSystem() end)
  end
  draw("Welcome to the academy, <Player>.")
  adv:AddChoiceItem("I will.", 0)
  adv:AddChoiceItem("Not yet.", 1)
  adv:SetupChoice()
  wait(function() return adv:IsBusyChoice() end)
  if adv:GetChoiceResult() == 0 then
    draw("Then let us begin.")
  else
    draw("Come back when you are ready.")
  end
  return 1
end)
