-- Chapter 1, part 2 (plain, for the server stand-in's CDN): a question the player answers in writing.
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
  draw("Which card stands for new beginnings?")
  adv:ActiveTextInputSystem(1, "Which card stands for new beginnings?")
  wait(function() return adv:IsBusyTextInputSystem() end)
  adv:GetInputText()
  if adv:IsTextInputSuccess() then
    draw("<InputResult>, well answered.")
  else
    draw("Think about it again.")
  end
  return 1
end)
