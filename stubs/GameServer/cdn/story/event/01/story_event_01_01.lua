-- Chapter 1, part 1 (plain, for the server stand-in's CDN): written against the C# story API only.
local chapter, part = ...
return coroutine.create(function(dt)
  local function wait(f) repeat dt = coroutine.yield() until not f() end
  local adv = CSharp.AdvLuaController.GetController()
  local tw = adv:GetTextWindow()
  adv:FadeIn({r = 0, g = 0, b = 0, a = 1}, 0.5)
  wait(function() return adv:IsFade() end)
  tw:AddText("Welcome to the academy, <Player>.", false)
  wait(function() return tw:IsDrawingText() end)
  adv:AddChoiceItem("I will.", 0)
  adv:AddChoiceItem("Not yet.", 1)
  adv:SetupChoice()
  wait(function() return adv:IsBusyChoice() end)
  if adv:GetChoiceResult() == 0 then
    tw:AddText("Then let us begin.", false)
  else
    tw:AddText("Come back when you are ready.", false)
  end
  wait(function() return tw:IsDrawingText() end)
  return 1
end)
