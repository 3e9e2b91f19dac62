--Adventurer's Token (custom card of YGO Adventure)
local s,id=GetID()
function s.initial_effect(c)
end
