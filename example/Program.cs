// Does the host's part: loads the plug-in as BepInEx would, with RiskOfOptions present, loads the
// game's content, then shows what the plug-in added.
using System;
using BepInEx.Bootstrap;
using RiskOfOptions;
using RoR2;
using RoR2.ContentManagement;

Chainloader.LoadPlugins(typeof(RiskOfOptionsPlugin), typeof(LanteVik.LanteVik));
RoR2Application.LoadGame();

foreach (var item in ContentManager.itemDefs)
    Console.WriteLine($"Item: {Language.GetString(item.nameToken)} ({item.tier}): {Language.GetString(item.pickupToken)}");
foreach (var buff in ContentManager.buffDefs)
    Console.WriteLine($"Buff: {buff.name}{(buff.canStack ? ", stacking" : "")}{(buff.isDebuff ? ", debuff" : "")}");
foreach (var effect in ContentManager.effectDefs)
    Console.WriteLine($"Effect: {effect.prefab.name}");
Console.WriteLine($"Config file: {LanteVik.LanteVik.config.ConfigFilePath}");
Console.WriteLine($"Settings page: {ModSettingsManager.description} (icon {ModSettingsManager.icon.name})");
foreach (var option in ModSettingsManager.options)
    Console.WriteLine($"  {option.entry.Definition.Section} / {option.entry.Definition.Key} = {option.entry.Value} ({option.config.min} to {option.config.max}, step {option.config.increment})");
